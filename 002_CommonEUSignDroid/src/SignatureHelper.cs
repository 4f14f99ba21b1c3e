/*
 * Gives the app's internal files directory as the signature home directory.
 */
using EUSignStandardCommon;
using Xamarin.Forms;

namespace Common.EUSignDroid
{
    public class SignatureHelper : ISignatureHelper
    {
        public string GetSignatureHomeDirectory()
        {
            return Android.App.Application.Context.FilesDir.AbsolutePath;
            
        }
    }
}
