namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// レスポンスヘッダー情報
    /// The response headers of a face-matching server call (filled by JsonUtil.PostJson).
    /// Each field is null when the server left the header out.
    /// </summary>
    public class InterfaceHeader
    {
        public const string KEY_X_STATUS = "X-Status";
        public const string KEY_X_ERROR_CODE = "X-Error-Code";
        public const string KEY_X_IFVERSION = "X-IFVersion";
        public const string KEY_X_MDDB_SESSION_ID = "X-Mddb-Session-Id";
        public const string KEY_CONTENT_LENGTH = "Content-Length";
        public const string KEY_CONTENT_TYPE = "Content-Type";
        public const string KEY_CONNECTION = "Connection";

        public string[] XStatus;
        public string[] XErrorCode;
        public string[] XIFVersion;
        public string[] XMddbSessionId;
        public string[] ContentLength;
        public string[] ContentType;
        public string[] Connection;
    }
}
