namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// ログの分類 (CommonUtil.Log の title)
    /// </summary>
    public static class Categories
    {
        public const string MainAp = "MainAp";
    }
}
