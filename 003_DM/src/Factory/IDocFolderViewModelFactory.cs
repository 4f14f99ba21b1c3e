/*
 * Declares two ways to get a DocFolderViewModel: from a folder code or from a DocFolder object.
 */
using Common.CoreStandard.Factory;
using DM.Model;
using DM.ViewModel;

namespace DM.Factory
{
    public interface IDocFolderViewModelFactory
    {
        DocFolderViewModel GetViewModel(string folderCode);
        DocFolderViewModel GetViewModel(DocFolder folder);
    }
}
