/*
 * Declares an empty page class closing BaseContentPage over SecureConnectionViewModel.
 */
namespace Common.CoreStandard.View
{
    public class SecureConnectionPageXaml : Common.CoreStandard.ViewModel.BaseContentPage<Common.CoreStandard.ViewModel.SecureConnectionViewModel>
    {
    }
}
