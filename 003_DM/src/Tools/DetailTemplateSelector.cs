/*
 * Picks the cell template for each item in the detail list by the item's view-model type. The
 * constructor builds one DataTemplate per cell type, and OnSelectTemplate returns those shared
 * instances rather than making new ones per item. Only the resolution template is supplied from
 * outside, through ResolutionDataTemplate.
 */
using DM.View.Cell;
using DM.ViewModel;

using Xamarin.Forms;

namespace DM.Tools
{
    public class DetailTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _contentDataTemplate;
        private readonly DataTemplate _agreementDataTemplate;
        private readonly DataTemplate _commentInDataTemplate;
        private readonly DataTemplate _commentOutDataTemplate;
        private readonly DataTemplate _addCommentTemplate;
        private readonly DataTemplate _addResolutionTemplate;
        private readonly DataTemplate _noItemsTemplate;

        /// <summary>
        /// Left null unless assigned; while null, OnSelectTemplate returns null for resolution
        /// items.
        /// </summary>
        public DataTemplate ResolutionDataTemplate { get; set; }

        public DetailTemplateSelector()
        {
            _contentDataTemplate = new DataTemplate(typeof(ContentViewCell));
            _agreementDataTemplate = new DataTemplate(typeof(AgreementViewCell));
            _commentInDataTemplate = new DataTemplate(typeof(CommentInViewCell));
            _commentOutDataTemplate = new DataTemplate(typeof(CommentOutViewCell));
            _addCommentTemplate = new DataTemplate(typeof(AddCommentViewCell));
            _addResolutionTemplate = new DataTemplate(typeof(AddResolutionViewCell));
            _noItemsTemplate = new DataTemplate(typeof(NoItemsViewCell));
        }

        /// <summary>
        /// Checks run in order, and the first matching type wins. A null item yields no template,
        /// and any non-null item that matches none gets the content cell.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null)
            {
                return null;
            }

            if (item is ResolutionViewModel)
            {
                return ResolutionDataTemplate;
            }
            else if (item is AgreementViewModel)
            {
                return _agreementDataTemplate;
            }
            else if(item is CommentViewModel)
            {
                // IsMy true selects the outgoing comment cell, and false the incoming one.
                return ((CommentViewModel)item).IsMy ? _commentOutDataTemplate : _commentInDataTemplate;
            }
            else if(item is AddCommentViewModel)
            {
                return _addCommentTemplate;
            }
            else if (item is AddResolutionViewModel)
            {
                return _addResolutionTemplate;
            }
            else if (item is NoItemsViewModel)
            {
                return _noItemsTemplate;
            }
            else
            {
                return _contentDataTemplate;
            }
        }
    }
}
