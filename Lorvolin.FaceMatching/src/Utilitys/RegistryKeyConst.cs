/*
 * Collects registry path fragments, value names and fixed numbers used by the registry helpers.
 * The const members are compiled into each caller, while the static readonly strings are read at
 * run time.
 */
namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// レジストリキーに関する定数をまとめたクラスです
    /// </summary>
    public static class RegistryKeyConst
    {
        /// <summary>
        /// OS設定キー
        /// </summary>
        public const string SETUP_DEFAULT_KEY = "as65";

        /// <summary>
        /// 32bit OS用レジストリブランチ
        /// </summary>
        public const string SOFTWARE_PASS_32BIT = "SOFTWARE";

        /// <summary>
        /// 64bit OS用レジストリブランチ
        /// </summary>
        public const string SOFTWARE_PASS_64BIT = @"SOFTWARE\Wow6432Node";

        /// <summary>
        /// 試用開始日情報レジストリパス
        /// </summary>
        public const string START_DATE_USE_PASS = @"\fssk\diskmng\.4";

        /// <summary>
        /// 試用開始日情報レジストリKEY
        /// </summary>
        public const string START_DATE_USE_NAME = "num";

        /// <summary>
        /// 試用開始日情報復号KEY
        /// </summary>
        public const string START_DATE_DECODE_KEY = "4";

        /// <summary>
        /// MPRD情報レジストリパス
        /// </summary>
        public const string MPRD_INFO_USE_PASS = @"\Lorvolin\Genetec";

        /// <summary>
        /// MPRD情報レジストリKEY
        /// </summary>
        public const string MPRD_INFO_USE_NAME = "CREATEID";

        /// <summary>
        /// 製品タイプ(台数ライセンス)情報レジストリパス
        /// </summary>
        public const string PRODUCT_TYPE_PASS_NO = @"\Marnosys";

        /// <summary>
        /// メインソフト情報レジストリKEY
        /// </summary>
        public const string MAIN_TYPE_NAME = "MAIN";

        /// <summary>
        /// 製品タイプ(日数ライセンス)情報レジストリパス
        /// </summary>
        public const string PRODUCT_TYPE_PASS_DAY = @"\Lorvolin\ClientsInfo";

        /// <summary>
        /// カラーランチャー情報レジストリパス
        /// </summary>
        public const string SETUP_PASS = @"Identities";

        /// <summary>
        /// カラーランチャー情報レジストリKEY
        /// </summary>
        public const string SETUP_NAME = "Default User ID";

        /// <summary>
        /// Genetec製品タイプ判定用サンプル登録日数
        /// </summary>
        public const int SAMPLE_DAYS = 90;

        /// <summary>
        /// Static readonly rather than const, so a changed value reaches callers without rebuilding
        /// them; several of these repeat the text of a const above.
        /// </summary>
        public static readonly string REGISTRY_KEY_KEY_NAME_FACE = "MainMonitor";

        public static readonly string REGISTRY_KEY_KEY_PRODUCT_TYPE_PASS_NO = "Dradelin";

        /// <summary>
        /// Matches the last path segment of PRODUCT_TYPE_PASS_DAY but has no leading backslash or
        /// parent segment.
        /// </summary>
        public static readonly string REGISTRY_KEY_KEY_PRODUCT_TYPE_PASS_DAY = "ClientsInfo";

        public static readonly string REGISTRY_KEY_VALUE_NAME_THUMB_SLIDE_VALUE = "FSThumbSlideValue";

        /// <summary>
        /// Same text as START_DATE_USE_NAME; the two are separate members, so changing one leaves
        /// the other as it is.
        /// </summary>
        public static readonly string REGISTRY_KEY_VALUE_NAME_START_DATE = "num";

        /// <summary>
        /// Same text as MPRD_INFO_USE_NAME, kept as a separate member.
        /// </summary>
        public static readonly string REGISTRY_KEY_VALUE_NAME_MPRD_INFO = "CREATEID";

        /// <summary>
        /// Same text as MAIN_TYPE_NAME, kept as a separate member.
        /// </summary>
        public static readonly string REGISTRY_KEY_VALUE_NAME_MAIN = "MAIN";
    }
}
