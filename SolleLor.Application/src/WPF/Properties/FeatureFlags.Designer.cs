namespace SolleLor.Application.WPF.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3" +
        ".0")]
    internal sealed partial class FeatureFlags : global::System.Configuration.ApplicationSettingsBase {
        
        private static FeatureFlags defaultInstance = ((FeatureFlags)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new FeatureFlags())));
        
        public static FeatureFlags Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool OfflineMode {
            get {
                return ((bool)(this["OfflineMode"]));
            }
        }
    }
}
