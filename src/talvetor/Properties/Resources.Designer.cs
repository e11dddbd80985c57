namespace talvetor.Properties
{
    /// <summary>
    /// Строго типизированный доступ к ресурсам программы
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("talvetor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap logo
        {
            get
            {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("logo");
            }
        }
    }
}
