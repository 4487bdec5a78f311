namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// アラーム日時の表示形式 (GetFormatedDateStr のサマータイム指定に渡す値)
    /// </summary>
    public static class AlarmDateTimeDisplayType
    {
        /// <summary>日付・時刻 (サマータイム表示なし)</summary>
        public const int Day = 0;
    }
}
