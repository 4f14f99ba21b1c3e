/*
 * Defines a page typed to SignatureLoginViewModel through BaseContentPage; its constructor adds
 * nothing.
 */
using Common.CoreStandard.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.View {
	public class SignatureLoginPageXaml : BaseContentPage<SignatureLoginViewModel> {
		public SignatureLoginPageXaml() {
		}
	}
}
