/*
 * Holds the row model for a list of registered faces and the list view's sorting, date-format
 * refresh and event forwarding. Each RefferPersonData row copies its fields from constructor
 * arguments, resolves a category number to a display name through CommonUtil.CategoryList and
 * trims the area text for a tooltip. The control reads and replaces registerListview.ItemsSource
 * to re-sort rows, and the single IsSortAsc flag flips on every sort. Selection, double-click and
 * filter-menu events are passed on to the control's own handlers only when something is
 * subscribed.
 */
#pragma warning disable CS1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;


using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching
{
    /// <summary>
    /// Row object bound to the list view; every field except faceImage and registDateTime is kept
    /// as text, so sorting on these fields compares strings.
    /// </summary>
    public sealed class RefferPersonData
    {
        #region プロパティ
        public string user_id { get; set; }
        public BitmapImage faceImage { get; set; }
        public string faceImageUri { get; set; }
        public string registTime { get; set; }
        public DateTime registDateTime { get; set; }
        public string name { get; set; }
        public string age { get; set; }
        public string _age { get; set; }
        public string gender { get; set; }
        public string _gender { get; set; }
        public string remarks { get; set; }
        public string category { get; set; }
        public string area { get; set; }
        public string areaToolTip { get; set; }
        public string Matching { get; set; }
        public string sensitivity { get; set; }
        public string face_x { get; set; }
        public string face_y { get; set; }
        public string face_w { get; set; }
        public string face_h { get; set; }
        #endregion

        #region コンストラクタ -----------------------------------------------------------------
        /// <summary>
        /// Leaves every reference property null and registDateTime at DateTime's default value, so
        /// the caller must fill the fields before the row is shown.
        /// </summary>
        public RefferPersonData() { }
        public RefferPersonData(string user_id, BitmapImage faceImage, string faceImageUri,
                                string registTime, DateTime registDateTime,
                                string name, string age, string newAge, string gender, string newGender, string rMarks,
                                string category_num, string area, string sensitivity,
                                string _face_x, string _face_y, string _face_w, string _face_h)
        {
            this.user_id = user_id;
            this.faceImage = faceImage;
            this.faceImageUri = faceImageUri;
            this.registTime = registTime;
            this.registDateTime = registDateTime;
            this.name = name;
            this.age = age;
            this._age = newAge;
            this.gender = gender;
            this._gender = newGender;
            this.remarks = rMarks;
            this.sensitivity = sensitivity;
            this.face_x = _face_x;
            this.face_y = _face_y;
            this.face_w = _face_w;
            this.face_h = _face_h;

            // A category text that does not parse leaves category_key at 0, and the lookup below
            // still runs with that key.
            int category_key = 0;
            int.TryParse(category_num, out category_key);
            // Stays empty when no CategoryList key equals the parsed number, for example "7" when
            // the list has no key 7.
            this.category = string.Empty;
            SortedList<int, string> CategoryList = CommonUtil.CategoryList;
            foreach (var data in CategoryList)
            {
                if (data.Key == category_key)
                {
                    this.category = data.Value;
                    break;
                }
            }
            this.area = area;
            // Keeps at most the first 100 characters for the tooltip; a 150-character area gives a
            // 100-character tooltip, while area itself stays whole.
            this.areaToolTip = (area.Length > 100) ? area.Substring(0, 100) : area;
        }
        #endregion
    }
}

