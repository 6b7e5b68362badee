namespace PDAPrint.Properties
{
    /// <summary>
    /// 工具栏按钮的图片，取自Resources.resx
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("PDAPrint.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap comment
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("comment"); }
        }

        internal static global::System.Drawing.Bitmap diancaibaotouming
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("diancaibaotouming"); }
        }

        internal static global::System.Drawing.Bitmap cpu_run
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("cpu_run"); }
        }

        internal static global::System.Drawing.Bitmap cpu_stop
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("cpu_stop"); }
        }

        internal static global::System.Drawing.Bitmap delete
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("delete"); }
        }
    }
}
