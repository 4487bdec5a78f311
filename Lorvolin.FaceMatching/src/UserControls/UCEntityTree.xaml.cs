/*
 * A WPF user control that shows a checkable, lazily expanding tree of SDK entities (an FMUnit and
 * the cameras under it), with combo boxes for picking a unit and, in area mode, an area that
 * limits which entities become roots. Initialize stores the SDK engine, label table and area flag,
 * then calls Refresh, which fills the combos; setting their SelectedIndex fires the selection
 * handlers, and these call UpdateTree to rebuild m_rootItems. The nested EntityItem builds its
 * children on first expansion, parks them in a refuge collection on collapse, and copies its check
 * state down to its children. Each check change not made internally calls back into the control,
 * which recomputes root tri-states and IsCheckable and raises SelectionChanged and
 * TreeCheckChanged; SelectedItems reads the checked GUIDs back out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;

using EntityType = Genetec.Sdk.EntityType;
using FMUnit = Lorvolin.FaceMatching.FMUnit;
using Resources = Lorvolin.FaceMatching.Properties.Resources;
using Lorvolin.FMGenetec.Sdk.Entities;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCEntityTree.xaml の相互作用ロジック
    /// </summary>
    public partial class UCEntityTree : UserControl, IDisposable
    {

        #region メンバ変数

        /// <summary>
        /// ドラッグ状態フラグ
        /// </summary>
        private bool m_isDragging;

        /// <summary>
        /// 最後にマウスボタンを押下した座標
        /// </summary>
        private Point m_lastMouseDown;

        #endregion

        #region プロパティ

        /// <summary>
        /// エリア設定対象フラグ
        /// </summary>
        private bool m_isArea { get; set; }

        /// <summary>
        /// SDK
        /// </summary>
        private Genetec.Sdk.IEngine Sdk { get; set; }

        /// <summary>
        /// EntityTypeの配列
        /// </summary>
        public ICollection<Genetec.Sdk.EntityType> EntityFilter { get; set; }

        /// <summary>
        /// Flag that defaults to true; OnItemIsCheckedChanged recomputes it as "some root is fully
        /// checked", and UpdateTree forces it back to true at its end.
        /// </summary>
        public bool IsCheckable
        {
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }
        /// <summary>
        /// Registered with default true, so the flag reads true before any tree has been built.
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty = DependencyProperty.Register("IsCheckable", typeof(bool), typeof(UCEntityTree), new PropertyMetadata(true));

        /// <summary>
        /// リソースアイテムの集合（読み取り専用）を取得する
        /// </summary>
        public ReadOnlyObservableCollection<EntityItem> Items { get; private set; }

        /// <summary>
        /// 選択されたアイテムの GUID を取得する
        /// </summary>
        public Guid SelectedItem
        {
            get { return (Guid)GetValue(SelectedItemPropertyKey.DependencyProperty); }
            private set { SetValue(SelectedItemPropertyKey, value); }
        }
        /// <summary>
        /// Read-only dependency property written only through this key; it starts as Guid.Empty
        /// (new Guid()) and keeps its last value when the tree selection moves to something that is
        /// not an EntityItem.
        /// </summary>
        private static readonly DependencyPropertyKey SelectedItemPropertyKey = DependencyProperty.RegisterReadOnly("SelectedItem", typeof(Guid), typeof(UCEntityTree), new PropertyMetadata(new Guid()));


        /// <summary>
        /// チェックされているカメラの GUID のコレクションを取得する
        /// チェックがあったらカメラは複数個あるので、
        /// カメラの GUID のコレクションのリストにする
        /// </summary>
        public ICollection<Guid> SelectedItems
        {
            get
            {
                // A fresh set is built on every read, so callers get a snapshot; the HashSet drops
                // GUIDs that are checked in more than one place.
                HashSet<Guid> selectedItems = new HashSet<Guid>();
                // m_isArea is passed through so that in area mode each root's own GUID is
                // collected, while in normal mode the single root is skipped and only its children
                // are read.
                foreach (EntityItem item in m_rootItems) GetSelectedItems(item, selectedItems, m_isArea);
                return selectedItems;
            }
        }

        /// <summary>
        /// UCEntityTreeで使用しているDBより選択したエリアの情報を返す
        /// </summary>
        public Entity SelectedAreaItem
        {
            get
            {
                // Null whenever the area combo has no selection, which includes normal mode, where
                // Refresh clears the combo and adds nothing.
                if (cmb_Area.SelectedItem == null)
                {
                    return null;
                }
                else
                {
                    return ((clsAreaComboItem)cmb_Area.SelectedItem).AreaItem;
                }
            }
        }

        /// <summary>
        /// UCEntityTreeで使用しているDBより登録してあるFMUnitサーバー情報を返す
        /// </summary>
        public FMUnit SelectedServerItem
        {
            get
            {
                // Reads the FMUnit carried by the selected unit entry; the selection has to be a
                // clsFmUnitComboItem, and cmb_Area_SelectionChanged relies on this to rebuild the
                // tree for the current unit.
                FMUnit fmUnit = ((clsFmUnitComboItem)cmb_FaceUnit.SelectedItem).FMUnitItem;
                return fmUnit;
            }
        }

        /// <summary>
        /// カメララベルハッシュテーブル
        /// </summary>
        private Hashtable NameTable { get; set; }

        /// <summary>
        /// ルートアイテムのリスト
        /// </summary>
        private readonly ObservableCollection<EntityItem> m_rootItems = new ObservableCollection<EntityItem>();

        /// <summary>
        /// GUID から型 EntityItem へのディクショナリ
        /// </summary>
        private readonly Dictionary<Guid, List<EntityItem>> m_items = new Dictionary<Guid, List<EntityItem>>();

        #endregion

        #region デリゲート

        /// <summary>
        /// カメラビューのダブルクリック時に発生するデリゲート
        /// </summary>
        /// <param name="sender">カメラビュー</param>
        /// <param name="e">マウスイベント</param>
        public delegate void CameraDoubleClick(object sender, MouseEventArgs e);
        /// <summary>
        /// Raised from OnTreeViewItemMouseDoubleClick only when SelectedItem resolves to an entity
        /// whose type is Camera.
        /// </summary>
        public event CameraDoubleClick CameraDoubleClickEvent;

        #endregion

        #region イベント

        /// <summary>
        /// Raised on every tree selection change, even when SelectedItem keeps its previous value.
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Raised by OnItemIsCheckedChanged after root states and IsCheckable have been recomputed.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// チェック状態チェンジイベントハンドラ
        /// </summary>
        public delegate void ItemCheckChangedHandler(object sender, EventArgs e);

        /// <summary>
        /// Invoked directly, without a null check, at the end of UpdateTree and
        /// OnItemIsCheckedChanged, so a handler has to be attached before Initialize runs.
        /// </summary>
        public event ItemCheckChangedHandler TreeCheckChanged;


        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCEntityTree()
        {
            // Items wraps m_rootItems, so every later Add or Clear on m_rootItems shows through
            // it; it is assigned before InitializeComponent so it is already set when the markup
            // loads.
            this.Items = new ReadOnlyObservableCollection<EntityItem>(m_rootItems);
            InitializeComponent();
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// ツリーの初期設定を行う
        /// </summary>
        /// <param name="sdk">SDK</param>
        public void Initialize(Genetec.Sdk.IEngine sdk, Hashtable nameTable, bool isArea)
        {
            try
            {
                // The ArgumentNullException is rethrown wrapped in FaceMatchingException by the
                // catch below, so callers only ever see that type from Initialize.
                if (sdk == null) throw new ArgumentNullException("sdk");

                // These three values are stored before Refresh because Refresh, and the combo
                // handlers it fires, read Sdk, NameTable and m_isArea.
                this.Sdk = sdk;
                this.NameTable = nameTable;
                m_isArea = isArea;
                Refresh();
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        /// <summary>
        /// アイテムを更新する
        /// </summary>
        private void Refresh()
        {
            try
            {
                // Both the GUID map and the root list are emptied so no items from an earlier
                // build remain reachable.
                this.ClearItems();
      
                //階層のルートを追加
                this.m_rootItems.Clear();
                Genetec.Sdk.Entities.Entity systemEntity = this.Sdk.GetEntity(Genetec.Sdk.SdkGuids.SystemConfiguration);
                if (systemEntity != null)
                {
                    // This root only holds the place until the combo selection made below runs
                    // UpdateTree, which clears m_rootItems and rebuilds it.
                    m_rootItems.Add(new EntityItem(this.Sdk, this, systemEntity, this.NameTable));

                    foreach (Guid child in systemEntity.HierarchicalChildren)
                    {
                        try
                        {
                            string guid = this.Sdk.GetEntity(child).Guid.ToString().ToLower();
                        }
                        catch
                        {
                            //継続する
                        }
                    }
                }

                // Each FMUnit becomes one combo entry; entries are appended without clearing the
                // combo first.
                List<FMUnit> fmUnit = CommonUtil.GetFMUnits(Sdk);
                for (int nCnt = 0; nCnt < fmUnit.Count; nCnt++)
                {
                    cmb_FaceUnit.Items.Add(new clsFmUnitComboItem(fmUnit[nCnt], cItem_Base.Style, systemEntity));
                }

                EntityItem eitem = new EntityItem(this.Sdk, this, systemEntity, this.NameTable);
                eitem.IsExpanded = true;
                eitem.IsChecked = true;


                this.cmb_Area.Items.Clear();
                if (m_isArea == true)
                {
                    this.cmb_Area.Visibility = Visibility.Visible;
                    // The first area entry is a synthetic Entity whose type is Camera, not Area,
                    // so when it is selected UpdateTree applies no area filter and shows every
                    // child of the unit.
                    this.cmb_Area.Items.Add(new clsAreaComboItem(new Entity { Name = Lorvolin.FaceMatching.Properties.Resources.STR_01_0901, EntityType = Lorvolin.FMGenetec.Sdk.Entities.EntityType.Camera }, this.cItem_Base.Style));
                    // Area entities are listed through the separate SDK returned by
                    // CommonUtil.GetAsmSDK, not through Sdk.
                    List<Entity> areaEntity = CommonUtil.GetAsmSDK().GetEntity(Lorvolin.FMGenetec.Sdk.Entities.EntityType.Area);
                    foreach (Entity entity in areaEntity)
                    {
                        this.cmb_Area.Items.Add(new clsAreaComboItem(entity, this.cItem_Base.Style));
                    }
                }
                else
                {
                    this.cmb_Area.Visibility = Visibility.Collapsed;
                }

                // Selecting index 0 fires cmb_FaceUnit_SelectionChanged, which calls UpdateTree;
                // in area mode no area is selected yet at this point, so SelectedAreaItem is null
                // and the tree stays empty until the next step.
                this.cmb_FaceUnit.SelectedIndex = 0;
                if (m_isArea == true)
                {
                    // Selecting the synthetic first area fires cmb_Area_SelectionChanged, which
                    // calls UpdateTree with the current unit and that entry, filling the tree with
                    // all of the unit's children.
                    this.cmb_Area.SelectedIndex = 0;
                }
                else
                {

                }
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        /// <summary>
        /// Rebuilds the roots for the given unit and area. In area mode the roots are the unit's
        /// hierarchical children, narrowed by the area when it is a real Area. Otherwise there is
        /// one root, built from the system entity, that lists the unit's cameras. Either way every
        /// root starts checked.
        /// </summary>
        public void UpdateTree(FMUnit fmUnit, Entity areaItem)
        {
            try
            {
                ClearItems();
                m_rootItems.Clear();
                if (m_isArea == true)
                {
                    // In area mode a missing unit or area leaves the tree empty, because the roots
                    // were already cleared above.
                    if (fmUnit != null &&
                        areaItem != null)
                    {
                        Lorvolin.FMGenetec.Sdk.Entities.FMUnit selectedUnit = null;
                        bool blnRet = false;
                        // The unit is looked up among the separate SDK's FMUnit entities, because
                        // HierarchicalChildren is read from that entity rather than from the
                        // FMUnit passed in.
                        List<Entity> asmEntPoolList = CommonUtil.GetAsmSDK().GetEntity(Lorvolin.FMGenetec.Sdk.Entities.EntityType.FMUnit);

                        for (int nCnt = 0; nCnt < asmEntPoolList.Count; nCnt++)
                        {
                            selectedUnit = asmEntPoolList[nCnt] as Lorvolin.FMGenetec.Sdk.Entities.FMUnit;
                            // A match needs IPAddr, Port and Guid all equal; the first match ends
                            // the search.
                            if (selectedUnit.IPAddr == fmUnit.IPAddr &&
                                selectedUnit.Port == fmUnit.Port &&
                                selectedUnit.Guid == fmUnit.Guid)
                            {
                                blnRet = true;
                                break;
                            }
                        }
                        // blnRet is what tells whether selectedUnit holds a match, since after a
                        // full scan with no match it would still reference the last entity in the
                        // list.
                        if (blnRet == true)
                        {
                            foreach (Guid guid in selectedUnit.HierarchicalChildren)
                            {

                                // Only a real Area narrows the roots: a child is skipped unless
                                // its GUID, compared as a string, is among the area's children.
                                // With the synthetic "camera" entry this check is bypassed.
                                if (areaItem.EntityType == Lorvolin.FMGenetec.Sdk.Entities.EntityType.Area &&
                                    areaItem.HierarchicalChildren.FindIndex(child => child.ToString() == guid.ToString()) < 0)
                                {
                                    continue;
                                }

                                // Each root is resolved through the main Sdk by GUID and checked
                                // at once, which pushes the checked state to any children it
                                // already has.
                                var entityItem = new EntityItem(this.Sdk, this, this.Sdk.GetEntity(guid), this.NameTable);
                                entityItem.IsChecked = true;
                                m_rootItems.Add(entityItem);
                            }
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                    // Normal mode builds a single root from the system configuration entity, but
                    // the six-argument constructor gives it the unit's GUID and the unit's camera
                    // list.
                    Genetec.Sdk.Entities.Entity systemEntity =
                        this.Sdk.GetEntity(Genetec.Sdk.SdkGuids.SystemConfiguration);
                    var entityItem = new EntityItem(this.Sdk, this, systemEntity, null, this.NameTable, fmUnit);
                    // Expanding first builds the children, which inherit the root's initial
                    // unchecked state; checking afterwards pushes true down to all of them.
                    entityItem.IsExpanded = true;
                    entityItem.IsChecked = true;

                    this.m_rootItems.Add(entityItem);
                }
                // The check above ran OnItemIsCheckedChanged before this root was added to
                // m_rootItems, so it found no checked roots and set IsCheckable to false; it is
                // restored here now that the checked roots are in place.
                this.IsCheckable = true;
                TreeCheckChanged(this, EventArgs.Empty);
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        /// <summary>
        /// リソースを解放する
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region メソッド

        /// <summary>
        /// チェックが入っている項目のリストを返す
        /// 再帰的に呼び出す
        /// </summary>
        /// <param name="item">アイテム</param>
        /// <param name="selectedItems">リスト返し用</param>
        private static void GetSelectedItems(EntityItem item, ICollection<Guid> selectedItems, bool isArea = false)
        {
            try
            {
                // In normal mode a root is only a container: its own state is ignored and each
                // direct child is tested instead. The recursive call uses the default isArea
                // false, and since children have a Parent, they are tested directly without going
                // deeper.
                if (item.Parent == null &&
                    !isArea)
                {
                    if (item.IsExpanded)
                    {
                        // An expanded root holds its live children in ChildrenView; a collapsed
                        // one keeps them in RefugeItems. A root that was never expanded has
                        // neither, so it contributes nothing.
                        foreach (EntityItem child in item.ChildrenView)
                            GetSelectedItems(child, selectedItems);
                    }
                    else
                    {
                        foreach (EntityItem child in item.RefugeItems)
                            GetSelectedItems(child, selectedItems);
                    }
                    return;
                }

                // Only a definite true counts, so an indeterminate (null) item is left out.
                if (item.IsChecked.HasValue &&
                    item.IsChecked.Value == true)
                    selectedItems.Add(item.Guid);
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }


        /// <summary>
        /// SelectionChangedイベントを発生させる
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            try
            {
                // The delegate is copied to a local before the null test, so it cannot become null
                // between the test and the call.
                var select = this.SelectionChanged;
                if (select != null) select(this, EventArgs.Empty);
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        /// <summary>
        /// GUID に対応した型 EntityItem のリストを取得する
        /// </summary>
        /// <param name="id">GUID</param>
        /// <returns>型 EntityItem のリスト</returns>
        private List<EntityItem> GetItemList(Guid id)
        {
            try
            {
                List<EntityItem> result;
                // Get-or-create: an unknown GUID gets a new empty list stored in the map, so
                // RemoveItem on an unknown item also leaves an empty list behind.
                if (this.m_items.ContainsKey(id)) result = this.m_items[id];
                else
                {
                    result = new List<EntityItem>();
                    m_items.Add(id, result);
                }
                return result;
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        /// <summary>
        /// アイテムを型 EntityItem へのディクショナリに追加する
        /// </summary>
        /// <param name="item">型 EntityItem のアイテム</param>
        internal void AddItem(EntityItem item)
        {
            try
            {
                // Items are kept in a list per GUID, so several EntityItems built for the same
                // entity are all tracked.
                List<EntityItem> list = GetItemList(item.Guid);
                list.Add(item);
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        /// <summary>
        /// アイテムを型 EntityItem へのディクショナリから削除する
        /// </summary>
        /// <param name="item">型 EntityItem のアイテム</param>
        internal void RemoveItem(EntityItem item)
        {
            try
            {
                List<EntityItem> list = GetItemList(item.Guid);
                list.Remove(item);
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        /// <summary>
        /// 型 EntityItem へのディクショナリからすべてのアイテムを削除する
        /// </summary>
        internal void ClearItems()
        {
            try
            {
                // Only the GUID map is cleared; callers clear m_rootItems themselves.
                this.m_items.Clear();
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        private void cmb_FaceUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    if (e.AddedItems[0] is clsFmUnitComboItem)
                    {
                       // The new unit is paired with whatever area is selected right now, which is
                       // null in normal mode.
                       UpdateTree(((clsFmUnitComboItem)(e.AddedItems[0])).FMUnitItem, SelectedAreaItem);
                    }
                }
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        private void cmb_Area_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    if (e.AddedItems[0] is clsAreaComboItem)
                    {
                        // The new area is paired with the unit currently selected in cmb_FaceUnit.
                        UpdateTree(this.SelectedServerItem, ((clsAreaComboItem)(e.AddedItems[0])).AreaItem);
                    }
                    else
                    {

                    }
                }
                else
                {

                }
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }
        /// <summary>
        /// アイテムのチェック状態が更新された時に呼び出される
        /// </summary>
        internal void OnItemIsCheckedChanged(EntityItem item)
        {
            try
            {
                //大元の場合では、子供が一つも存在しない為、
                //存在しないルートを処理いを加える
                if (item != null)
                {
                    //１次階層のIsCheckedのValue設定
                    if (item.Children.Count == 0)
                    {
                        // The recount runs only when the changed item has no children, such as a
                        // camera leaf or an unexpanded root without a placeholder. Each root's
                        // tri-state is then set from its direct children.
                        foreach (EntityItem rootItem in this.Items)
                        {
                            //２次階層が存在する場合のみ処理を行う
                            if (rootItem.Children.Count > 0)
                            {
                                // cnt counts children that are definitely checked. For example,
                                // with 3 children and 2 checked, cnt is 2, which is neither 3 nor
                                // 0, so the root becomes null (indeterminate).
                                int cnt = 0;
                                foreach (EntityItem childItem in rootItem.Children)
                                {
                                    if (childItem.IsChecked == true)
                                    {
                                        cnt = cnt + 1;
                                    }
                                }

                                try
                                {
                                    if (rootItem.Children.Count == cnt)
                                    {
                                        // NowCheckedByCode makes the root's OnIsCheckedChanged
                                        // return at once, so the computed value is not pushed back
                                        // down onto the children and this method is not
                                        // re-entered.
                                        rootItem.NowCheckedByCode = true;
                                        rootItem.IsChecked = true;
                                    }
                                    else if (cnt == 0)
                                    {
                                        rootItem.NowCheckedByCode = true;
                                        rootItem.IsChecked = false;
                                    }
                                    else
                                    {
                                        rootItem.NowCheckedByCode = true;
                                        rootItem.IsChecked = null;
                                    }
                                }
                                catch (Exception)
                                {
                                    //IsChecked の値変更時に通知イベントを発生させるフラグ
                                    //NowCheckedByCode in EntityItem(inner class)
                                }
                                finally
                                {
                                    // The flag is reset in finally, so a failed assignment cannot
                                    // leave the root ignoring later user check changes.
                                    rootItem.NowCheckedByCode = false;
                                }
                            }
                        }
                    }
                }
                // IsCheckable is true only when at least one root is fully checked. A partial root
                // does not enable it. The roots above are updated first.
                IsCheckable = false;
                //カメラにチェックが1回も入っていなかったらシミュレーション動画再生ボタンをdisabledにする
                foreach (EntityItem childItem in this.Items)
                {
                    if (childItem.IsChecked == true)
                    {
                        IsCheckable = true;
                        break;
                    }
                }

                // SelectionChanged is raised before TreeCheckChanged, so both events see the
                // IsCheckable value computed above.
                OnSelectionChanged();
                //ツリーのチェックが入った時にシミュレーションボタンを使用できるように
                //するイベント（メイン画面で以下のイベントを受けている。）
                this.TreeCheckChanged(this, EventArgs.Empty);
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        /// <summary>
        /// 選択アイテム変更時イベントハンドラ
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Only EntityItem selections update SelectedItem; any other selection leaves the
                // previous GUID in place.
                EntityItem item = this.m_treeView.SelectedItem as EntityItem;
                if (item != null)
                {
                    SelectedItem = item.Guid;
                }

                // The event is raised whether or not SelectedItem changed. Exceptions are sent to
                // ExceptionAfterProc and the routed event is marked handled rather than rethrown.
                this.OnSelectedItemChanged(this.SelectedItem);
            }
            catch (Exception ex) { ExceptionAfterProc.AfterProc(ex); e.Handled = true; }
        }

        /// <summary>
        /// SelectedItemChangedイベントを発生させる
        /// </summary>
        /// <param name="item">選択アイテム</param>
        protected virtual void OnSelectedItemChanged(Guid item)
        {
            try
            {
                EventHandler select = this.SelectedItemChanged;
                if (select != null) select(this, EventArgs.Empty);
            }
            catch (Exception ex) { throw new FaceMatchingException(ex); }
        }

        /// <summary>
        /// アイテムのマウスダブルクリックイベントハンドラ
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnTreeViewItemMouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // The entity is looked up again for the type test; a GUID that does not resolve,
                // such as the initial Guid.Empty, raises nothing.
                var entity = this.Sdk.GetEntity(SelectedItem);
                if (entity != null)
                    if (this.Sdk.GetEntity(SelectedItem).EntityType == EntityType.Camera)
                        if (CameraDoubleClickEvent != null)
                            CameraDoubleClickEvent(sender, e);
            }
            catch (Exception ex) { ExceptionAfterProc.AfterProc(ex); e.Handled = true; }
        }

        /// <summary>
        /// インナークラス エンティティアイテム
        /// </summary>
        public sealed class EntityItem : DependencyObject
        {
            /// <summary>
            /// カメラ名文字列比較クラス
            /// </summary>
            private class CameraNameComparer : System.Collections.IComparer
            {
                /// <summary>
                /// Orders by Name with string.CompareTo, which compares by the current culture; any
                /// argument that is not an EntityItem throws InvalidCastException.
                /// </summary>
                public int Compare(object x, object y)
                {
                    EntityItem xObj = (EntityItem)x;
                    EntityItem yObj = (EntityItem)y;
                    return xObj.Name.CompareTo(yObj.Name);
                }

            }

            /// <summary>
            /// カメラDispNumber文字列比較クラス
            /// </summary>
            private class CameraDispNumberComparer : System.Collections.IComparer
            {
                /// <summary>
                /// Orders by the integer DispNumber, ascending; Expand uses this comparer to order
                /// children.
                /// </summary>
                public int Compare(object x, object y)
                {
                    EntityItem xObj = (EntityItem)x;
                    EntityItem yObj = (EntityItem)y;
                    return xObj.DispNumber.CompareTo(yObj.DispNumber);
                }

            }
            #region プロパティ

            /// <summary>
            /// SDK
            /// </summary>
            private readonly Genetec.Sdk.IEngine m_sdk;

            /// <summary>
            /// リソース
            /// </summary>
            private readonly Genetec.Sdk.Entities.Entity m_entity;

            /// <summary>
            /// カメラエンティティ
            /// </summary>
            private readonly List<Genetec.Sdk.Entities.Entity> m_camentity;

            /// <summary>
            /// 子アイテムの集合
            /// </summary>
            private readonly ObservableCollection<EntityItem> m_children = new ObservableCollection<EntityItem>();

            /// <summary>
            /// 隠れ部屋
            /// </summary>
            private Collection<EntityItem> m_colRefugeItems = new Collection<EntityItem>();

            /// <summary>
            /// 内部処理によるチェック変更中フラグ
            /// </summary>
            private bool m_internalCheck;

            /// <summary>
            /// 名称テーブル
            /// </summary>
            private readonly Hashtable m_nameTable;

            /// <summary>
            /// カメラの隠れ部屋を取得する
            /// </summary>
            public Collection<EntityItem> RefugeItems { get { return this.m_colRefugeItems; } }

            /// <summary>
            /// 子アイテムのリストを読み取り専用で参照する（読み取り専用）
            /// </summary>
            public ReadOnlyObservableCollection<EntityItem> Children { get; private set; }

            /// <summary>
            /// 子アイテムの集合 ICollectionView を取得する
            /// </summary>
            public ICollectionView ChildrenView { get; private set; }

            /// <summary>
            /// リソースアイテムの説明を取得する
            /// </summary>
            public string Description
            {
                get { return (string)GetValue(DescriptionPropertyKey.DependencyProperty); }
                private set { SetValue(DescriptionPropertyKey, value); }
            }
            /// <summary>
            /// Read-only dependency property filled by Update from the entity's Description.
            /// </summary>
            private static readonly DependencyPropertyKey DescriptionPropertyKey = DependencyProperty.RegisterReadOnly("Description", typeof(string), typeof(EntityItem), new PropertyMetadata());

            /// <summary>
            /// リソースの GUID を取得する
            /// </summary>
            public Guid Guid { get; private set; }

            /// <summary>
            /// リソースの外部 GUID（カメラのアルゴリズム）を取得する
            /// </summary>
            public Guid OutGuid { get; private set; }

            /// <summary>
            /// リソースのイメージを取得する
            /// </summary>
            public ImageSource Icon
            {
                get { return (ImageSource)GetValue(IconPropertyKey.DependencyProperty); }
                private set { SetValue(IconPropertyKey, value); }
            }
            /// <summary>
            /// Read-only image property set by Update; it stays null until Update runs.
            /// </summary>
            private static readonly DependencyPropertyKey IconPropertyKey =
                DependencyProperty.RegisterReadOnly("Icon", typeof(ImageSource), typeof(EntityItem),
                    new PropertyMetadata(null));

            /// <summary>
            /// ITriStateCheckBox コントロールの IsChecked プロパティを保持するための依存関係プロパティ
            /// </summary>
            public static readonly DependencyProperty IsCheckedProperty =
                DependencyProperty.Register("IsChecked", typeof(bool?), typeof(EntityItem),
                    new PropertyMetadata(false, OnPropertyIsCheckedChanged));
            
            /// <summary>
            /// IsChecked の値を取得または設定する
            /// </summary>
            public bool? IsChecked
            {
                // Tri-state check value: true, false, or null when a root has some but not all
                // children checked. Every change runs OnPropertyIsCheckedChanged.
                get { return (bool?)GetValue(IsCheckedProperty); }
                set { SetValue(IsCheckedProperty, value); }
            }

            /// <summary>
            /// リソースアイテムのノードが展開されたかどうか、または展開されているかどうかを示す値を取得または設定する
            /// </summary>
            public bool IsExpanded
            {
                get { return (bool)GetValue(IsExpandedProperty); }
                set { SetValue(IsExpandedProperty, value); }
            }
            /// <summary>
            /// The change callback expands or collapses the item. It runs only when the value
            /// actually changes, so the first Expand happens when the value goes from false to
            /// true.
            /// </summary>
            public static readonly DependencyProperty IsExpandedProperty =
                    DependencyProperty.Register("IsExpanded", typeof(bool), typeof(EntityItem),
                        new PropertyMetadata(false, OnPropertyIsExpandedChanged));

            /// <summary>
            /// EntityItem の名称を取得する
            /// </summary>
            public string Name
            {
                get { return (string)GetValue(NamePropertyKey.DependencyProperty); }
                private set { SetValue(NamePropertyKey, value); }
            }
            /// <summary>
            /// Read-only display name resolved by Update from the label table, the FMUnit or the
            /// entity.
            /// </summary>
            private static readonly DependencyPropertyKey NamePropertyKey =
                DependencyProperty.RegisterReadOnly("Name", typeof(string), typeof(EntityItem), new PropertyMetadata());

            /// <summary>
            /// 親アイテムを取得する
            /// </summary>
            public EntityItem Parent { get; private set; }

            /// <summary>
            /// ホストツリーを取得する
            /// </summary>
            public UCEntityTree Tree { get; private set; }

            /// <summary>
            /// EntityItemの状態を再帰するかのフラグ
            /// </summary>
            public bool NowCheckedByCode { get; set; }

            /// <summary>
            /// UCEntityTreeのソート用数値
            /// </summary>
            public int DispNumber { get; set; }
            #endregion

            #region メソッド

            /// <summary>
            /// デフォルトコンストラク
            /// </summary>
            private EntityItem()
            {

            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="sdk">SDK</param>
            /// <param name="tree">ツリー</param>
            /// <param name="entity">リソース</param>
            /// <param name="nameTable">ラベル名前管理のハッシュテーブル</param>
            internal EntityItem(Genetec.Sdk.IEngine sdk, UCEntityTree tree, Genetec.Sdk.Entities.Entity entity, Hashtable nameTable)
                : this(sdk, tree, entity, null, nameTable)
            {
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="sdk">SDK</param>
            /// <param name="tree">ツリー</param>
            /// <param name="entity">リソース</param>
            /// <param name="parent">親アイテム</param>
            /// <param name="nameTable">ラベル名前管理のハッシュテーブル</param>
            internal EntityItem(Genetec.Sdk.IEngine sdk, UCEntityTree tree, Genetec.Sdk.Entities.Entity entity, EntityItem parent, Hashtable nameTable)
            {
                try
                {
                    if (sdk == null) throw new ArgumentNullException("sdk");
                    if (entity == null) throw new ArgumentNullException("entity");

                    // A single placeholder child is added when the entity has hierarchical
                    // children, so the node can show as expandable before Expand builds the real
                    // children.
                    if (entity.HierarchicalChildren.Count > 0)
                        this.m_children.Add(EntityItem.Empty);

                    this.Children = new ReadOnlyObservableCollection<EntityItem>(this.m_children);
                    this.ChildrenView = new ListCollectionView(m_children);
                    var fmUnits = CommonUtil.GetFMUnits(sdk);
                    var cameras = new List<Genetec.Sdk.Entities.Entity>();
                    this.m_sdk = sdk;
                    this.m_entity = entity;
                    // The camera list stays empty with this constructor, so Expand on an item
                    // built this way produces no children.
                    this.m_camentity = cameras;
                    this.m_nameTable = nameTable;
                    this.Tree = tree;
                    this.Parent = parent;
                    this.Guid = this.m_entity.Guid;

                    if (entity.EntityType == Genetec.Sdk.EntityType.Camera)
                    {
                        Genetec.Sdk.Entities.Camera camera = (Genetec.Sdk.Entities.Camera)sdk.GetEntity(this.Guid);
                    }

                    // Update runs before InheritCheck, and registration with the tree comes last,
                    // so the item is fully set up before it enters the GUID map. InheritCheck
                    // copies the parent's state with m_internalCheck set, so building children
                    // does not call back into the tree.
                    this.Update(null);
                    this.InheritCheck();
                    tree.AddItem(this);
                }
                catch (Exception ex) { throw new FaceMatchingException(ex); }
            }


            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="sdk">SDK</param>
            /// <param name="tree">ツリー</param>
            /// <param name="entity">リソース</param>
            /// <param name="parent">親アイテム</param>
            /// <param name="nameTable">ラベル名前管理のハッシュテーブル</param>
            /// <param name="fmunit">FMUnitサーバー情報</param>
            internal EntityItem(Genetec.Sdk.IEngine sdk, UCEntityTree tree, Genetec.Sdk.Entities.Entity entity, EntityItem parent, Hashtable nameTable, FMUnit fmunit)
            {
                try
                {
                    if (sdk == null) throw new ArgumentNullException("sdk");
                    if (entity == null) throw new ArgumentNullException("entity");

                    // The placeholder still depends on the entity's hierarchical children, even
                    // though the real children come from the unit's camera list.
                    if (entity.HierarchicalChildren.Count > 0) this.m_children.Add(EntityItem.Empty);

                    this.Children = new ReadOnlyObservableCollection<EntityItem>(this.m_children);
                    this.ChildrenView = new ListCollectionView(m_children);
                    // Children for this item come from the cameras that
                    // CommonUtil.GetCameraInfoList returns for the unit, not from the entity
                    // hierarchy.
                    var cameras = CommonUtil.GetCameraInfoList(sdk, fmunit);
                    this.m_sdk = sdk;
                    this.m_entity = entity;
                    this.m_camentity = cameras;
                    this.m_nameTable = nameTable;
                    this.Tree = tree;
                    this.Parent = parent;
                    // The item takes the unit's GUID rather than the entity's, so it is keyed in
                    // the GUID map by the unit; fmunit has to be non-null here.
                    this.Guid = fmunit.Guid;

                    // Passing the unit lets Update use the unit's name when there is no label
                    // table.
                    this.Update(fmunit);
                    this.InheritCheck();
                    tree.AddItem(this);
                }
                catch (Exception ex) { throw new FaceMatchingException(ex); }
            }

            /// <summary>
            /// 空 EntityItem
            /// </summary>
            [ThreadStatic]
            private static readonly EntityItem Empty = new EntityItem();


            #endregion

            #region メソッド

            /// <summary>
            /// ノードが展開されるときに呼び出される
            /// </summary>
            public void Expand()
            {
                try
                {
                    // Clearing first removes the placeholder or any earlier children before the
                    // new list is added.
                    this.m_children.Clear();

                    ArrayList sortcontainer = new ArrayList();
                    // Children are built from the camera list only when nothing was parked by an
                    // earlier Collapse; otherwise the parked items are reused.
                    if (m_colRefugeItems.Count <= 0)
                    {
                        for (int nCnt = 0; nCnt < m_camentity.Count; nCnt++)
                        {
                            var child = m_camentity[nCnt];
                            if (child != null)
                            {
                                // Only cameras whose type is in EntityFilter are shown, so
                                // EntityFilter has to be set before any expansion; UpdateTree
                                // expands in normal mode, so that means before Initialize.
                                if (Tree.EntityFilter.Contains(child.EntityType))
                                {
                                    // A non-empty label table also acts as a filter: only cameras
                                    // whose GUID string is a key in it get an item. An empty or
                                    // null table lets every camera through.
                                    if (m_nameTable != null && m_nameTable.Count != 0)
                                    {
                                        if (m_nameTable.ContainsKey(child.Guid.ToString()))
                                        {
                                            var childItem = new EntityItem(this.m_sdk, Tree, child, this, m_nameTable);
                                            sortcontainer.Add(childItem);
                                        }
                                    }
                                    else
                                    {
                                        var childItem = new EntityItem(this.m_sdk, Tree, child, this, m_nameTable);
                                        sortcontainer.Add(childItem);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Parked children keep their check state. The refuge is emptied after the
                        // copy so that a later Collapse can fill it again.
                        foreach (var child in m_colRefugeItems)
                        {
                            sortcontainer.Add(child);
                        }
                        m_colRefugeItems.Clear();
                    }
                    // ソートする
                    sortcontainer.Sort(new CameraDispNumberComparer());
                    // The items were ordered by DispNumber just above; ArrayList.Sort is not
                    // stable, so items with equal DispNumber may come out in any order.
                    foreach (EntityItem item in sortcontainer)
                    {
                        this.m_children.Add(item);
                    }
                }
                catch (Exception ex) { throw new FaceMatchingException(ex); }
            }

            /// <summary>
            /// ノードが折りたたまれるときに呼び出される
            /// </summary>
            public void Collapse()
            {
                try
                {
                    // Each child is taken out of the GUID map and parked in the refuge, where
                    // OnIsCheckedChanged and GetSelectedItems can still reach it.
                    foreach (EntityItem child in this.m_children)
                    {
                        this.Tree.RemoveItem(child);
                        m_colRefugeItems.Add(child);
                    }
                    this.m_children.Clear();
                    // The placeholder is put back so the collapsed node still shows as expandable.
                    this.m_children.Add(EntityItem.Empty);
                }
                catch (Exception ex) { throw new FaceMatchingException(ex); }
            }

            /// <summary>
            /// アイテムを更新する
            /// </summary>
            public void Update(FMUnit fmn)
            {
                try
                {
                    // Name resolution: a non-empty label table wins, using the label stored under
                    // the entity's GUID string, or else the entity name; without a table the
                    // FMUnit's name is used when one is given, or else the entity name.
                    if (m_nameTable != null && m_nameTable.Count != 0)
                    {
                        if (m_nameTable.ContainsKey(m_entity.Guid.ToString()))
                        {
                            this.Name = (string)m_nameTable[m_entity.Guid.ToString()];
                        }
                        else
                        {
                            this.Name = m_entity.Name;
                        }
                    }
                    else
                    {
                        if (fmn == null)
                        {
                            this.Name = m_entity.Name;
                        }
                        else
                        {
                            this.Name = fmn.Name;
                        }
                    }
                    this.Description = m_entity.Description;
                    // A Server entity gets the server image, and every other entity type gets the
                    // camera image.
                    if (Genetec.Sdk.EntityType.Server == m_entity.EntityType)
                    {
                        this.Icon = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/fmServer.png", UriKind.Relative));
                    }
                    else
                    {
                        this.Icon = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/boxcam_01_03.png", UriKind.Relative));
                    }
                }
                catch (Exception ex) { throw new FaceMatchingException(ex); }
            }

            /// <summary>
            /// IsExpandedプロパティが変化した時に発生するイベントハンドラ
            /// </summary>
            private void OnIsExpandedChanged()
            {
                try
                {
                    // The value has already changed when this runs, so true builds or restores the
                    // children and false parks them.
                    if (this.IsExpanded == true)
                        this.Expand();
                    else
                        this.Collapse();
                }
                catch (Exception ex) { throw new FaceMatchingException(ex); }
            }

            /// <summary>
            /// IsCheckedプロパティが変化した時に発生するイベントハンドラ
            /// </summary>
            private void OnIsCheckedChanged()
            {
                try
                {
                    // Changes made by OnItemIsCheckedChanged are ignored here, so a recomputed
                    // root state is neither pushed down to the children nor reported back to the
                    // tree.
                    if (this.NowCheckedByCode == true)
                    {
                        return;
                    }

                    // Live and parked children both copy the new state, so a collapsed branch
                    // stays consistent with its parent once it is expanded again.
                    foreach (EntityItem child in this.m_children)
                        child.InheritCheck();
                    foreach (EntityItem child in this.m_colRefugeItems)
                        child.InheritCheck();

                    // Inherited changes set m_internalCheck, so only the item the user changed
                    // reports to the tree, and the tree sees one call per user action rather than
                    // one per descendant.
                    if (!this.m_internalCheck)
                        this.Tree.OnItemIsCheckedChanged(this);
                }
                catch (Exception ex) { throw new FaceMatchingException(ex); }
            }

            /// <summary>
            /// 再帰処理でのチェック状態変更用
            /// </summary>
            private void InheritCheck()
            {
                try
                {
                    if (this.Parent != null)
                    {
                        try
                        {
                            // The flag is raised before the assignment, so the OnIsCheckedChanged
                            // that the assignment triggers skips the tree callback; finally clears
                            // it even if the assignment throws.
                            this.m_internalCheck = true;
                            this.IsChecked = this.Parent.IsChecked;
                        }
                        finally
                        {
                            this.m_internalCheck = false;
                        }
                    }
                }
                catch (Exception ex) { throw new FaceMatchingException(ex); }
            }

            /// <summary>
            /// IsCheckedプロパティ変更時イベントハンドラ
            /// </summary>
            private static void OnPropertyIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                try
                {
                    // Static dependency-property callback that forwards to the instance;
                    // exceptions are passed to ExceptionAfterProc here instead of propagating out
                    // of SetValue.
                    EntityItem item = d as EntityItem;
                    if (item != null)
                        item.OnIsCheckedChanged();
                }
                catch (Exception ex) { ExceptionAfterProc.AfterProc(ex); }
            }

            /// <summary>
            /// IsExpandedプロパティ変更時イベントハンドラ
            /// </summary>
            private static void OnPropertyIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                try
                {
                    // Same forwarding for IsExpanded, so failures in Expand or Collapse are
                    // handled here instead of reaching the caller that set IsExpanded.
                    EntityItem item = d as EntityItem;
                    if (item != null)
                        item.OnIsExpandedChanged();
                }
                catch (Exception ex) { ExceptionAfterProc.AfterProc(ex); }
            }
            #endregion
        }

#endregion

        #region コンボボックスアイテムクラス FMUnitサーバーIPアドレス

        /// <summary>
        /// コンボボックスアイテム（FMUnitサーバーIPアドレス）
        /// </summary>
        public class clsFmUnitComboItem : ComboBoxItem
        {

            /// <summary>
            /// FMUnitサーバー情報
            /// </summary>
            public FMUnit FMUnitItem { get { return m_objUnit; } }

            /// <summary>
            /// The entity passed to the constructor (Refresh passes the system configuration
            /// entity) is stored alongside the unit.
            /// </summary>
            public Genetec.Sdk.Entities.Entity FMUnitEntity { get { return m_objEntity; } }

            /// <summary>
            /// FMUnitサーバー情報
            /// </summary>
            private FMUnit m_objUnit = null;

            private Genetec.Sdk.Entities.Entity m_objEntity = null;

            /// <summary>
            /// クラスコンストラクタ
            /// </summary>
            public clsFmUnitComboItem(FMUnit unit, Style baseOn, Genetec.Sdk.Entities.Entity entity)
            {
                m_objUnit = unit;
                Content = m_objUnit.Name;
                // Each entry gets its own Style based on the shared base style, so changing one
                // entry's style does not affect the others.
                this.Style = new Style(typeof(ComboBoxItem), baseOn);
                m_objEntity = entity;
            }
        }

        #endregion

        #region コンボボックスアイテムクラス エリア設定登録情報

        /// <summary>
        /// コンボボックスアイテム（エリア設定登録情報）
        /// </summary>
        public class clsAreaComboItem : ComboBoxItem
        {

            /// <summary>
            /// エリア情報
            /// </summary>
            public Entity AreaItem { get { return m_objArea; } }

            /// <summary>
            /// エリア情報
            /// </summary>
            private Entity m_objArea = null;

            /// <summary>
            /// クラスコンストラクタ
            /// </summary>
            public clsAreaComboItem(Entity area, Style baseOn)
            {
                // The combo shows the area's Name, which for the synthetic first entry comes from
                // a resource string.
                m_objArea = area;
                Content = m_objArea.Name;
                this.Style = new Style(typeof(ComboBoxItem), baseOn);
            }
        }

        #endregion
    }
}
