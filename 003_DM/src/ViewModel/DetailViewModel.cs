/*
 * Shared base for detail item view models; it adds nothing to BaseViewModel.
 */
using Common.CoreStandard.ViewModel;

namespace DM.ViewModel
{
    public class DetailViewModel : BaseViewModel
    {
        public DetailViewModel()
        {
        }
    }
}
