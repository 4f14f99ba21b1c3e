/*
 * Subclasses the shared welcome start page and adds nothing; its constructor is empty.
 */
namespace DM.View.Customizations
{
    class WelcomeStartPage: Common.CoreStandard.View.WelcomeStartPage
    {
        public WelcomeStartPage()
        {
        }
    }
}
