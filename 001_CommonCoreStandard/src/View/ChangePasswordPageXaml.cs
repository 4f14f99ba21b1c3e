/*
 * Closes BaseContentPage over ChangePasswordPageViewModel; ChangePasswordPage derives from this
 * concrete type.
 */
using Common.CoreStandard.ViewModel;

namespace Common.CoreStandard.View
{
    public class ChangePasswordPageXaml : BaseContentPage<ChangePasswordPageViewModel>
    {
        public ChangePasswordPageXaml()
        {
        }
    }
}
