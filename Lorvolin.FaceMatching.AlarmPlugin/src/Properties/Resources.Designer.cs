namespace Lorvolin.FaceMatching.AlarmPlugin.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lorvolin.FaceMatching.AlarmPlugin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup に対し現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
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
        /// System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap gender_man {
            get {
                object obj = ResourceManager.GetObject("gender_man", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap gender_unknown {
            get {
                object obj = ResourceManager.GetObject("gender_unknown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap gender_unknown_2 {
            get {
                object obj = ResourceManager.GetObject("gender_unknown_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap gender_woman {
            get {
                object obj = ResourceManager.GetObject("gender_woman", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   {0}表示に失敗したため、強制終了します。
        /// に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_01_045 {
            get {
                return ResourceManager.GetString("STR_01_045", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Clientサーバのポップアップ表示機能が、Clientサーバから応答がないためエラーが発生しました。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_01_056 {
            get {
                return ResourceManager.GetString("STR_01_056", resourceCulture);
            }
        }
        
        /// <summary>
        ///   通信タイムアウトエラーが発生しました。
        ///しばらく時間をおいてから操作を行ってください。
        ///
        ///このエラーが頻発する場合は、ネットワーク環境及び設備を確認してください。
        /// に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_01_057 {
            get {
                return ResourceManager.GetString("STR_01_057", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Clientサーバのポップアップ表示機能部が未起動です。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_01_058 {
            get {
                return ResourceManager.GetString("STR_01_058", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インストールが完了しました。
        ///PCを再起動してください。  に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_02_009 {
            get {
                return ResourceManager.GetString("STR_02_009", resourceCulture);
            }
        }
        
        /// <summary>
        ///   本製品を使用するにはWebブラウザーの「Adobe Flash Player」プラグインをインストールしてください。
        ///インストールした後、マッチングサーバPCを再起動してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_02_010 {
            get {
                return ResourceManager.GetString("STR_02_010", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Could not delete the alarm (status {0}, error {1}). に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_05_076 {
            get {
                return ResourceManager.GetString("STR_05_076", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_001 {
            get {
                return ResourceManager.GetString("STR_06_001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_002 {
            get {
                return ResourceManager.GetString("STR_06_002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_003 {
            get {
                return ResourceManager.GetString("STR_06_003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_004 {
            get {
                return ResourceManager.GetString("STR_06_004", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_005 {
            get {
                return ResourceManager.GetString("STR_06_005", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_006 {
            get {
                return ResourceManager.GetString("STR_06_006", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_007 {
            get {
                return ResourceManager.GetString("STR_06_007", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_008 {
            get {
                return ResourceManager.GetString("STR_06_008", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_009 {
            get {
                return ResourceManager.GetString("STR_06_009", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_010 {
            get {
                return ResourceManager.GetString("STR_06_010", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_011 {
            get {
                return ResourceManager.GetString("STR_06_011", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ローカライズされた文字列を検索します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_06_012 {
            get {
                return ResourceManager.GetString("STR_06_012", resourceCulture);
            }
        }
        
        /// <summary>
        /// ローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_PLUGIN_DESCRIPTION {
            get {
                return ResourceManager.GetString("STR_PLUGIN_DESCRIPTION", resourceCulture);
            }
        }
        
        /// <summary>
        /// ローカライズされた文字列を検索します。
        /// </summary>
        public static string STR_PLUGIN_NAME {
            get {
                return ResourceManager.GetString("STR_PLUGIN_NAME", resourceCulture);
            }
        }
    }
}
