/*
 * Builds DocFolderViewModel objects by folder code, passing the base factory a callback that
 * creates a view model from the given folder.
 */
using Common.CoreStandard.Factory;
using DM.Model;
using DM.ViewModel;

namespace DM.Factory
{
    class DocFolderViewModelFactory : ViewModelFactoryBase<string, DocFolderViewModel>, IDocFolderViewModelFactory
    {
        public DocFolderViewModel GetViewModel(DocFolder folder)
        {
            // A null folder throws here, because Code is read before the base call.
            return GetViewModel(folder.Code, () => { return new DocFolderViewModel(folder); });
        }
    }
}
