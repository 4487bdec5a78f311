/*
 * Two view models for the KnowWho result screens. KnowWhoResultBase carries the state shared by
 * the list and detail views: the selected record, the server unit, the search, list and detail
 * display settings, and the search conditions. KnowWhoResultPanel adds the bound result collection
 * and its layout values. It fills the collection from a dynamic server response by building
 * KnowWhoData items on the UI dispatcher, moving them into the list in batches of ten and stopping
 * at 100 entries. Clearing cancels each item's image retrieval before the list is emptied.
 * Failures inside dispatched actions are recorded in BetweenThreadVariable rather than thrown.
 */
using System;
using System.Resources;
using System.Collections.ObjectModel;
using Lorvolin.FaceMatching.Utilitys;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// KnowWho照合結果一覧ビューのModel
    /// </summary>
    /// <remarks></remarks>
    public class KnowWhoResultBase : NotifyPropertyChangedBase
    {

        #region 変数

        /// <summary>
        /// 選択項目
        /// </summary>
        private KnowWhoData _objSelectedItem = null;

        /// <summary>
        /// フェイスマッチングサーバIP
        /// </summary>
        private FMUnit _objServerInfo = null;

        /// <summary>
        /// KnowWho照合検索画面の表示情報
        /// </summary>
        private KnowWhoSearchSetting _objSearchSetting = null;
        /// <summary>
        /// KnowWho照合一覧の表示情報
        /// </summary>
        private KnowWhoDataSetting _objDataSetting = null;
        /// <summary>
        /// KnowWho照合詳細画面の表示情報
        /// </summary>
        private KnowWhoDtlDataSetting _objDtlSetting = null;
        /// <summary>
        /// 検索条件情報
        /// </summary>
        private KnowWhoSearchInfo _objSearchInfo = null;
        #endregion

        #region プロパティ
        /// <summary>
        /// 選択項目プロパティ
        /// </summary>
        /// <value>選択項目</value>
        /// <returns>選択項目/returns>
        public KnowWhoData SelectedItem
        {
            get { return _objSelectedItem; }
            set
            {
                _objSelectedItem = value;
                // Both the list view and the detail view read the selection from here; the result
                // methods below set it to the first entry after loading or clearing.
                base.RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// フェイスマッチングサーバIPプロパティ
        /// </summary>
        /// <value>フェイスマッチングサーバIP</value>
        /// <returns>フェイスマッチングサーバIP</returns>
        public FMUnit ServerInfo
        {
            get { return _objServerInfo; }
            // Stored without a change notification, so bindings to ServerInfo are not refreshed
            // when it is replaced.
            set { this._objServerInfo = value; }
        }
        /// <summary>
        /// KnowWho照合検索画面の表示情報
        /// </summary>
        public KnowWhoSearchSetting SearchSetting
        {
            get { return _objSearchSetting; }
            set
            {
                this._objSearchSetting = value;
                base.RaisePropertyChanged("SearchSetting");
            }
        }
        /// <summary>
        /// KnowWho照合一覧の表示情報
        /// </summary>
        public KnowWhoDataSetting DataSetting
        {
            get { return _objDataSetting; }
            set
            {
                this._objDataSetting = value;
                base.RaisePropertyChanged("DataSetting");
            }
        }
        /// <summary>
        /// KnowWho照合詳細画面の表示情報
        /// </summary>
        public KnowWhoDtlDataSetting DtlSetting
        {
            get { return _objDtlSetting; }
            set
            {
                this._objDtlSetting = value;
                base.RaisePropertyChanged("DtlSetting");
            }
        }
        /// <summary>
        /// 検索条件情報
        /// </summary>
        public KnowWhoSearchInfo SearchInfo
        {
            get { return _objSearchInfo; }
            set
            {
                this._objSearchInfo = value;
                base.RaisePropertyChanged("SearchInfo");
            }
        }
        #endregion

    }

    /// <summary>
    /// KnowWho照合一覧
    /// </summary>
    public class KnowWhoResultPanel : KnowWhoResultBase
    {
        #region 変数

        /// <summary>
        /// KnowWho照合一覧
        /// </summary>
        private ObservableCollection<KnowWhoData> _colKnowWhoData = null;

        /// <summary>
        /// KnowWho照合結果表示の列数
        /// </summary>
        private int _intColumCount = 2;

        /// <summary>
        /// KnowWho照合結果表示の背景色時右と左端での配色の減色率
        /// </summary>
        private int _intAlternationNum = (2 * 2);

        /// <summary>
        /// KnowWho照合結果表示のフォントサイズ
        /// </summary>
        private int _intListFontSize = 15;

        /// <summary>
        /// KnowWho照合結果表示のイメージサイズ
        /// </summary>
        private int _intListImageSize = 150;

        #endregion

        #region プロパティ
        /// <summary>
        /// KnowWho照合一覧のデータリスト
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public ObservableCollection<KnowWhoData> KnowWhoDataList
        {
            get { return _colKnowWhoData; }
            set
            {
                // Replacing the collection raises KnowWhoDataList so the list rebinds. Adding to
                // the existing collection notifies through ObservableCollection itself.
                this._colKnowWhoData = value;
                base.RaisePropertyChanged("KnowWhoDataList");
            }
        }

        /// <summary>
        /// KnowWho照合結果表示の列数を設定、取得する
        /// KnowWho照合結果表示の列数が変わった際に
        /// KnowWho照合結果表示の背景色時右と左端での配色の減色率を自動で算出する
        /// </summary>
        public int ColumCount
        {
            get { return _intColumCount; }
            set
            {
                // Setting the column count also recalculates AlternationNum as twice the count.
                // For example, 3 columns gives 6, and the default of 2 columns matches the initial
                // value of 4.
                this._intColumCount = value;
                base.RaisePropertyChanged("ColumCount");
                this.AlternationNum = (this._intColumCount * 2);
            }
        }

        /// <summary>
        /// KnowWho照合結果表示の背景色時右と左端での配色の減色率を設定、取得する
        /// </summary>
        public int AlternationNum
        {
            get { return _intAlternationNum; }
            set
            {
                // Also settable on its own, in which case it no longer follows the column count
                // until ColumCount is set again.
                this._intAlternationNum = value;
                base.RaisePropertyChanged("AlternationNum");
            }
        }

        /// <summary>
        /// KnowWho照合結果表示のフォントサイズを設定、取得する
        /// </summary>
        public int ListFontSize
        {
            get { return _intListFontSize; }
            set
            {
                this._intListFontSize = value;
                base.RaisePropertyChanged("ListFontSize");
            }
        }

        /// <summary>
        /// KnowWho照合結果表示の顔画像サイズを設定、取得する
        /// </summary>
        public int ListImageSize
        {
            get { return _intListImageSize; }
            set
            {
                this._intListImageSize = value;
                base.RaisePropertyChanged("ListImageSize");
            }
        }

        #endregion

        #region 照合結果のクリア

        #region KnowWho照合結果のクリア

        /// <summary>
        /// KnowWho照合検索クリア時、KnowWho照合結果をクリアする。
        /// </summary>
        /// <remarks></remarks>
        public void ClearKnowWhoResult()
        {
            try
            {
                //前回の照合結果を削除する。
                Action action = () =>
                {
                    try
                    {
                        //顔画像取り消し
                        if (this.KnowWhoDataList != null && KnowWhoDataList.Count > 0)
                        {
                            // The selection is set to null and then back to the first item, which
                            // forces a SelectedItem notification even when that item was already
                            // selected. This runs at Send priority, and Dispatcher.Invoke waits
                            // for it to finish before the list is emptied.
                            SelectedItem = null;
                            SelectedItem = KnowWhoDataList[0];
                        }

                    }
                    catch (Exception ex)
                    {
                        // An exception here is stored in BetweenThreadVariable rather than
                        // rethrown, so Invoke returns normally and the outer catch never sees it.
                        BetweenThreadVariable.IsException = true;
                        BetweenThreadVariable.Exception = new FaceMatchingException(ex);
                    }
                };
                //KnowWho照合結果をクリアする
                UIDispatcher.Invoke(DispatcherPriority.Send, action);

                // Runs only after the first action has finished. It stops each item's pending
                // image retrieval before the items are dropped from the list.
                Action action1 = () =>
                {
                    try
                    {
                        if (this.KnowWhoDataList != null && this.KnowWhoDataList.Count > 0)
                        {
                            foreach (KnowWhoData data in this.KnowWhoDataList)
                            {
                                data.CancelGetImage();
                            }

                            this.KnowWhoDataList.Clear();
                        }
                        // A fresh collection is assigned even when the old one was null or empty.
                        // Unless an earlier step threw, KnowWhoDataList afterwards holds an empty,
                        // non-null collection with nothing selected.
                        this.KnowWhoDataList = new ObservableCollection<KnowWhoData>();
                        SelectedItem = null;
                    }
                    catch (Exception ex)
                    {
                        BetweenThreadVariable.IsException = true;
                        BetweenThreadVariable.Exception = new FaceMatchingException(ex);
                    }
                };
                //KnowWho照合結果をクリアする
                UIDispatcher.Invoke(DispatcherPriority.Render, action1);
            }
            catch (Exception ex)
            {
                // Only failures outside the dispatched actions reach this handler, such as an
                // Invoke call that itself fails.
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        #endregion
        #endregion

        #region KnowWho照合結果の設定
        /// <summary>
        /// KnowWho照合結果の設定
        /// </summary>
        /// <param name="data"></param>
        /// <remarks></remarks>
        public void SetKnowWhoResult(dynamic data)
        {
            try
            {
                // Clearing first leaves KnowWhoDataList as a new empty collection that the batches
                // below can add to.
                this.ClearKnowWhoResult();
                int intCount = 0;

                // Buffer that is filled on the UI thread one result at a time and drained into the
                // bound list by action. The list therefore receives items in groups of up to ten
                // within one dispatched call.
                List<KnowWhoData> listData = new List<KnowWhoData>();

                Action action = () =>
                {
                    try
                    {
                        if (listData.Count > 0)
                        {
                            foreach (KnowWhoData newData in listData)
                            {
                                this.KnowWhoDataList.Add(newData);
                            }
                            // The buffer is emptied after each flush so no item is added twice.
                            listData.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        BetweenThreadVariable.IsException = true;
                        BetweenThreadVariable.Exception = new FaceMatchingException(ex);
                    }
                };

                // data must expose an enumerable sect_result and a search_info_id that converts to
                // string. A missing member throws a runtime binder exception, which the outer
                // catch swallows.
                foreach (dynamic oResult in data.sect_result)
                {
                    intCount++;
                    Action action1 = () =>
                    {
                        try
                        {
                            // Each KnowWhoData is built on the UI dispatcher and is also given
                            // that dispatcher. A failure is recorded and the result is skipped,
                            // but it still counts toward the limit.
                            listData.Add(new KnowWhoData(oResult, (string)data.search_info_id, UIDispatcher));
                        }
                        catch (Exception ex)
                        {
                            BetweenThreadVariable.IsException = true;
                            BetweenThreadVariable.Exception = new FaceMatchingException(ex);
                        }
                    };
                    UIDispatcher.Invoke(DispatcherPriority.Render, action1);
                    // Every tenth result flushes the buffer. With 25 results, for example, the
                    // list grows at 10 and at 20, and the last 5 arrive in the flush after the
                    // loop.
                    if (intCount % 10 == 0)
                    {
                        //検索結果を反映する。
                        UIDispatcher.Invoke(DispatcherPriority.Send, action);
                    }
                    //設定MAX件数を上限とする
                    if (intCount >= 100)
                    {
                        // Processing stops after 100 results. Because 100 is a multiple of ten,
                        // the buffer was just flushed, and the check after the loop finds it
                        // empty.
                        break;
                    }
                }
                if (listData.Count > 0)
                {
                    UIDispatcher.Invoke(DispatcherPriority.Send, action);
                }
                // Selects the first result once every batch is in. With no results, the selection
                // stays null from the clear.
                Action action2 = () =>
                {
                    try
                    {
                        if (KnowWhoDataList != null && KnowWhoDataList.Count > 0)
                        {
                            SelectedItem = KnowWhoDataList[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        BetweenThreadVariable.IsException = true;
                        BetweenThreadVariable.Exception = new FaceMatchingException(ex);
                    }
                };
                //先頭の照合結果を選択する
                UIDispatcher.Invoke(DispatcherPriority.Render, action2);

            }
            catch
            {
                // Any exception ends the method silently, without AfterProc, and leaves whatever
                // items were already added.
                return;
            }

        }
        #endregion

    }
}
