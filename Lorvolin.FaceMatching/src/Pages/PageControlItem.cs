/*
 * Carries a search result's paging state: the current page, the page and record totals, the start
 * and end strings, and a top-buttons flag.
 */
namespace Lorvolin.FaceMatching.Pages
{
    public class PageControlItem
    {
        //現在ページNo
        public int Idx { get; set; }
        //検索結果合計ページ数
        public int PageCount { get; set; }
        //検索結果合計件数
        public int DataCount { get; set; }
        /// <summary>検索開始日付</summary>
        public string StartDttm { get; set; }
        /// <summary>検索終了日付</summary>
        public string EndDttm { get; set; }
        /// <summary>詳細情報の上部ボタンだけ表示させるため</summary>
        public bool HasDataTop { get; set; }
    }
}
