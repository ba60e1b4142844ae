namespace Organizer.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx: the tray icon and the tray menu images.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Organizer.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Icon logo16x16 { get { return (global::System.Drawing.Icon)ResourceManager.GetObject("logo16x16"); } }
        internal static global::System.Drawing.Bitmap quite { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("quite"); } }
        internal static global::System.Drawing.Bitmap logo16x161 { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("logo16x161"); } }
        internal static global::System.Drawing.Bitmap updates { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("updates"); } }
        internal static global::System.Drawing.Bitmap backupinfo { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("backupinfo"); } }
    }
}
