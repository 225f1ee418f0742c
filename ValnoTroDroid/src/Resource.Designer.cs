#pragma warning disable 1591

namespace ValnoTro.Droid {
    
    
    /// <summary>
    /// Helper class that is used to access designer generated code.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        private Resource() {
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7F0C0001
            public const int Tabbar = 2131492865;
            
            // aapt resource value: 0x7F0C0002
            public const int Toolbar = 2131492866;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Style {
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
