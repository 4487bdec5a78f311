/*
 * Plain settable values with no checks; nothing here keeps CurrentPageValue between 1 and MaxPage.
 */
namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 結果表示部品ごとのページ情報 (ページ切替時にページ制御へ戻す値)
    /// </summary>
    public class TabCommonInfo
    {
        public decimal CurrentPageValue { get; set; }
        public decimal MaxPage { get; set; }
        public string DataCount { get; set; }
    }
}
