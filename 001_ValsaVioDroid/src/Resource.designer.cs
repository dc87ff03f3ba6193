namespace ValsaVio.Droid
{
    public partial class Resource
    {
        public class Drawable
        {
            public const int close_icon = 2130837504;

            static Drawable()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Drawable()
            {
            }
        }

        public class Layout
        {
            public const int LayoutTabs = 2130968576;
            public const int LayoutToolbar = 2130968577;

            static Layout()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Layout()
            {
            }
        }

        public partial class Styleable
        {
            private Styleable()
            {
            }
        }

        public class Xml
        {
            public const int image_share_filepaths = 2131820544;
            public const int standalone_badge = 2131820545;
            public const int standalone_badge_gravity_bottom_end = 2131820546;
            public const int standalone_badge_gravity_bottom_start = 2131820547;
            public const int standalone_badge_gravity_top_start = 2131820548;
            public const int standalone_badge_offset = 2131820549;
            public const int xamarin_essentials_fileprovider_file_paths = 2131820550;

            static Xml()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Xml()
            {
            }
        }
    }
}
