/*
 * Page class typed to WelcomeViewModel through the BaseContentPageDI base.
 */
using Common.CoreStandard.ViewModel;

namespace Common.CoreStandard.View
{
	public class WelcomeStartPageXaml : BaseContentPageDI<WelcomeViewModel>
	{
		public WelcomeStartPageXaml()
		{

		}
	}
}
