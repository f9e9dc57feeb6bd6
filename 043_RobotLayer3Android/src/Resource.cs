/*
 * Resource id constants for three XML resources, with private constructors blocking instances of
 * the nested classes.
 */
namespace Robot.Layer3.Android
{
    public partial class Resource
    {
        public partial class Styleable
        {
            private Styleable()
            {
            }
        }

        public partial class Xml
        {
            public static int hs__provider_paths = 2131820544;

            public static int image_share_filepaths = 2131820545;

            public static int xamarin_essentials_fileprovider_file_paths = 2131820546;

            static Xml()
            {
                // Runs once, before the first use of any Xml field, updating the id values through
                // the Android runtime.
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Xml()
            {
            }
        }
    }
}
