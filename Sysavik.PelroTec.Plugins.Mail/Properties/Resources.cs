namespace Sysavik.PelroTec.Plugins.Mail.Properties
{
    /// <summary>
    /// The editor's images, read from Resources.resx (embedded under this class's full name).
    /// </summary>
    internal static class Resources
    {
        internal static System.Drawing.Bitmap reset
        {
            get { return (System.Drawing.Bitmap) new System.Resources.ResourceManager(typeof(Resources)).GetObject("reset"); }
        }
    }
}
