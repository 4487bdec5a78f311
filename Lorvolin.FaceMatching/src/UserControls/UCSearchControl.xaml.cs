/*
 * Holds the people-search conditions that UCPersonSerchView reads from public fields: up to two
 * face images with their URIs and face boxes kept as strings, a gender choice and an age range.
 * Each image has a context-menu Delete item that puts the placeholder picture back and clears that
 * image's flag and URI. Changing either age list recomputes err_flag and then raises
 * SearchControlAgeCheckEvent.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Genetec.Sdk;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 人物検索条件: 顔画像2枚(右クリックで削除)、性別、年齢の範囲、類似度。UCPersonSerchView が読む。
    /// </summary>
    public partial class UCSearchControl : ucDateTimeContain
    {
        /// <summary>年齢の範囲が逆(最小 &gt; 最大)</summary>
        public bool err_flag;
        /// <summary>画像1・2が指定されているか</summary>
        public bool f1_flg;
        public bool f2_flg;
        public string f1Uri;
        public string f2Uri;
        public string face1_x, face1_y, face1_w, face1_h;
        public string face2_x, face2_y, face2_w, face2_h;
        public MenuItem MenuDelete1 = new MenuItem();
        public MenuItem MenuDelete2 = new MenuItem();

        /// <summary>年齢の選択変更時(err_flag を更新した後)</summary>
        public event SearchControlAgeCheck SearchControlAgeCheckEvent;

        public UCSearchControl()
        {
            InitializeComponent();
            // 先頭は「指定なし」
            sex.Items.Add(string.Empty);
            sex.Items.Add(Properties.Resources.STR_01_046);
            sex.Items.Add(Properties.Resources.STR_01_047);
            // Both age lists get the same six keys in the same order, so a position means the same
            // age in each; age_SelectionChanged compares positions, not values.
            ageMin.Items.Add(string.Empty);
            ageMax.Items.Add(string.Empty);
            foreach (string key in new[] { ParameterInfo.KEY2_1, ParameterInfo.KEY2_2, ParameterInfo.KEY2_3, ParameterInfo.KEY2_4, ParameterInfo.KEY2_5, ParameterInfo.KEY2_6 })
            {
                ageMin.Items.Add(ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGE_CODE, key));
                ageMax.Items.Add(ParameterInfo.GetParameterSelectKey(ParameterInfo.KEY1_AGE_CODE, key));
            }
            sex.SelectedIndex = ageMin.SelectedIndex = ageMax.SelectedIndex = 0;

            // The Delete items start disabled, matching the unset f1_flg and f2_flg; each lambda
            // fixes its image number, so item 1 only ever clears image 1.
            MenuDelete1.Header = MenuDelete2.Header = Properties.Resources.STR_01_073;
            MenuDelete1.IsEnabled = MenuDelete2.IsEnabled = false;
            MenuDelete1.Click += (s, e) => DeleteImg(1);
            MenuDelete2.Click += (s, e) => DeleteImg(2);
            _img1.ContextMenu = new ContextMenu();
            _img1.ContextMenu.Items.Add(MenuDelete1);
            _img2.ContextMenu = new ContextMenu();
            _img2.ContextMenu.Items.Add(MenuDelete2);
        }

        /// <summary>
        /// ページの初期化で呼ばれる (この検索条件はエンジンを使わない)
        /// </summary>
        public void Initialize(IEngine sdk)
        {
        }

        /// <summary>
        /// 画像を削除して未指定に戻す
        /// </summary>
        private void DeleteImg(int no)
        {
            // Any number other than 1 clears image 2, and a new placeholder bitmap is loaded from
            // the assembly's resources on every call.
            BitmapImage unknown = new BitmapImage(new Uri("/Lorvolin.FaceMatching;Component/Resources/gender_unknown_2.png", UriKind.Relative));
            if (no == 1)
            {
                _img1.Source = unknown;
                f1Uri = null;
                f1_flg = false;
                MenuDelete1.IsEnabled = false;
            }
            else
            {
                _img2.Source = unknown;
                f2Uri = null;
                f2_flg = false;
                MenuDelete2.IsEnabled = false;
            }
        }

        /// <summary>
        /// 年齢の最小・最大の大小チェック(どちらかが指定なしならエラーなし)
        /// </summary>
        private void age_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // With six ages after the empty entry, choosing minimum index 4 and maximum index
                // 2 sets err_flag; leaving either list at index 0 never does, whatever the other
                // holds.
                err_flag = ageMin.SelectedIndex > 0 && ageMax.SelectedIndex > 0 && ageMin.SelectedIndex > ageMax.SelectedIndex;
                // The flag is updated before listeners run, so they see the new value; an
                // exception from a listener goes to ExceptionAfterProc and is marked handled
                // instead of propagating.
                if (SearchControlAgeCheckEvent != null)
                {
                    SearchControlAgeCheckEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
    }
}