namespace Lorvolin.FaceMatching.UserControls
{
    #region メインクラス
    /// <summary>
    /// UCRegistFaceSelectList.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceSelectList : ucDateTimeContain
    {
        #region メソッド --------------------------------------------------------------------
        /// <summary>
        /// ヘッダークリック
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void nameHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Skips sorting when the list has no rows, so Sort never casts an empty or missing
                // source.
                if (registerListview.Items == null || (registerListview.Items != null && registerListview.Items.Count == 0))
                {
                    return;
                }

                string tag = (string)((GridViewColumnHeader)sender).Tag;
                // Only these five header tags trigger a sort; clicks on other column headers are
                // ignored.
                if (tag == "TimeName" || tag == "Age" || tag == "Sex" || tag == "Remarks" || tag == "Category")
                {
                    this.Sort(tag);
                }
            }
            catch (Exception fmEx)
            {
                // Sort wraps its errors in FaceMatchingException, and they are reported here
                // instead of escaping the click event.
                ExceptionAfterProc.AfterProc(fmEx);
                e.Handled = true;
            }
            return;
        }

        /// <summary>
        /// データ名ソート
        /// </summary>
        private void Sort()
        {
            try
            {
                // The current ItemsSource is sorted, which may already be an earlier sorted
                // sequence; LINQ ordering is stable, so rows with equal names keep their previous
                // relative order.
                var sortItems = (IEnumerable<RefferPersonData>)this.registerListview.ItemsSource;
                IEnumerable<RefferPersonData> rtnItems = null;
                // IsSortAsc true produces descending order and clears the flag, so repeated calls
                // alternate between descending and ascending.
                if (this.IsSortAsc)
                {
                    rtnItems = sortItems.OrderByDescending(p => p.name);
                    this.IsSortAsc = false;
                }
                else
                {
                    rtnItems = sortItems.OrderBy(p => p.name);
                    this.IsSortAsc = true;
                }
                // Assigns the lazy LINQ query itself; the ordering is computed when the ListView
                // enumerates the new source.
                this.registerListview.ItemsSource = (IEnumerable)rtnItems;
            }
            catch (Exception fmEx)
            {
                throw new FaceMatchingException(fmEx);
            }
            return;
        }

        /// <summary>
        /// ソート
        /// </summary>
        /// <param name="headName">キー（ヘッダタグ）</param>
        private void Sort(string headName)
        {
            try
            {
                // Requires that ItemsSource holds RefferPersonData rows; any other source fails
                // the cast and is rethrown as FaceMatchingException.
                var sortItems = (IEnumerable<RefferPersonData>)this.registerListview.ItemsSource;
                IEnumerable<RefferPersonData> rtnItems = null;
                // IsSortAsc is shared by all columns, so after sorting Age descending, a click on
                // Sex sorts Sex ascending rather than starting over at descending.
                if (this.IsSortAsc)
                {
                    if (headName == "TimeName")
                    {
                        rtnItems = sortItems.OrderByDescending(p => p.name);
                    }
                    else if (headName == "Age")
                    {
                        // Age is compared as text with the default string comparer, so "10" comes
                        // before "9".
                        rtnItems = sortItems.OrderByDescending(p => p.age);
                    }
                    else if (headName == "Sex")
                    {
                        rtnItems = sortItems.OrderByDescending(p => p.gender);
                    }
                    else if (headName == "Remarks")
                    {
                        rtnItems = sortItems.OrderByDescending(p => p.remarks);
                    }
                    else if (headName == "Category")
                    {
                        rtnItems = sortItems.OrderByDescending(p => p.category);
                    }
                    else
                    {
                        // Tags outside the five names fall back to sorting by name.
                        rtnItems = sortItems.OrderByDescending(p => p.name);
                    }
                    this.IsSortAsc = false;
                }
                else
                {
                    if (headName == "TimeName")
                    {
                        rtnItems = sortItems.OrderBy(p => p.name);
                    }
                    else if (headName == "Age")
                    {
                        rtnItems = sortItems.OrderBy(p => p.age);
                    }
                    else if (headName == "Sex")
                    {
                        rtnItems = sortItems.OrderBy(p => p.gender);
                    }
                    else if (headName == "Remarks")
                    {
                        rtnItems = sortItems.OrderBy(p => p.remarks);
                    }
                    else if (headName == "Category")
                    {
                        rtnItems = sortItems.OrderBy(p => p.category);
                    }
                    else
                    {
                        rtnItems = sortItems.OrderBy(p => p.name);
                    }
                    this.IsSortAsc = true;
                }
                // Replacing ItemsSource makes the list rebind and show the new order.
                this.registerListview.ItemsSource = (IEnumerable)rtnItems;
            }
            catch (Exception fmEx)
            {
                throw new FaceMatchingException(fmEx);
            }
            return;
        }

        /// <summary>
        /// リストの"日時"項目にお気に入りの日時表示形式を設定する
        /// </summary>
        private void SetListDateTimeFormat()
        {
            try
            {
                // Rows are taken from DataContext, which must be a RefferPersonData array, not
                // from the possibly sorted ItemsSource.
                RefferPersonData[] rfData = (RefferPersonData[])this.registerListview.DataContext;
                if (rfData == null)
                {
                    // No DataContext means nothing has been bound yet, so there is nothing to
                    // reformat.
                    return;
                }

                foreach (var data in rfData)
                {
                    // Rebuilds the display text from the stored DateTime, so any earlier format is
                    // overwritten rather than converted.
                    data.registTime = this.GetFormatedDate(data.registDateTime, 0);
                }
                // A new array instance gives the ListView a new source, which makes it redraw the
                // updated registTime strings; it also discards any sort order and shows rows in
                // DataContext order.
                this.registerListview.ItemsSource = (IEnumerable)rfData.ToArray();
            }
            catch (Exception fmEx)
            {
                throw new FaceMatchingException(fmEx);
            }
            return;
        }
        #endregion ------------------------------------------------------------------------

        #region イベント実装 -----------------------------------------------------------------------
        /// <summary>
        /// リスト選択更新
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">SelectionChangedEventArgs</param>
        private void registerListview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Forwards the selection change only when a handler is attached; with none, the
                // event ends here.
                if (this.SelectionChangeEvent != null)
                {
                    this.SelectionChangeEvent(sender, e);
                }

                return;
            }
            catch (Exception fmEx)
            {
                ExceptionAfterProc.AfterProc(fmEx);
                e.Handled = true;
            }
            return;
        }

        /// <summary>
        /// リストダブルクリック
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void registerListview_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The element under the mouse is identified by its type text; a target whose text
                // contains "Header" is treated as a column header and ignored, so a double-click
                // there does not open a row.
                string hitTarget = e.MouseDevice.Target.ToString();
                if(hitTarget.Contains("Header")) return;
                // A double-click needs a selected row, so a click on empty space below the rows
                // does nothing.
                if (registerListview.SelectedItem == null) return;
                if (registerListview.Items == null || (registerListview.Items != null && registerListview.Items.Count == 0))
                {
                    return;
                }

                if (this.MouseDoubleClickOnListEvent != null)
                {
                    // The original sender and mouse arguments are passed through unchanged, so the
                    // subscriber reads the selected row from the list itself.
                    this.MouseDoubleClickOnListEvent(sender, e);
                }
            }
            catch (Exception fmEx)
            {
                ExceptionAfterProc.AfterProc(fmEx);
                e.Handled = true;
            }
            return;
        }

        /// <summary>
        /// 絞り込みメニュー
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void ThisFaceToSearchTarget_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The filter menu does nothing on an empty list.
                if (registerListview.Items == null || (registerListview.Items != null && registerListview.Items.Count == 0))
                {
                    return;
                }

                if (this.SelAsFilterMenuOnList != null)
                {
                    this.SelAsFilterMenuOnList(sender, e);
                }
            }
            catch (Exception fmEx)
            {
                // Failures in the subscriber are reported here and the click is marked handled, so
                // it does not bubble further.
                ExceptionAfterProc.AfterProc(fmEx);
                e.Handled = true;
            }
            return;
        }
        #endregion ------------------------------------------------------------------------
    }
    #endregion
}
#pragma warning restore CS1591
