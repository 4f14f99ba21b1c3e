// The ids of the resources in Resources/ that the code names and Resource.Designer.cs lacks, numbered as
// aapt numbers them (0x7f, type id, entry): new type blocks for layout, string and style, and the drawables
// after the last existing one (0x7f0702eb). The existing ids are unchanged.
namespace DM.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            // 0x7f0702ec
            public const int dm_background_Primary = 2131165932;

            // 0x7f0702ed
            public const int LargeIcon = 2131165933;
        }

        public partial class Layout
        {
            // 0x7f0b0000
            public const int Toolbar = 2131427328;
        }

        public partial class String
        {
            // 0x7f0f0000
            public const int app_name = 2131689472;

            // 0x7f0f0001
            public const int title_notification = 2131689473;
        }

        public partial class Style
        {
            // 0x7f100000
            public const int AppTheme = 2131755008;

            // 0x7f100001
            public const int SM_IT_Theme_Splash = 2131755009;
        }
    }
}
