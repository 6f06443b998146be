namespace Garvorix.WebParts.ChangePassword.Settings {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class ChangePasswordSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ChangePasswordSettings defaultInstance = ((ChangePasswordSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ChangePasswordSettings())));
        
        public static ChangePasswordSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://products.vendor.example/webservices/activation.asmx")]
        public string WebServiceURL {
            get {
                return ((string)(this["WebServiceURL"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("chgpwd")]
        public string ProductCode {
            get {
                return ((string)(this["ProductCode"]));
            }
        }
    }
}
