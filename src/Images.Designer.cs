// Strongly typed access to Images.resx. Keep one property per <data> entry there.
namespace DalleRex.BrowseControl
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class Images
    {
        private static ResourceManager resourceMan;

        internal Images()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("BrowseControl.Images", typeof(Images).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>Culture used for lookups; null means the current UI culture.</summary>
        internal static CultureInfo Culture { get; set; }

        internal static Bitmap Database => (Bitmap)ResourceManager.GetObject("Database", Culture);
        internal static Bitmap Group => (Bitmap)ResourceManager.GetObject("Group", Culture);
        internal static Bitmap SubGroup => (Bitmap)ResourceManager.GetObject("SubGroup", Culture);
        internal static Bitmap Site => (Bitmap)ResourceManager.GetObject("Site", Culture);
        internal static Bitmap LoggingFunction => (Bitmap)ResourceManager.GetObject("LoggingFunction", Culture);
        internal static Bitmap Setup => (Bitmap)ResourceManager.GetObject("Setup", Culture);
        internal static Bitmap Event => (Bitmap)ResourceManager.GetObject("Event", Culture);
        internal static Bitmap ChangeOfState => (Bitmap)ResourceManager.GetObject("ChangeOfState", Culture);
        internal static Bitmap DerivedSite => (Bitmap)ResourceManager.GetObject("DerivedSite", Culture);
        internal static Bitmap DerivedSite2 => (Bitmap)ResourceManager.GetObject("DerivedSite2", Culture);
        internal static Bitmap DerivedSite3 => (Bitmap)ResourceManager.GetObject("DerivedSite3", Culture);
        internal static Bitmap DerivedSite4 => (Bitmap)ResourceManager.GetObject("DerivedSite4", Culture);
        internal static Bitmap SearchSite => (Bitmap)ResourceManager.GetObject("SearchSite", Culture);
        internal static Bitmap SearchGroup => (Bitmap)ResourceManager.GetObject("SearchGroup", Culture);
        internal static Bitmap RefreshDatabase => (Bitmap)ResourceManager.GetObject("RefreshDatabase", Culture);
        internal static Bitmap NewStatement => (Bitmap)ResourceManager.GetObject("NewStatement", Culture);
        internal static Bitmap NewSearchGroup => (Bitmap)ResourceManager.GetObject("NewSearchGroup", Culture);
        internal static Bitmap Remove => (Bitmap)ResourceManager.GetObject("Remove", Culture);

        internal static Icon DalleRex => (Icon)ResourceManager.GetObject("DalleRex", Culture);
    }
}
