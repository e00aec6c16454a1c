namespace InfoDispConnector {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InfoDispConnector.Resource", typeof(Resource).Assembly);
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
        
        internal static string CANCELLED {
            get {
                return ResourceManager.GetString("CANCELLED", resourceCulture);
            }
        }
        
        internal static string CMD_BIN_PARAM_ERROR {
            get {
                return ResourceManager.GetString("CMD_BIN_PARAM_ERROR", resourceCulture);
            }
        }
        
        internal static string COMM_DIRECTION_RCV {
            get {
                return ResourceManager.GetString("COMM_DIRECTION_RCV", resourceCulture);
            }
        }
        
        internal static string COMM_DIRECTION_SEND {
            get {
                return ResourceManager.GetString("COMM_DIRECTION_SEND", resourceCulture);
            }
        }
        
        internal static string DETECT_CANCEL {
            get {
                return ResourceManager.GetString("DETECT_CANCEL", resourceCulture);
            }
        }
        
        internal static string END_DELAY {
            get {
                return ResourceManager.GetString("END_DELAY", resourceCulture);
            }
        }
        
        internal static string ERROR_COMM_METHOD {
            get {
                return ResourceManager.GetString("ERROR_COMM_METHOD", resourceCulture);
            }
        }
        
        internal static string ERROR_NOT_CONNECTED {
            get {
                return ResourceManager.GetString("ERROR_NOT_CONNECTED", resourceCulture);
            }
        }
        
        internal static string FINISH {
            get {
                return ResourceManager.GetString("FINISH", resourceCulture);
            }
        }
        
        internal static string START_DELAY_FORMAT {
            get {
                return ResourceManager.GetString("START_DELAY_FORMAT", resourceCulture);
            }
        }
        
        internal static string TIMEOUT {
            get {
                return ResourceManager.GetString("TIMEOUT", resourceCulture);
            }
        }
        
        internal static string UNKOWN_COMMAND_ERROR_FORMAT {
            get {
                return ResourceManager.GetString("UNKOWN_COMMAND_ERROR_FORMAT", resourceCulture);
            }
        }
    }
}
