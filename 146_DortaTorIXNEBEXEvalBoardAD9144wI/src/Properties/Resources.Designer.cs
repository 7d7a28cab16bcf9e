namespace DortaTor.IXNEBEX.EvalBoard.AD9144wIXNEBEX3.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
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
                    resourceMan = new global::System.Resources.ResourceManager("DortaTor.IXNEBEX.EvalBoard.AD9144wIXNEBEX3.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap filldownhs
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("filldownhs", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap playhs
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("playhs", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap stophs
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("stophs", resourceCulture)));
            }
        }
    }
}
