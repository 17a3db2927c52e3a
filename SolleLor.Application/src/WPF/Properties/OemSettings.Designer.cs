namespace SolleLor.Application.WPF.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.3.0" +
        ".0")]
    internal sealed partial class OemSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static OemSettings defaultInstance = ((OemSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new OemSettings())));
        
        public static OemSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Torlafen")]
        public string CompanyName {
            get {
                return ((string)(this["CompanyName"]));
            }
        }
    }
}
