/*
 * User control that filters and orders thumbnail icons by a similarity threshold and marks which
 * thumbnail the user clicked. SimilarityChange returns a new array of the items that pass the
 * threshold, optionally limited to one ethnicity code, sorted by score and then by shot date.
 * Thumbnail_MouseDown highlights the clicked icon in lime and restores the previous one's grey
 * border. The selectedIcon property is the state carried from one click to the next.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 類似度パネルパーツ用ユーザコントローラー。
    /// </summary>
    public partial class UCSimilarityParts : UserControl
    {
        #region プロパティ

        /// <summary>
        /// 表示部品の配列を設定、取得する。
        /// </summary>
        public UCTimeLineIcon[] DisplayItems { get; set; }

        /// <summary>
        /// 「関連情報」ボタンを押下したタブの情報を設定、取得する。
        /// </summary>
        public TabCommonInfo tabRelatedInfo { get; set; }

        /// <summary>
        /// GUID
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// 「関連情報」ボタンを押下したタブのインデックス
        /// </summary>
        public int tabIdx { get; set; }

        /// <summary>
        /// 検索済みフラグ
        /// </summary>
        public bool searchedFlg { get; set; }

        /// <summary>
        /// 選択したサムネイルを設定、取得する。
        /// </summary>
        UCTimeLineIcon selectedIcon { get; set; }

        #endregion

        #region 生成処理

        /// <summary>
        /// 類似度パネルパーツユーザコントローラー。
        /// </summary>
        public UCSimilarityParts()
        {
            InitializeComponent();
        }

        #endregion

        #region 独自メソッド

        /// <summary>
        /// 類似度の指定値以上の要素を抽出し、類似度と撮影日時の降順に並び替える
        /// </summary>
        /// <param name="items">要素群</param>
        /// <param name="similarity">類似度</param>
        /// <param name="ethnicity">人種側</param>
        /// <returns>類似度にて並び替えされた要素群</returns>
        public UCTimeLineIcon[] SimilarityChange(UCTimeLineIcon[] items, String similarity, String ethnicity)
        {
            IOrderedEnumerable<UCTimeLineIcon> query;

            try
            {
                // Items whose similarity is "-" always pass the filter and sort as
                // Double.MinValue, so they come after every scored item. When ethnicity is given,
                // both codes are compared as integers, so "01" matches "1". For example, with
                // threshold "80" and scores "85", "-" and "70", the result is "85" then "-". Equal
                // scores are ordered by shotDate, newest first.
                query = from data in items
                        where ethnicity != null ?
                              (data.Similarity == "-" || Double.Parse(data.Similarity) >= Double.Parse(similarity)) && int.Parse(data.EthnicityCode) == int.Parse(ethnicity) :
                              data.Similarity == "-" || Double.Parse(data.Similarity, CultureInfo.InvariantCulture) >= Double.Parse(similarity, CultureInfo.InvariantCulture)

                        orderby (data.Similarity == "-" ? Double.MinValue : Double.Parse(data.Similarity, CultureInfo.InvariantCulture)) descending, data.shotDate descending
                        select data;
            }
            catch (Exception err)
            {
                // Any exception raised while building the query is rethrown wrapped in
                // FaceMatchingException.
                throw new FaceMatchingException(err);
            }
            // OrderBy条件でソートされた要素群を配列変数に格納し返却する
            return query.ToArray();
        }

        /// <summary>
        /// サムネイルの選択機能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Thumbnail_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // 選択したサムネイルのUCTimeLineIconを取得する
                UCTimeLineIcon uCTimeLineIcon = (UCTimeLineIcon)sender;
                // On the first click there is no earlier selection, so there is no border to
                // reset.
                if (selectedIcon != null)
                {
                    // これまで選択したサムネイルの色を通常色に戻す
                    selectedIcon.boder.BorderBrush = new BrushConverter().ConvertFromString("#ff686868") as SolidColorBrush;
                }

                // 選択したサムネイルのUCTimeLineIconで囲みを選択したサムネイルを囲み付きにする
                uCTimeLineIcon.boder.BorderBrush = Brushes.Lime;
                // Remembered so the next click can return this icon's border to grey.
                selectedIcon = uCTimeLineIcon;
            }
            catch (Exception err)
            {
                // Failures, such as a sender that is not a UCTimeLineIcon, go to the shared
                // handler.
                ExceptionAfterProc.AfterProc(err);
                // Marked handled so the mouse event stops routing after a failure.
                e.Handled = true;
            }
        }

        #endregion
    }
}
