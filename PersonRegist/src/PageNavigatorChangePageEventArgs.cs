/*
 * Carries the page number a navigator is switching to; the constructor stores it in
 * NewCurrentPage, which handlers can still read and overwrite.
 */
using System;

namespace PersonRegist
{
    /// <summary>
    /// ページング時イベントパラメータ
    /// </summary>
    public class PageNavigatorChangePageEventArgs : EventArgs
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PageNavigatorChangePageEventArgs(int page)
        {
            NewCurrentPage = page;
        }

        /// <summary>
        /// 変更後ページ
        /// </summary>
        public int NewCurrentPage
        {
            get;
            set;
        }
    }
}
