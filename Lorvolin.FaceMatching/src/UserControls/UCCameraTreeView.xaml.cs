/*
 * Wraps an entity tree limited to cameras and turns its selection into ordered camera records for
 * the search and statistics pages. SetDisplayItem fills the static camera map from the system
 * configuration, and GetSelectedCameraData walks that map in its order, keeping only checked
 * GUIDs, so the map fixes both the result order and the numbers given to each camera. A check
 * change recomputes an error flag and colours the tree red with an alert icon while nothing is
 * checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// カメラツリー: 顔認証サーバーの選択とそのカメラの選択(UCEntityTree)を検索・集計ページに提供する。
    /// </summary>
    public partial class UCCameraTreeView : UserControl
    {
        /// <summary>検索ページ(エリア指定が有効ならエリアで絞り込む)</summary>
        public const int MODE_NORMAL = 0;
        /// <summary>年代・性別集計ページ</summary>
        public const int MODE_STAT = 1;
        /// <summary>待ち時間集計ページ</summary>
        public const int MODE_WAIT_TIME = 2;

        /// <summary>
        /// 表示するカメラ(GUID文字列と名前)、システム構成の順。CommonUtil.GetCameraInfoList がこの順でカメラを返す。
        /// </summary>
        public static Dictionary<string, string> DisplayItem { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// Backgrounds swapped by _tree_TreeCheckChanged: dark grey normally, dark red while no
        /// camera is checked.
        /// </summary>
        private Brush NormalColor = new SolidColorBrush(Color.FromArgb(255, 58, 58, 58));
        private Brush ErrorColor = new SolidColorBrush(Color.FromArgb(255, 150, 0, 0));

        /// <summary>
        /// カメラが一つも選択されていない
        /// </summary>
        public bool SearchCndErrFlg { get; set; }

        public UCCameraTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ツリーを作成する
        /// </summary>
        public void Initialize(IEngine sdk, int mode)
        {
            // Any failure while building the map or the tree reaches the caller wrapped as
            // FaceMatchingException.
            try
            {
                // the tree asks GetCameraInfoList for each server's cameras, which reads DisplayItem
                SetDisplayItem(sdk);
                _tree.EntityFilter = new List<EntityType> { EntityType.Camera };
                // Area filtering is offered only on the search page (MODE_NORMAL) and only when
                // areas are enabled; MODE_STAT and MODE_WAIT_TIME always pass false.
                _tree.Initialize(sdk, null, mode == MODE_NORMAL && CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()));
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 表示するカメラ(DisplayItem)をシステム構成のカメラから作る。アラームプラグインもこれでカメラを得る。
        /// </summary>
        public static void SetDisplayItem(IEngine sdk)
        {
            // Filled locally and published by one assignment at the end, so if reading the
            // entities throws, the previous DisplayItem stays in place.
            Dictionary<string, string> items = new Dictionary<string, string>();
            // Entities that GetEntity cannot resolve (null), entities that are not cameras and
            // repeated GUIDs are all skipped.
            foreach (Guid guid in sdk.GetEntity(SdkGuids.SystemConfiguration).HierarchicalChildren)
            {
                Entity entity = sdk.GetEntity(guid);
                if (entity != null && entity.EntityType == EntityType.Camera && !items.ContainsKey(guid.ToString()))
                {
                    items.Add(guid.ToString(), entity.Name);
                }
            }
            DisplayItem = items;
        }

        /// <summary>
        /// 選択されているカメラ(TreeInfo)のリストを表示順に返す
        /// </summary>
        public ArrayList GetSelectedCameraData()
        {
            // On failure the records gathered so far are still returned, and the exception is
            // stored in BetweenThreadVariable instead of being thrown.
            ArrayList list = new ArrayList();
            try
            {
                ICollection<Guid> selected = _tree.SelectedItems;
                string areaName = GetAreaTreeName();
                // sortNum counts every displayed camera, checked or not, so it is the camera's
                // position in DisplayItem; for example, checking the first and third cameras gives
                // sortNum and DispNumber 0 and 2, not 0 and 1.
                int sortNum = 0;
                foreach (KeyValuePair<string, string> item in DisplayItem)
                {
                    // Checked GUIDs that are absent from DisplayItem never appear in the result.
                    if (selected.Contains(new Guid(item.Key)))
                    {
                        list.Add(new TreeInfo { guid = item.Key, dispName = item.Value, sortNum = sortNum, DispNumber = sortNum, areaName = areaName });
                    }
                    sortNum++;
                }
            }
            catch (Exception ex)
            {
                BetweenThreadVariable.IsException = true;
                BetweenThreadVariable.Exception = new FaceMatchingException(ex);
            }
            return list;
        }

        /// <summary>
        /// 選択されている顔認証サーバー(未選択ならnull)
        /// </summary>
        public FMUnit GetSelectedFMUnit()
        {
            // A selected combo item of another type also yields null, not only an empty selection.
            UCEntityTree.clsFmUnitComboItem item = _tree.cmb_FaceUnit.SelectedItem as UCEntityTree.clsFmUnitComboItem;
            return item == null ? null : item.FMUnitItem;
        }

        /// <summary>
        /// 選択されているエリアの名前(エリア指定なしなら空)
        /// </summary>
        public string GetAreaTreeName()
        {
            Lorvolin.FMGenetec.Sdk.Entities.Entity area = _tree.SelectedAreaItem;
            return area == null ? string.Empty : area.Name;
        }

        /// <summary>
        /// カメラのチェック変更時: 一つも選択されていなければエラー表示
        /// </summary>
        private void _tree_TreeCheckChanged(object sender, EventArgs e)
        {
            // The flag is recomputed from the full selection on every change; the tree, the camera
            // view and the alert icon switch together, and Hidden keeps the icon's layout space.
            SearchCndErrFlg = _tree.SelectedItems.Count == 0;
            _tree.Background = SearchCndErrFlg ? ErrorColor : NormalColor;
            cameraView.Background = SearchCndErrFlg ? ErrorColor : NormalColor;
            alertImg.Visibility = SearchCndErrFlg ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
