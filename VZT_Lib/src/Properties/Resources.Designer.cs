namespace VZT_Lib.Properties {
    /// <summary>
    ///   Bir dizeleri vb. aramak için yerelleştirilmiş kaynakları olan sınıf.
    /// </summary>
    // Bu sınıf, ResGen veya Visual Studio gibi bir araç kullanılarak StronglyTypedResourceBuilder
    // sınıfı tarafından otomatik olarak oluşturuldu.
    // Bir üye eklemek veya kaldırmak için lütfen .ResX dosyanızı düzenleyin ve sonra da ResGen
    // komutunu /str seçeneğiyle yeniden çalıştırın veya VS projenizi yeniden derleyin.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Bu sınıf tarafından kullanılan önbelleğe alınmış ResourceManager örneğini döndürür.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VZT_Lib.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Bu ResourceManager kullanılarak tüm kaynak aramalar için geçerli iş parçacığı CurrentUICulture
        ///   özelliğini değiştirir.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string StatusKS_1 {
            get {
                return ResourceManager.GetString("StatusKS_1", resourceCulture);
            }
        }
        
        internal static string StatusKS_2 {
            get {
                return ResourceManager.GetString("StatusKS_2", resourceCulture);
            }
        }
        
        internal static string StatusKS_255 {
            get {
                return ResourceManager.GetString("StatusKS_255", resourceCulture);
            }
        }
        
        internal static string StatusKS_3 {
            get {
                return ResourceManager.GetString("StatusKS_3", resourceCulture);
            }
        }
        
        internal static string StatusKS_4 {
            get {
                return ResourceManager.GetString("StatusKS_4", resourceCulture);
            }
        }
        
        internal static string StatusKSV_Balanced {
            get {
                return ResourceManager.GetString("StatusKSV_Balanced", resourceCulture);
            }
        }
        
        internal static string StatusKSV_Connected {
            get {
                return ResourceManager.GetString("StatusKSV_Connected", resourceCulture);
            }
        }
        
        internal static string StatusKSV_Disconnected {
            get {
                return ResourceManager.GetString("StatusKSV_Disconnected", resourceCulture);
            }
        }
        
        internal static string StatusKSV_Unbalanced {
            get {
                return ResourceManager.GetString("StatusKSV_Unbalanced", resourceCulture);
            }
        }
        
        internal static string ToolTipCurrentBtn {
            get {
                return ResourceManager.GetString("ToolTipCurrentBtn", resourceCulture);
            }
        }
        
        internal static string ToolTipSHP__Base {
            get {
                return ResourceManager.GetString("ToolTipSHP__Base", resourceCulture);
            }
        }
        
        internal static string ToolTipSHP__Speed {
            get {
                return ResourceManager.GetString("ToolTipSHP__Speed", resourceCulture);
            }
        }
        
        internal static string ToolTipSHP_Black {
            get {
                return ResourceManager.GetString("ToolTipSHP_Black", resourceCulture);
            }
        }
        
        internal static string ToolTipSHP_Red {
            get {
                return ResourceManager.GetString("ToolTipSHP_Red", resourceCulture);
            }
        }
        
        internal static string ToolTipSHP_Strong {
            get {
                return ResourceManager.GetString("ToolTipSHP_Strong", resourceCulture);
            }
        }
        
        internal static string ToolTipSHP_Weak {
            get {
                return ResourceManager.GetString("ToolTipSHP_Weak", resourceCulture);
            }
        }
        
        internal static string ToolTipSpeedBtn {
            get {
                return ResourceManager.GetString("ToolTipSpeedBtn", resourceCulture);
            }
        }

        internal static string VZT_InvalidRequestedType {
            get {
                return ResourceManager.GetString("VZT_InvalidRequestedType", resourceCulture);
            }
        }
    }
}
