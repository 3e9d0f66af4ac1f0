namespace Structure
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class FileResource
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal FileResource()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("Structure.FileResource", typeof(FileResource).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string NotAssignedFilterSpectrum
        {
            get { return ResourceManager.GetString("NotAssignedFilterSpectrum", resourceCulture); }
        }

        internal static string NotAssignedIlluminantSpectrum
        {
            get { return ResourceManager.GetString("NotAssignedIlluminantSpectrum", resourceCulture); }
        }

        internal static byte[] PublicKey
        {
            get { return (byte[])ResourceManager.GetObject("PublicKey", resourceCulture); }
        }

        internal static byte[] TemplateDatabase
        {
            get { return (byte[])ResourceManager.GetObject("TemplateDatabase", resourceCulture); }
        }
    }
}
