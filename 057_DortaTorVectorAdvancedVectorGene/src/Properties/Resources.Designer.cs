namespace DortaTor.Vector.AdvancedVectorGenerator.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc. The button images
    ///   ship as blank placeholders.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap graphhs
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("graphhs", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap BuilderDialog_movedown
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("BuilderDialog_movedown", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap PropertiesHS
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("PropertiesHS", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap DeleteHS
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("DeleteHS", resourceCulture))); }
        }
    }
}
