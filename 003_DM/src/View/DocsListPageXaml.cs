using Common.CoreStandard.ViewModel;
using DM.ViewModel;

namespace DM.View
{
    /// <summary>
    /// The XAML root of DocsListPage names this non-generic type, so the generic base is reached
    /// through it.
    /// </summary>
    public class DocsListPageXaml : BaseContentPage<DocumentsViewModel>
    {
        public DocsListPageXaml()
        {
        }
    }
}
