#pragma warning disable 1591

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties {
    
    
    /// <summary>
    ///   Provides strongly-typed resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static System.Drawing.Bitmap _009_HighPriority_24x24_72 {
            get {
                object obj = ResourceManager.GetObject("_009_HighPriority_24x24_72", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap _010_LowPriority_24x24_72 {
            get {
                object obj = ResourceManager.GetObject("_010_LowPriority_24x24_72", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap _109_AllAnnotations_Default_24x24_72 {
            get {
                object obj = ResourceManager.GetObject("_109_AllAnnotations_Default_24x24_72", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap _109_AllAnnotations_Error_24x24_72 {
            get {
                object obj = ResourceManager.GetObject("_109_AllAnnotations_Error_24x24_72", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap _109_AllAnnotations_Info_24x24_72 {
            get {
                object obj = ResourceManager.GetObject("_109_AllAnnotations_Info_24x24_72", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap _109_AllAnnotations_Warning_24x24_72 {
            get {
                object obj = ResourceManager.GetObject("_109_AllAnnotations_Warning_24x24_72", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap FillDownHS {
            get {
                object obj = ResourceManager.GetObject("FillDownHS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap pausehs {
            get {
                object obj = ResourceManager.GetObject("pausehs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap playhs {
            get {
                object obj = ResourceManager.GetObject("playhs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap stophs {
            get {
                object obj = ResourceManager.GetObject("stophs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
#pragma warning restore 1591
