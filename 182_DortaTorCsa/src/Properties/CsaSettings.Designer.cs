namespace DortaTor.Csa.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    internal sealed partial class CsaSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static CsaSettings defaultInstance = ((CsaSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new CsaSettings())));
        
        public static CsaSettings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
