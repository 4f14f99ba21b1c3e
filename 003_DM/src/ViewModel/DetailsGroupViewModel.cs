/*
 * An observable list of detail items that also carries a group name, a short name and an optional
 * date for grouped display.
 */
using Common.CoreStandard.Tools;

namespace DM.ViewModel
{
    public class DetailsGroupViewModel : ObservableCollectionFast<DetailViewModel>
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Date { get; set; }
        public bool HasDate { get; set; }
    }
}
