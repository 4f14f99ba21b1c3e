/*
 * A non-generic page type bound to ChooseUsersViewModelModified, adding nothing else.
 */
using Common.CoreStandard.ViewModel;

namespace Common.CoreStandard.View
{
	public class ChooseUsersPageModifiedXaml : BaseContentPage<ChooseUsersViewModelModified>
    {
        public ChooseUsersPageModifiedXaml()
        {

        }
    }
}
