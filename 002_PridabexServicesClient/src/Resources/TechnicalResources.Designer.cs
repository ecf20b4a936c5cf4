namespace Pridabex.Services.Client.Resources {
    /// <summary>
    ///   Log texts of the client (not shown to the user), read from TechnicalResources.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TechnicalResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal TechnicalResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pridabex.Services.Client.Resources.TechnicalResources", typeof(TechnicalResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CurrentAccountService --&gt; ReloadPersonAsync.
        /// </summary>
        internal static string CurrentAccountService_ReloadPersonAsync {
            get {
                return ResourceManager.GetString("CurrentAccountService_ReloadPersonAsync");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CurrentAccountService --&gt; ReloadDeviceAsync.
        /// </summary>
        internal static string CurrentAccountService_ReloadDeviceAsync {
            get {
                return ResourceManager.GetString("CurrentAccountService_ReloadDeviceAsync");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DeviceAccountService --&gt; InitDeviceAuthorization.
        /// </summary>
        internal static string DeviceAccountService_InitDeviceAuthorization {
            get {
                return ResourceManager.GetString("DeviceAccountService_InitDeviceAuthorization");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DeviceAccountService --&gt; WaitForActivation --&gt; the user code expired before the device was activated.
        /// </summary>
        internal static string DeviceAccountService_RequestExpired {
            get {
                return ResourceManager.GetString("DeviceAccountService_RequestExpired");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DeviceAccountService --&gt; RevokeToken.
        /// </summary>
        internal static string DeviceAccountService_RevokeToken {
            get {
                return ResourceManager.GetString("DeviceAccountService_RevokeToken");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DeviceActivateViewModel --&gt; InitProcess.
        /// </summary>
        internal static string DeviceActivateViewModel_InitProcess {
            get {
                return ResourceManager.GetString("DeviceActivateViewModel_InitProcess");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DeviceActivateViewModel --&gt; LoadDataAsync.
        /// </summary>
        internal static string DeviceActivateViewModel_LoadDataAsync {
            get {
                return ResourceManager.GetString("DeviceActivateViewModel_LoadDataAsync");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DeviceRegisterViewModel --&gt; InitProcess.
        /// </summary>
        internal static string DeviceRegisterViewModel_InitProcess {
            get {
                return ResourceManager.GetString("DeviceRegisterViewModel_InitProcess");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MainViewModel --&gt; InitializeAsync.
        /// </summary>
        internal static string MainViewModel_InitializeAsync {
            get {
                return ResourceManager.GetString("MainViewModel_InitializeAsync");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MainViewModel --&gt; OnMenuItemCommand CloseUserSession.
        /// </summary>
        internal static string MainViewModel_OnMenuItemCommand_CloseUserSession {
            get {
                return ResourceManager.GetString("MainViewModel_OnMenuItemCommand_CloseUserSession");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MainViewModel --&gt; OnMenuItemCommand UnlinkDevice.
        /// </summary>
        internal static string MainViewModel_OnMenuItemCommand_UnlinkDevice {
            get {
                return ResourceManager.GetString("MainViewModel_OnMenuItemCommand_UnlinkDevice");
            }
        }
    }
}
