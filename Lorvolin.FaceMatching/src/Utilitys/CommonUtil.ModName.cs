namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// CommonUtil: the module names (ModName) and the category search switch that the pages and dialogs call.
    /// </summary>
    public static partial class CommonUtil
    {
        /// <summary>
        /// ログのモジュール名(Logの第1引数)
        /// </summary>
        public static class ModName
        {
            public const string AreaRegistWindow = "AreaRegistWindow";
        }

        /// <summary>
        /// カテゴリで履歴検索できるか: the history search of interface 5.0 and newer takes a
        /// category_id (the older ones, _2_2 and _3_0, take none; see GetInterfaceUrl).
        /// </summary>
        public static bool IsEnableSearchCategory(FMUnit unit)
        {
            return unit != null && unit.InterfaceVersion >= FMVER_INT_VER5_00;
        }
    }
}
