/*
 * Fills a category combo box with two fixed entries followed by the pairs in
 * CommonUtil.CategoryList, and reads back the chosen entry's ID or name. The fixed entries use ID
 * -1 for all categories and 0 for none, and the readers treat them specially. GetStrSelCategoryID
 * returns an empty string for -1, and GetSelCategoryName substitutes the ID for an empty name only
 * when the ID is positive. Until InitFaceCategoryList has bound the list, the getters return their
 * defaults. SetIsEnable(false) resets the selection to the first entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    public partial class UCRtSearchCategory : UserControl
    {
        private ObservableCollection<FaceCategory> _categories = new ObservableCollection<FaceCategory>();
      
        public UCRtSearchCategory()
        {
            InitializeComponent();
        }

        /// <summary>
        /// カテゴリリストの初期化
        /// </summary>
        public void InitFaceCategoryList()
        {
            // The combo is detached and a new collection is built on each call, so repeated calls
            // replace the entries rather than append to them.
            this.ComboCategory.ItemsSource = null;
            _categories = new ObservableCollection<FaceCategory>();
            // Any exception while building the list is swallowed, keeping the entries added before
            // it. The combo is still bound, and the first entry is selected if one exists.
            try
            {
                _categories.Add(new FaceCategory() { CategoryID = -1, CategoryName = Properties.Resources.STR_RTS_CATEGORY_ALL });
                _categories.Add(new FaceCategory() { CategoryID = 0, CategoryName = Properties.Resources.STR_RTS_CATEGORY_NONE });
                foreach (KeyValuePair<int, string> pair in CommonUtil.CategoryList)
                {
                    //カテゴリの追加
                    _categories.Add(new FaceCategory() { CategoryID = pair.Key, CategoryName = pair.Value });
                }
            }
            catch { }
            this.ComboCategory.ItemsSource = _categories;
            if (_categories.Count > 0)
                this.ComboCategory.SelectedIndex = 0;
        }

        /// <summary>
        /// 選択中のカテゴリIDを取得
        /// </summary>
        /// <returns></returns>
        public int GetSelCategoryID()
        {
            // Returns 0, the "none" ID, when nothing is selected or when the selected item is not
            // a FaceCategory, because the failed cast is caught.
            int result = 0;
            try
            {
                FaceCategory SelectedFaceItem = (FaceCategory)this.ComboCategory.SelectedItem;
                if (SelectedFaceItem != null)
                {
                    result = SelectedFaceItem.CategoryID;
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// 選択中のカテゴリIDを文字列で取得.
        /// </summary>
        /// <returns></returns>
        public string GetStrSelCategoryID()
        {
            string result = string.Empty;
            int nCategory = GetSelCategoryID();
            // The "all" entry maps to an empty string, while other IDs become their digits: -1
            // gives "", 0 gives "0", 7 gives "7".
            if (nCategory >= 0)
            {
                result = nCategory.ToString();
            }
            return result;
        }

        /// <summary>
        /// 選択中のカテゴリ名を取得
        /// </summary>
        /// <returns></returns>
        public string GetSelCategoryName()
        {
            string result = string.Empty;
            try
            {
                FaceCategory SelectedFaceItem = (FaceCategory)this.ComboCategory.SelectedItem;
                if (SelectedFaceItem != null)
                {
                    result = SelectedFaceItem.CategoryName;
                    // A listed category with an empty or null name shows its ID instead, so ID 7
                    // with name "" returns "7". The fixed entries keep their resource text.
                    if ((SelectedFaceItem.CategoryID > 0) && string.IsNullOrEmpty(result))
                    {
                        result = SelectedFaceItem.CategoryID.ToString();
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// 操作可能状態の設定
        /// </summary>
        /// <param name="en"></param>
        public void SetIsEnable(bool en)
        {
            this.IsEnabled = en;
            this.ComboCategory.IsEnabled = en;
            // Disabling also moves the selection back to the first entry, which after
            // InitFaceCategoryList is the all-categories item.
            if (en == false)
            {
                if (this.ComboCategory.Items.Count > 0)
                {
                    this.ComboCategory.SelectedIndex = 0;
                }
            }
        }
    }

    /// <summary>
    /// カテゴリ
    /// </summary>
    public class FaceCategory
    {
        /// <summary>
        /// カテゴリID
        /// </summary>
        public int CategoryID { get; set; }
        /// <summary>
        /// カテゴリ名
        /// </summary>
        public string CategoryName { get; set; }
    }
}
