namespace Lorvolin.FaceMatching
{
    /// <summary>
    /// All codes are strings because they are compared against text values, so compare with string
    /// equality rather than parsing.
    /// </summary>
    public static class FaceMatchingConst
    {
        /// <summary>
        /// Man
        /// </summary>
        public static readonly string MAN = "0";
        /// <summary>
        /// Woman
        /// </summary>
        public static readonly string WOMAN = "1";
        /// <summary>
        /// Unknwon
        /// </summary>
        public static readonly string UNKNOWN = "-1";

        /// <summary>
        /// Class
        /// </summary>
        public static readonly string CLASS_MIN = "1";
        /// <summary>
        /// Class
        /// </summary>
        public static readonly string CLASS_2ND = "2";
        /// <summary>
        /// Class
        /// </summary>
        public static readonly string CLASS_3RD = "3";
        /// <summary>
        /// Class
        /// </summary>
        public static readonly string CLASS_4TH = "4";
        /// <summary>
        /// Class
        /// </summary>
        public static readonly string CLASS_5TH = "5";
        /// <summary>
        /// Class
        /// </summary>
        public static readonly string CLASS_MAX = "6";
        /// <summary>
        /// Unknown
        /// </summary>
        public static readonly string CLASS_UNKNOWN = "-1";

        /// <summary>
        /// 結果：成功
        /// </summary>
        public static readonly string RES_OK = "0";
        /// <summary>
        /// 結果：異常
        /// </summary>
        public static readonly string RES_NG = "-1";
        /// <summary>
        /// 結果：時間超過
        /// </summary>
        public static readonly string RES_LONG_SEARCH = "-4";
        /// <summary>
        /// 結果：更新失敗
        /// </summary>
        public static readonly string RES_UPDATE_NG = "-5";
        /// <summary>
        /// 結果：システムビジー
        /// </summary>
        public static readonly string RES_BUSY = "-9";
        /// <summary>
        /// 結果：上限チェック範囲
        /// </summary>
        public static readonly string REG_MAX_CHK_INRANGE = "0";
        /// <summary>
        /// 結果：上限チェック上限超過
        /// </summary>
        public static readonly string REG_MAX_CHK_OVER = "-1";
        /// <summary>
        /// 結果：上限チェックエラー
        /// </summary>
        public static readonly string REG_MAX_CHK_ERROR = "-2";

        /// <summary>
        /// X-Error-Code values for certificate errors (negative, so that CheckServerAuthAndGetVer
        /// never mistakes them for an interface version), and the code of a failed parameter check.
        /// </summary>
        public static readonly string REG_FACE_CERTIFICATION_ERROS = "-0603";
        public static readonly string REG_FACE_EXPIRED_DATE = "-0604";
        public static readonly string REG_FACE_NAME_MISMATCH = "-0605";
        public static readonly string REG_FACE_PARAM_CHK_ERROR = "-3";

        /// <summary>
        /// 初期のポート
        /// </summary>
        public static readonly string INITIAL_PORT = "8080";
    }
}
