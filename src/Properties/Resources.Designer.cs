namespace ZalveLia.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalveLia.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースに対し、
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   AND に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string AND {
            get {
                return ResourceManager.GetString("AND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   LEFTPSIS に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LEFTPSIS {
            get {
                return ResourceManager.GetString("LEFTPSIS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NO_DATAPATH に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NO_DATAPATH {
            get {
                return ResourceManager.GetString("NO_DATAPATH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NO_SETFILE に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NO_SETFILE {
            get {
                return ResourceManager.GetString("NO_SETFILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   -10 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NO_VALUE {
            get {
                return ResourceManager.GetString("NO_VALUE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NOT に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NOT {
            get {
                return ResourceManager.GetString("NOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OR に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string OR {
            get {
                return ResourceManager.GetString("OR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RIGHTPSIS に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string RIGHTPSIS {
            get {
                return ResourceManager.GetString("RIGHTPSIS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型の System.Drawing.Bitmap に類似したローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap SampleTrade1_H1 {
            get {
                object obj = ResourceManager.GetObject("SampleTrade1_H1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型の System.Drawing.Bitmap に類似したローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap SampleTrade1_M15 {
            get {
                object obj = ResourceManager.GetObject("SampleTrade1_M15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型の System.Drawing.Bitmap に類似したローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap SampleTrade2 {
            get {
                object obj = ResourceManager.GetObject("SampleTrade2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型の System.Drawing.Bitmap に類似したローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap SampleTrade2_H1 {
            get {
                object obj = ResourceManager.GetObject("SampleTrade2_H1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型の System.Drawing.Bitmap に類似したローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap SampleTrade2_M15 {
            get {
                object obj = ResourceManager.GetObject("SampleTrade2_M15", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
