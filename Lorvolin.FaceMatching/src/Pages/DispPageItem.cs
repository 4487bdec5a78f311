/*
 * Holds the paging counters for a detail page: the current page, the row counts and the paging
 * control's index and page total.
 */
namespace Lorvolin.FaceMatching.Pages
{
    public class DispPageItem
    {
        public int Idx { get; internal set; }
        //詳細ページ現在ページ数
        public int DispPageNum { get; set; }
        //詳細ページ表示行数
        public int DispDataAddCount { get; set; }
        //詳細ページ合計行数
        public int DispDataSumCount { get; set; }
        //詳細ページ必要件数
        public int DispDataNeedCount { get; set; }
        //詳細ページコントロールインデックス
        public int PageContIdx { get; set; }
        //詳細ページコントロール合計ページ数
        public int PageContPageNum { get; set; }
    }
}
