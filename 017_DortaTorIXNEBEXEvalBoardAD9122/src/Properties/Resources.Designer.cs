namespace DortaTor.IXNEBEX.EvalBoard.AD9122.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("DortaTor.IXNEBEX.EvalBoard.AD9122.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap StopHS
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("StopHS", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap PauseHS
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("PauseHS", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap FillDownHS
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("FillDownHS", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap PlayHS
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("PlayHS", resourceCulture)));
            }
        }
    }
}
