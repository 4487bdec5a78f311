/*
 * Runs footage searches over a list of equipment, keeping at most three devices running at once,
 * and lets callers poll each device's state and drain its collected results. BeginSearch checks
 * the targets against EquipmentManager, splits the configured result quota among them, queues them
 * in a waiting list and starts the first devices. Each start gets an ISearch or IVmdSearch
 * component through PermissionController, subscribes to its progress and completion events and
 * runs it with a time-converted copy of the condition. Each completion moves a device from the
 * searching list to the complete list, stores its final counters and starts the next queued
 * device, and IsBusy drops once nothing runs. The waiting list serves as the lock for moves
 * between lists during a run, and the result dictionary has its own lock shared by progress
 * appends and the draining reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Lorvolin.Bus.Asx.FW.APLogLib;
using Lorvolin.Bus.Asx.FW.Account;
using Lorvolin.Bus.Asx.FW.Common;
using Lorvolin.Bus.Asx.FW.DateLib;
using Lorvolin.Bus.Asx.FW.Equipments;
using Lorvolin.Bus.Asx.Logic.Equipments;
using Lorvolin.Bus.Asx.Logic.AsDB;
using Lorvolin.Bus.Asx.Logic.DataModel.OperationDataModel;

namespace Lorvolin.Bus.Asx.Gui.GuiLib
{
    /// <summary>
    /// 「SearchManager」クラスを提供する
    /// </summary>
    public class SearchManager : Component
    {
        #region 定数
        /// <summary>
        /// 機器ごとのサーチ結果の格納用ディクショナリ内に使われる機器IDを指定する値。
        /// すべての機器を意味する値。
        /// </summary>
        public const int AllTargetSummary = 0;

        /// <summary>
        /// 一致映像番号が不明な場合に使われる値。
        /// </summary>
        public const int UnknownMatchItemNo = -1;


        /// <summary>
        /// サーチスレッドに使われる worker thread の数。
        /// </summary>
        private const int MAX_SEARCH_THREAD = 3;

        /// <summary>
        /// 入手する最大サーチ結果数。
        /// </summary>
        private const string CONST_KEY_MAX_SEARCH_NUM = "MaxSearchNum";

        /// <summary>
        /// イベントサーチ コマンドのキー。
        /// </summary>
        private const string COMMAND_KEY_EVENT_SEARCH = "EventSearch";

        /// <summary>
        /// SDサーチ コマンドのキー。
        /// </summary>
        private const string COMMAND_KEY_SD_SEARCH = "EventSearch";

        /// <summary>
        /// VMDサーチ コマンドのキー。
        /// </summary>
        private const string COMMAND_KEY_VMD_SEARCH = "VmdSearch";

        /// <summary>
        /// 機器情報取得 コマンドのキー。
        /// </summary>
        private const string COMMAND_TYPE_EQUIPMENTINFO = "EquipmentInfo";

        #endregion

        #region フィールド変数
        /// <summary>
        /// 「IsBusy」プロパティ用の値._isBusy。
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// サーチ条件格納用の変数。
        /// </summary>
        private SearchCondition searchCondition;

        /// <summary>
        /// サーチ待ち機器リスト格納用の変数。
        /// </summary>
        private SearchTargetEquipmentInfoCollection waitingEquipmentList;

        /// <summary>
        /// サーチ中機器リスト格納用の変数。
        /// </summary>
        private SearchTargetEquipmentInfoCollection searchingEquipmentList;

        /// <summary>
        /// サーチ完了機器リスト格納用の変数。
        /// </summary>
        private SearchTargetEquipmentInfoCollection completeEquipmentList;

        /// <summary>
        /// 各機器のサーチ状態格納用の変数。
        /// </summary>
        private Dictionary<int, SearchProcessStatus> equipmentSearchStatusList;

        /// <summary>
        /// 各機器のサーチ結果格納用の変数。
        /// </summary>
        private Dictionary<int, SearchResultCollection> equipmentResultCollectionList;

        /// <summary>
        /// 各機器の最大サーチ結果数格納用の変数。
        /// </summary>
        private Dictionary<int, int> maxSearchNums;

        /// <summary>
        /// 各機器の一致映像番号格納用の変数。
        /// </summary>
        private Dictionary<int, int> searchMatchCounts;

        /// <summary>
        /// 各機器のサーチ結果取得件数格納用の変数。
        /// </summary>
        private Dictionary<int, int> searchResultGetCounts;

        /// <summary>
        /// 各機器のサーチ コンポーネント格納用の変数。
        /// </summary>
        private Collection<ISearch> searchingComponentList;

        /// <summary>
        /// 各機器の VMD サーチ コンポーネント格納用の変数。
        /// </summary>
        private Collection<IVmdSearch> vmdSearchComponentList;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private IContainer components = null;

        #endregion
        #region 公開メソッド/プロパティ/イベント

        /// <summary>
        /// ASR500サーチ開始時の通知イベントハンドラ
        /// </summary>
        public event EventHandler<ASR500StartSearchEventArgs> ASR500SearchStart;

        /// <summary>
        /// 「SearchManager」クラスの新しいインスタンスを初期化する
        /// </summary>
        public SearchManager()
        {
            // Creates the designer container that Dispose later releases. The fields are set
            // afterwards, so each instance starts with empty tables and a null waiting list.
            InitializeComponent();

            InitializeFields();
        }

        /// <summary>
        /// 「SearchManager」クラスの新しいインスタンスを初期化する
        /// </summary>
        /// <param name="container">Component を格納する IContainer インターフェイスの実装</param>
        public SearchManager(IContainer container)
        {
            ///
            /// Windows フォーム デザイナがサポートするために必要です。
            ///
            container.Add(this);

            // container.Add above ties this component's lifetime to the host container. The rest
            // of the setup matches the parameterless constructor.
            InitializeComponent();

            InitializeFields();
        }

        /// <summary>
        /// 	処理中フラグ取得プロパティ。
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // True from BeginSearch until no device is left running. It is cleared by the
                // completion handler, by the public SearchComplete, or by BeginSearch itself when
                // nothing was left running after the start attempts.
                return this._isBusy;
            }
        }

        /// <summary>
        /// 指定したサーチ条件に従ってサーチ操作を非同期的に開始する。
        /// サーチ中はコールバック イベント発生絵が定期的に発生する。
        /// </summary>
        /// <param name="searchTargetList">サーチ対象機器リスト。サーチに使用するカメラ番号が格納されている。</param>
        /// <param name="condition">サーチ条件</param>
        /// <exception cref="ArgumentNullException">searchTargetList または condition が 参照 NULL です。</exception>
        /// <exception cref="ArgumentException">searchTargetList 内に格納されているカメラ情報が、データベース内に存在しません</exception>
        public void BeginSearch(SearchTargetEquipmentInfoCollection searchTargetList, SearchCondition condition)
        {
            APLog.Print(
                "TRACE", APLog.LogLevel.Debug,
                "SearchManager.BeginSearch()");
            // A second call during an active run is only logged and ignored, so the current
            // queues, counters and results are not reset mid-run.
            if (this._isBusy)
            {
                APLog.Print("TRACE", APLog.LogLevel.Debug,
                    "SearchManager.BeginSearch : Method call overlapped.");
                return;
            }

            // 入力値の検証
            if (searchTargetList == null)
            {
                throw new ArgumentNullException("targetEquipment");
            }
            else if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }

            // Throws before any state changes, so a rejected list leaves the previous run's status
            // and results readable. It also rejects an empty list, which keeps the quota division
            // below from dividing by zero.
            this.CheckTargetId(searchTargetList);



            // サーチ データのクリア。
            this._isBusy = true;
            // The run works on clones of the caller's list and condition. The cloned list is also
            // the lock object, so the lock identity changes with each BeginSearch.
            this.waitingEquipmentList = (SearchTargetEquipmentInfoCollection)searchTargetList.Clone();
            this.searchCondition = (SearchCondition)condition.Clone();
            // Every per-device table is emptied before it is refilled, so status, counters and
            // undrained results from a previous run are dropped here.
            this.searchingEquipmentList.Clear();
            this.completeEquipmentList.Clear();
            this.equipmentSearchStatusList.Clear();
            this.equipmentResultCollectionList.Clear();
            this.maxSearchNums.Clear();
            this.searchMatchCounts.Clear();
            this.searchResultGetCounts.Clear();

            // 各機器の最大サーチ結果数を割り振り、一致映像番号を「不明」にセットする
            int search_num = ConstantManager.Instance.GetAsInt(CONST_KEY_MAX_SEARCH_NUM);
            // Splits the configured quota evenly and keeps the remainder. With MaxSearchNum 100
            // and three targets, the quotient is 33 and the remainder 1.
            int wk_search_num = search_num / searchTargetList.Count;
            int wk_search_num_amari = search_num % searchTargetList.Count;

            // Fills the four per-device tables in one pass, so any id found in the status table is
            // also a key in the other three.
            for (int i = 0; i < searchTargetList.Count; i++)
            {

                Logic.Equipments.SearchTargetEquipmentInfo item = searchTargetList[i];

                // Dictionary.Add throws ArgumentException on a duplicate key, so a list naming the
                // same EquipmentId twice fails here.
                this.equipmentSearchStatusList.Add(item.EquipmentId, SearchProcessStatus.Waiting);

                // Only the first device gets the remainder, because it is zeroed right after. For
                // 100 over three devices this gives 34, 33 and 33.
                this.maxSearchNums.Add(item.EquipmentId, wk_search_num + wk_search_num_amari);
                wk_search_num_amari = 0;
                // The match number starts as UnknownMatchItemNo (-1) and the fetched count as 0.
                // The device's completion replaces both.
                this.searchMatchCounts.Add(item.EquipmentId, UnknownMatchItemNo);
                this.searchResultGetCounts.Add(item.EquipmentId, 0);

                // Each device gets an empty result buffer, which progress events fill and
                // GetSearchResult drains.
                this.equipmentResultCollectionList.Add(item.EquipmentId, new SearchResultCollection());
            }

            // サーチスレッドに指定したスレッド数分のサーチを開始する。
            while ((this.searchingEquipmentList.Count < MAX_SEARCH_THREAD) & (this.waitingEquipmentList.Count > 0))
            {
                // Each call removes one device from the waiting list, so the loop always ends. The
                // searching count grows only when a component was actually started. With three or
                // fewer targets, every device is attempted here.
                this.StartEquipmentSearch();
            }

            // 対象がすべてサーチ処理を行っていない場合は
            // フラグを落とす
            if (this.searchingEquipmentList.Count == 0)
            {
                // Reached when no start attempt left a device running. Window messages are pumped
                // and the thread blocks for one second before the busy flag is cleared.
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(1000);
                this._isBusy = false;
            }

        }

        /// <summary>
        /// 実行中のサーチ操作を取り消すおよび待機中のサーチ操作をトークンリストから消す。
        /// </summary>
        public void CancelSearch()
        {
            APLog.Print("TRACE", APLog.LogLevel.Debug,
                "SearchManager.CancelSearch()");

            // Does nothing outside a run. The waiting list is null before the first BeginSearch,
            // and locking on it would throw.
            if (this._isBusy)
            {
                lock (this.waitingEquipmentList)
                {
                    // Devices still queued never start. Each one is moved to the complete list as
                    // Canceled, and the empty queue keeps the completion paths from starting
                    // replacements.
                    while (this.waitingEquipmentList.Count > 0)
                    {
                        SearchTargetEquipmentInfo entry = this.waitingEquipmentList[0];
                        this.waitingEquipmentList.RemoveAt(0);
                        this.completeEquipmentList.Add(entry);
                        this.equipmentSearchStatusList[entry.EquipmentId] = SearchProcessStatus.Canceled;
                    }

                    // Running devices are not moved here. Cancel is asked of every component still
                    // registered, and those devices stay in the searching list until a completion
                    // for them arrives.
                    switch (searchCondition.SearchType)
                    {
                        case SearchCondition.KindOfSearch.Normal:
                            // Components leave this list only in the completion handler, so after
                            // some devices finish, just the ones still running are asked to
                            // cancel.
                            foreach (ISearch item in this.searchingComponentList)
                            {
                                item.Cancel();
                            }
                            break;
                        case SearchCondition.KindOfSearch.Vmd:
                            foreach (IVmdSearch item in this.vmdSearchComponentList)
                            {
                                item.Cancel();
                            }
                            break;

                        // An Unknown search type has no components to cancel, so it is only
                        // logged.
                        case SearchCondition.KindOfSearch.Unknown:
                            APLog.Print("TRACE", APLog.LogLevel.Debug,
                                "SearchManager.CancelSearch() searchType");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 指定した機器の サーチ状態を取得する。
        /// </summary>
        /// <param name="equipmentId">状態を取得する機器ID</param>
        /// <exception cref="ArgumentException">サーチ対象リスト内にない機器IDが指定されました。</exception>
        /// <returns>機器の サーチ状態・サーチ中であればサーチ件数・最大サーチ件数・サーチ済み件数</returns>
        public SearchResultStatus GetSearchStatus(int equipmentId)
        {
            string s = string.Format("SearchManager.GetSearchStatus({0})", equipmentId);
            APLog.Print("TRACE", APLog.LogLevel.Debug, s);

            // Reads without a lock. The key check on the status table is enough, because
            // BeginSearch fills all four tables with the same ids.
            if (this.equipmentSearchStatusList.ContainsKey(equipmentId))
            {
                SearchResultStatus ret = new SearchResultStatus();
                // While a device runs, its status comes from progress events. After it finishes,
                // the status is the completion's final value, or Canceled or ExecuteError when it
                // never ran.
                ret.Status = this.equipmentSearchStatusList[equipmentId];
                ret.SearchMatchCount = this.searchMatchCounts[equipmentId];
                ret.MaxSearchNum = this.maxSearchNums[equipmentId];
                ret.SearchResultGetCount = this.searchResultGetCounts[equipmentId];
                return ret;
            }
            else
            {
                string mes = string.Format("Equipment ID({0}) is not search target.",
                    equipmentId);
                // Ids outside the current run, including ids from an earlier run cleared by
                // BeginSearch, are rejected.
                throw new ArgumentException(mes, "equipmentId");
            }
        }

        /// <summary>
        /// 指定した機器のサーチ結果を取得する。
        /// </summary>
        /// <param name="equipmentId">結果を取得する機器ID。0の場合は全機器のサーチ結果</param>
        /// <returns>サーチ結果情報。</returns>
        /// <exception cref="ArgumentException">サーチ対象リスト内にない機器IDが指定されました。</exception>
        public SearchResultItem[] GetSearchResult(int equipmentId)
        {
            string s = string.Format("SearchManager.GetSearchResult({0})", equipmentId);
            APLog.Print("TRACE", APLog.LogLevel.Debug, s);

            SearchResultCollection ret;

            // The lock guards the drain against its own callers. The progress handler adds results
            // under the same lock.
            lock (this.equipmentResultCollectionList)
            {
                // Id 0 (AllTargetSummary) merges every device's pending results into a new
                // collection and empties each source buffer. The next call then returns only
                // results that arrive afterwards.
                if (equipmentId == AllTargetSummary)
                {
                    ret = new SearchResultCollection();
                    foreach (SearchResultCollection item in this.equipmentResultCollectionList.Values)
                    {
                        ret.Add(item);
                        item.Clear();
                    }
                }
                else if (this.equipmentResultCollectionList.ContainsKey(equipmentId))
                {
                    // For a single device the stored buffer itself is used, so the Clear below
                    // empties that device's pending results.
                    ret = this.equipmentResultCollectionList[equipmentId];
                }
                else
                {
                    string mes = string.Format("Equipment ID({0}) is not search target.",
                        equipmentId);
                    // An id that is neither 0 nor a current target throws while the lock is held.
                    // The lock is released as the exception leaves the block.
                    throw new ArgumentException(mes, "equipmentId");
                }

                // The results are copied to an array before Clear, so the caller gets a snapshot.
                // Results are drained rather than kept, so each one is returned by at most one
                // call.
                SearchResultItem[] result = new SearchResultItem[ret.Count];
                ret.CopyTo(result, 0);
                ret.Clear();
                return result;
            }
        }
        #endregion

        #region 非公開メソッド
        /// <summary>
        /// このインスタンスのフィールドを初期化する。
        /// </summary>
        private void InitializeFields()
        {
            this._isBusy = false;
            // The waiting list stays null until BeginSearch assigns its clone. CancelSearch guards
            // on IsBusy, and the completion paths lock this object, so they need a run to have
            // begun.
            this.waitingEquipmentList = null;
            this.searchingEquipmentList = new SearchTargetEquipmentInfoCollection();
            this.completeEquipmentList = new SearchTargetEquipmentInfoCollection();
            this.equipmentSearchStatusList = new Dictionary<int, SearchProcessStatus>();
            this.equipmentResultCollectionList = new Dictionary<int, SearchResultCollection>();
            this.searchingComponentList = new Collection<ISearch>();
            this.maxSearchNums = new Dictionary<int, int>();
            this.searchMatchCounts = new Dictionary<int, int>();
            this.searchResultGetCounts = new Dictionary<int, int>();
            // The two component lists hold only components still running, one list for each search
            // type.
            this.vmdSearchComponentList = new Collection<IVmdSearch>();
        }

        /// <summary>
        /// 与えられた機器IDが、ASM200システムに登録されているかどうかをチェックする。
        /// 登録されていない機器IDが含まれていた場合は「ArgumentException」例外を発生する。
        /// </summary>
        /// <param name="searchTargetList">サーチ対象機器リスト。カメラ番号の格納リストを持っている。</param>
        /// <exception cref="ArgumentException">searchTargetList 内にある機器IDがデータベース内に存在しない。</exception>
        private void CheckTargetId(SearchTargetEquipmentInfoCollection searchTargetList)
        {
            int equipmentId;

            // An empty list is rejected, which BeginSearch relies on before dividing the result
            // quota by the count.
            if (searchTargetList.Count > 0)
            {
                // Items are checked in order, and the first failure throws, so later items are not
                // examined.
                foreach (SearchTargetEquipmentInfo item in searchTargetList)
                {
                    string s;
                    equipmentId = item.EquipmentId;
                    // 取得した機器キーが存在するかどうか。
                    if (EquipmentManager.Instance.Equipments.ContainsKey(equipmentId))
                    {
                        // A known device must name at least one camera, and every named camera
                        // must resolve to a key through EquipmentManager.GetCameraKeyFromId.
                        if (item.TargetCameraIdList.Count > 0)
                        {
                            foreach (int cameraId in item.TargetCameraIdList)
                            {
                                if (EquipmentManager.GetCameraKeyFromId(equipmentId, cameraId) == null)
                                {
                                    s = string.Format("Camera ID({0}) is not registration in ASM200 Database(T_MCAMERA).",
                                        cameraId);
                                    throw new ArgumentException(s, "searchTargetList");
                                }
                            }
                        }
                        else
                        {
                            s = string.Format("Equipment (ID:{0}) is not stored to Camera ID.",
                                equipmentId);
                            throw new ArgumentException(s, "searchTargetList");
                        }
                    }
                    else
                    {
                        s = string.Format("Equipment ID({0}) is not registration in ASM200 Database(T_MEQUIPMENT).",
                            equipmentId);
                        throw new ArgumentException(s, "searchTargetList");
                    }
                }
            }
            else
            {
                throw new ArgumentException("Equipment is not stored to 'searchTargetList' parameter.",
                    "searchTargetList");
            }
        }

        /// <summary>
        /// 待機リストの先頭の機器のサーチ操作を開始する
        /// </summary>
        /// <returns>サーチを開始できた場合は true。</returns>
        private bool StartEquipmentSearch()
        {
            bool result;
            SearchTargetEquipmentInfo targetInfo;

            // Callers only call this while the waiting list is non-empty, since index 0 would
            // throw otherwise. The completion paths already hold this lock when they call it, and
            // Monitor lets the same thread enter again.
            lock (this.waitingEquipmentList)
            {

                // 待機リストからターゲット機器情報を取得する。
                targetInfo = waitingEquipmentList[0];
                // The head of the queue is removed before the start is attempted. A device whose
                // start fails is therefore never queued again.
                this.waitingEquipmentList.RemoveAt(0);

                // 各機器のサーチコンポーネント取得用コマンドに
                // 渡すパラメータは、機器IDを指定する。
                QueryCommandParameter param = new QueryCommandParameter();
                // The component lookup receives only the device id as its parameter.
                param.EquipmentId = targetInfo.EquipmentId;

                string command = "";
                CommandInfo commandInfo = null;

                switch (searchCondition.SearchType)
                {
                    case SearchCondition.KindOfSearch.Normal:
                        // Normal searches pick the command key from SdBackupSearch. VMD searches
                        // always use COMMAND_KEY_VMD_SEARCH.
                        if (searchCondition.SdBackupSearch == SearchEventExistence.No)
                        {
                            command = COMMAND_KEY_EVENT_SEARCH;
                        }
                        else
                        {
                            command = COMMAND_KEY_SD_SEARCH;
                        }

                        if (PermissionController.Instance.QueryCommand(
                            command, param, out commandInfo))
                        {
                            // QueryCommand returning true is taken to mean commandInfo.Command
                            // implements the interface matching the search type, so the cast
                            // assumes it.
                            ISearch searchCom = (ISearch)commandInfo.Command;
                            StartSearch(searchCom, null, targetInfo);
                            // Returning inside the lock releases it, and this path skips the
                            // ExecuteError marking below.
                            return true;
                        }
                        break;
                    case SearchCondition.KindOfSearch.Vmd:
                        command = COMMAND_KEY_VMD_SEARCH;
                        if (PermissionController.Instance.QueryCommand(
                            command, param, out commandInfo))
                        {
                            // StartSearch gets null for the unused component kind, and it checks
                            // the search type again to pick which one to use.
                            IVmdSearch vmdSearchCom = (IVmdSearch)commandInfo.Command;
                            StartSearch(null, vmdSearchCom, targetInfo);
                            return true;
                        }

                        break;

                    case SearchCondition.KindOfSearch.Unknown:
                        APLog.Print("TRACE", APLog.LogLevel.Debug,
                            "SearchManager.StartEquipmentSearch() searchType");
                        break;
                }
                // Reached when the permission query fails or the type is Unknown. The device is
                // marked ExecuteError and complete without a component, so no completion event
                // will ever come for it.
                this.equipmentSearchStatusList[targetInfo.EquipmentId] = SearchProcessStatus.ExecuteError;
                this.completeEquipmentList.Add(targetInfo);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// サーチコンポーネントのサーチ進捗状況イベントハンドラ。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">サーチ進捗状況変更時にブロードキャストされる呼び出しデータ。</param>
        private void searchCom_SearchProgress(object sender, SearchProgressEventArgs e)
        {
            // The status is written outside the lock. Only the result append shares the lock with
            // GetSearchResult, so a drain never interleaves with an append.
            int equipmentId = e.TargetEquipment.EquipmentId;
            this.equipmentSearchStatusList[equipmentId] = e.SearchProcessStatus;
            lock (this.equipmentResultCollectionList)
            {
                // Each progress event's batch is appended to the device's buffer. Batches
                // accumulate until GetSearchResult drains them.
                this.equipmentResultCollectionList[equipmentId].Add(e.SearchResultDataList);
            }
        }

        /// <summary>
        /// サーチコンポーネントのサーチ完了イベントハンドラ。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">サーチ完了変更時にブロードキャストされる呼び出しデータ。</param>
        private void searchCom_SearchComplete(object sender, SearchCompleteEventArgs e)
        {
            // The whole completion runs under the waiting-list lock. Moves between lists, the
            // counter updates and the start of replacements therefore do not interleave with
            // CancelSearch or other completions.
            lock (this.waitingEquipmentList)
            {
                ISearch searchCom;
                IVmdSearch vmdSearchCom;

                switch (searchCondition.SearchType)
                {
                    case SearchCondition.KindOfSearch.Normal:
                        // The sender is cast to the interface of the current search type.
                        // Unsubscribing with new delegate instances still works, because delegate
                        // equality compares the target and the method.
                        searchCom = (ISearch)sender;
                        searchCom.SearchProgress -=
                            new EventHandler<SearchProgressEventArgs>(searchCom_SearchProgress);
                        searchCom.SearchComplete -=
                            new EventHandler<SearchCompleteEventArgs>(searchCom_SearchComplete);
                        // Dropping the finished component keeps CancelSearch from calling Cancel
                        // on it.
                        this.searchingComponentList.Remove(searchCom);
                        break;
                    case SearchCondition.KindOfSearch.Vmd:
                        // This is the VMD counterpart of the unsubscribe above, and it takes the
                        // component out of the VMD list.
                        vmdSearchCom = (IVmdSearch)sender;
                        vmdSearchCom.SearchProgress -=
                            new EventHandler<SearchProgressEventArgs>(searchCom_SearchProgress);
                        vmdSearchCom.SearchComplete -=
                            new EventHandler<SearchCompleteEventArgs>(searchCom_SearchComplete);
                        this.vmdSearchComponentList.Remove(vmdSearchCom);
                        break;

                    case SearchCondition.KindOfSearch.Unknown:
                        APLog.Print("TRACE", APLog.LogLevel.Debug,
                            "SearchManager.searchCom_SearchComplete() searchType");
                        break;
                }

                SearchTargetEquipmentInfo targetInfo = e.TargetEquipment;
                // The entry added in StartSearch is found by the event's TargetEquipment. The
                // searching list's count then decides both further starts and the busy flag.
                this.searchingEquipmentList.Remove(targetInfo);
                this.completeEquipmentList.Add(targetInfo);
                // The event's final status and counters replace the Waiting, -1 and 0 values set
                // in BeginSearch, and GetSearchStatus then reports them.
                this.equipmentSearchStatusList[targetInfo.EquipmentId] = e.SearchResultStatus;
                this.searchMatchCounts[targetInfo.EquipmentId] = e.SearchMatchCount;
                this.searchResultGetCounts[targetInfo.EquipmentId] = e.SearchResultGetCount;
                // Each finished device frees one of the three slots, and this loop refills it from
                // the queue. After CancelSearch the queue is empty, so nothing new starts.
                while ((this.searchingEquipmentList.Count < MAX_SEARCH_THREAD) & (this.waitingEquipmentList.Count > 0))
                {
                    this.StartEquipmentSearch();
                }
                if (this.searchingEquipmentList.Count == 0)
                {
                    // IsBusy drops only when, after refilling, no device is left running.
                    this._isBusy = false;
                }
            }
        }

        /// <summary>
        /// 指定したサーチコンポーネントをコールバック設定して、サーチを開始する。
        /// </summary>
        /// <param name="searchCom">サーチコンポーネント。</param>
        /// <param name="vmdSearchCom">VMD サーチコンポーネント。</param>
        /// <param name="targetEquipment">サーチ対象機器情報。</param>
        private void StartSearch(ISearch searchCom, IVmdSearch vmdSearchCom, SearchTargetEquipmentInfo targetEquipment)
        {
            String catalogName = "";
            SearchCondition converted;
            // Exactly one of the two component arguments is non-null, matching the search type
            // StartEquipmentSearch used.
            switch (searchCondition.SearchType)
            {
                case SearchCondition.KindOfSearch.Normal:
                    if (null != searchCom)
                    {
                        // サーチ情報に、サーチ最大件数を格納する。
                        searchCom.MaxSearchNum = this.maxSearchNums[targetEquipment.EquipmentId];

                        // サーチコンポーネントを、監視リストと機器ID紐付きディクショナリに登録する。
                        this.searchingComponentList.Add(searchCom);

                        // 各イベントハンドラを登録する。
                        searchCom.SearchProgress +=
                            new EventHandler<SearchProgressEventArgs>(searchCom_SearchProgress);
                        // The completion handler is attached before Execute, so a completion
                        // raised during Execute is still handled.
                        searchCom.SearchComplete +=
                            new EventHandler<SearchCompleteEventArgs>(searchCom_SearchComplete);

                        // The device is listed as searching before Execute, so the completion
                        // handler's Remove finds it even if the completion is raised early.
                        this.searchingEquipmentList.Add(targetEquipment);
                        // ExecutingSearch replaces Waiting, and later progress events overwrite
                        // it.
                        this.equipmentSearchStatusList[targetEquipment.EquipmentId] = SearchProcessStatus.ExecutingSearch;

                        // 指定されたサーチ情報に更に
                        // 変換された日付情報を追加する。
                        converted = new SearchCondition(this.searchCondition);
                        // IconType selects the time conversion. ASR500 devices get the zone
                        // arithmetic below, and all other devices go through
                        // EquipmentManager.ToAsDateTime on the condition's local times.
                        String iconType = EquipmentManager.Instance.GetInfo(targetEquipment.EquipmentId, "IconType", null);

                        if (iconType == "ASR500")
                        {
                            // ASR500の場合、機器のタイムゾーンで変換した時刻でサーチする
                            TimeZoneInfo equipmentTimeZoneInfo = getEquipmentTimeZoneInfo(targetEquipment.EquipmentId);
                            TimeZoneInfo localTimeZoneInfo = TimeZoneInfo.Local;
                            // The local base offset in minutes, ignoring DST. For a local zone at
                            // UTC+9 this is 540, and it is passed to each AsDateTime built below.
                            int localBaseUtcOffset = (localTimeZoneInfo.BaseUtcOffset.Hours * 60 + localTimeZoneInfo.BaseUtcOffset.Minutes);
                            AsDateTime wkStartTime = searchCondition.StartTime;
                            // The start's GMT fields are rebuilt as a DateTime of unspecified
                            // kind, which the DST checks below interpret in the zone being asked.
                            DateTime sTime = new DateTime(wkStartTime.Gmt.Year, wkStartTime.Gmt.Month, wkStartTime.Gmt.Day, wkStartTime.Gmt.Hour, wkStartTime.Gmt.Minute, wkStartTime.Gmt.Second, wkStartTime.Gmt.Millisecond);
                            // Shifts the GMT value by the local base offset minus the device base
                            // offset, and is used only to ask whether local DST applies. For
                            // example, GMT 12:00 with the device at UTC+1 and the local zone at
                            // UTC+9 gives 20:00.
                            DateTime cStartTime = sTime - equipmentTimeZoneInfo.BaseUtcOffset + localTimeZoneInfo.BaseUtcOffset;
                            // Device DST is judged on the raw GMT fields. When it applies, one
                            // extra hour is taken off the start below.
                            bool sStartDST = equipmentTimeZoneInfo.IsDaylightSavingTime(sTime);
                            bool cStartDST = localTimeZoneInfo.IsDaylightSavingTime(cStartTime);
                            TimeSpan sStartAdjustDST;
                            if (sStartDST)
                            {
                                sStartAdjustDST = new TimeSpan(1, 0, 0);
                            }
                            else
                            {
                                sStartAdjustDST = new TimeSpan(0, 0, 0);
                            }
                            AsDateTime wkEndTime = searchCondition.EndTime;
                            // The end time is handled exactly like the start, each end with its
                            // own DST checks.
                            DateTime eTime = new DateTime(wkEndTime.Gmt.Year, wkEndTime.Gmt.Month, wkEndTime.Gmt.Day, wkEndTime.Gmt.Hour, wkEndTime.Gmt.Minute, wkEndTime.Gmt.Second, wkEndTime.Gmt.Millisecond);
                            DateTime cEndTime = eTime - equipmentTimeZoneInfo.BaseUtcOffset + localTimeZoneInfo.BaseUtcOffset;
                            bool sEndDST = equipmentTimeZoneInfo.IsDaylightSavingTime(eTime);
                            bool cEndDST = localTimeZoneInfo.IsDaylightSavingTime(cEndTime);
                            TimeSpan sEndAdjustDST;
                            if (sEndDST)
                            {
                                sEndAdjustDST = new TimeSpan(1, 0, 0);
                            }
                            else
                            {
                                sEndAdjustDST = new TimeSpan(0, 0, 0);
                            }
                            // The value passed in is GMT minus the device base offset minus the
                            // DST hour. With GMT 12:00, the device at UTC+1 and its DST in effect,
                            // this is 10:00, tagged with the local offset and local DST flag.
                            AsDateTime unMatchStartTime = new AsDateTime(sTime - equipmentTimeZoneInfo.BaseUtcOffset - sStartAdjustDST, localBaseUtcOffset, cStartDST);
                            AsDateTime unMatchEndTime = new AsDateTime(eTime - equipmentTimeZoneInfo.BaseUtcOffset - sEndAdjustDST, localBaseUtcOffset, cEndDST);

                            //開始時刻 > 終了時刻の場合は、入れ替える
                            if (unMatchStartTime.Gmt.CompareTo(unMatchEndTime.Gmt) > 0)
                            {
                                // Start and end can take different DST hours, so their order can
                                // flip. At device UTC+1, a start of 12:00 outside DST becomes
                                // 11:00 and an end of 12:30 inside DST becomes 10:30, so the pair
                                // is stored swapped.
                                converted.StartTime = unMatchEndTime;
                                converted.EndTime = unMatchStartTime;
                            }
                            else
                            {
                                converted.StartTime = unMatchStartTime;
                                converted.EndTime = unMatchEndTime;
                            }
                        }
                        else
                        {
                            // Other devices convert the condition's local times with
                            // EquipmentManager.ToAsDateTime, with no DST arithmetic or swapping
                            // here.
                            converted.StartTime = EquipmentManager.ToAsDateTime(targetEquipment.EquipmentId, searchCondition.StartTime.LocalTime);
                            converted.EndTime = EquipmentManager.ToAsDateTime(targetEquipment.EquipmentId, searchCondition.EndTime.LocalTime);
                        }

                        // The component receives the converted copy, while this.searchCondition
                        // keeps the caller's times for the next device's conversion.
                        searchCom.Execute(targetEquipment, converted);
                    }
                    break;
                case SearchCondition.KindOfSearch.Vmd:
                    // VMD search is skipped for devices whose DispCatalogName1 is WV-ASR500. For
                    // those, nothing is registered, listed or executed here.
                    catalogName = EquipmentManager.Instance.GetInfo(targetEquipment.EquipmentId, "DispCatalogName1", null);
                    if (catalogName != "WV-ASR500")
                    {
                        if (null != vmdSearchCom)
                        {
                            // サーチ情報に、サーチ最大件数を格納する。
                            vmdSearchCom.MaxSearchNum = this.maxSearchNums[targetEquipment.EquipmentId];

                            // サーチコンポーネントを、監視リストと機器ID紐付きディクショナリに登録する。
                            this.vmdSearchComponentList.Add(vmdSearchCom);

                            // 各イベントハンドラを登録する。
                            vmdSearchCom.SearchProgress +=
                                new EventHandler<SearchProgressEventArgs>(searchCom_SearchProgress);
                            // The progress and completion handlers are shared with normal
                            // searches, and the completion handler tells the two kinds apart by
                            // the current search type.
                            vmdSearchCom.SearchComplete +=
                                new EventHandler<SearchCompleteEventArgs>(searchCom_SearchComplete);

                            // As in the normal branch, the device is listed as searching before
                            // Execute so the completion can find it.
                            this.searchingEquipmentList.Add(targetEquipment);
                            this.equipmentSearchStatusList[targetEquipment.EquipmentId] = SearchProcessStatus.ExecutingSearch;

                            // 指定されたサーチ情報に更に
                            // 変換された日付情報を追加する。
                            converted = new SearchCondition(this.searchCondition);
                            // VMD searches always use the ToAsDateTime conversion, never the
                            // ASR500 arithmetic above.
                            converted.StartTime = EquipmentManager.ToAsDateTime(targetEquipment.EquipmentId, searchCondition.StartTime.LocalTime);
                            converted.EndTime = EquipmentManager.ToAsDateTime(targetEquipment.EquipmentId, searchCondition.EndTime.LocalTime);
                            vmdSearchCom.Execute(targetEquipment, converted);
                        }
                    }
                    break;
                case SearchCondition.KindOfSearch.Unknown:
                    APLog.Print("TRACE", APLog.LogLevel.Debug,
                        "SearchManager.StartSearch() searchType");
                    break;
            }
        }

        /// <summary>
        /// 指定された機器IDに対して、登録されているタイムゾーン情報を返します
        /// </summary>
        /// <param name="equipmentID">指定機器ID</param>
        /// <returns>タイムゾーン情報</returns>
        private TimeZoneInfo getEquipmentTimeZoneInfo(int equipmentID)
        {
            // Falls back to the machine's local zone when the model lookup returns null or no
            // table entry has a RegistIdx equal to model.TimeZone.
            TimeZoneInfo result = TimeZoneInfo.Local;
            EquipmentModel model = getEquipmentModelInfo(equipmentID);
            if (model != null)
            {
                // A linear search by RegistIdx rather than by array position, where the first
                // matching entry wins.
                for (int i = 0; i < timeZoneInfos.Length; i++)
                {
                    if (timeZoneInfos[i].RegistIdx == model.TimeZone)
                    {
                        string timeID = timeZoneInfos[i].TimeZoneID;
                        // FindSystemTimeZoneById throws TimeZoneNotFoundException when the id is
                        // not present on the system, and nothing here or in StartSearch catches
                        // it.
                        result = TimeZoneInfo.FindSystemTimeZoneById(timeID);
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 指定された機器IDに対して、EquipmentModelの値を返します
        /// </summary>
        /// <param name="equipmentID">指定機器ID</param>
        /// <returns>機器情報</returns>
        private EquipmentModel getEquipmentModelInfo(int equipmentID)
        {
            Lorvolin.Bus.Asx.FW.Common.CommandInfo cInfo;
            // The command is queried with no parameter. Any failed step returns null: no
            // CommandInfo, a status other than Success, or a nonzero return from GetEquipmentInfo.
            PermissionController.Instance.QueryCommand(COMMAND_TYPE_EQUIPMENTINFO, null, out cInfo);
            if (cInfo != null)
            {
                if (cInfo.CommandStatus == CommandStatus.Success)
                {
                    Logic.AsDB.IEquipmentInfo comm = (Logic.AsDB.IEquipmentInfo)cInfo.Command;
                    EquipmentModel model;
                    if (comm.GetEquipmentInfo(equipmentID, out model) == 0)
                    {
                        return model;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// タイムゾーン情報の項目。
        /// </summary>
        public struct timeZoneInfoItem
        {
            /// <summary>
            /// An immutable row set only by the constructor, pairing a stored zone number with a
            /// system time zone id and a resource key.
            /// </summary>
            private int registIdx;
            private string timeZoneID;
            private string timeZoneNameResID;
            /// <summary>
            /// Arguments are positional, in this order: registration number, zone id, resource key.
            /// </summary>
            public timeZoneInfoItem(int value1, string value2, string value3)
            {
                registIdx = value1;
                timeZoneID = value2;
                timeZoneNameResID = value3;
            }

            public int RegistIdx
            {
                get
                {
                    return registIdx;
                }
            }

            public string TimeZoneID
            {
                get
                {
                    return timeZoneID;
                }
            }

            public string TimeZoneNameResID
            {
                get
                {
                    return timeZoneNameResID;
                }
            }
        }

        /// <summary>
        /// 登録番号とタイムゾーンIDの対応表。
        /// </summary>
        public timeZoneInfoItem[] timeZoneInfos =
            {
                new timeZoneInfoItem(0,"Dateline Standard Time",                "EQP_CTL_TZ_DATELINE"),
                new timeZoneInfoItem(1,"UTC-11",                                "EQP_CTL_TZ_UTC_11"),
                new timeZoneInfoItem(2,"Hawaiian Standard Time",                "EQP_CTL_TZ_HAWAIIAN"),
                new timeZoneInfoItem(3,"Alaskan Standard Time",                 "EQP_CTL_TZ_ALASKAN"),
                new timeZoneInfoItem(4,"Pacific Standard Time (Mexico)",        "EQP_CTL_TZ_PACIFIC_MEXICO"),
                new timeZoneInfoItem(5,"Pacific Standard Time",                 "EQP_CTL_TZ_PACIFIC"),
                new timeZoneInfoItem(6,"US Mountain Standard Time",             "EQP_CTL_TZ_US_MOUNTAIN"),
                new timeZoneInfoItem(7,"Mountain Standard Time (Mexico)",       "EQP_CTL_TZ_MOUNTAIN_MEXICO"),
                new timeZoneInfoItem(8,"Mountain Standard Time",                "EQP_CTL_TZ_MOUNTAIN"),
                new timeZoneInfoItem(9,"Central America Standard Time",         "EQP_CTL_TZ_CENTRAL_AMERICA"),
                new timeZoneInfoItem(10,"Central Standard Time",                "EQP_CTL_TZ_CENTRAL"),
                new timeZoneInfoItem(11,"Central Standard Time (Mexico)",       "EQP_CTL_TZ_CENTRAL_MEXICO"),
                new timeZoneInfoItem(12,"Canada Central Standard Time",         "EQP_CTL_TZ_CANADA_CENTRAL"),
                new timeZoneInfoItem(13,"SA Pacific Standard Time",             "EQP_CTL_TZ_SA_PACIFIC"),
                new timeZoneInfoItem(14,"Eastern Standard Time",                "EQP_CTL_TZ_EASTERN"),
                new timeZoneInfoItem(15,"US Eastern Standard Time",             "EQP_CTL_TZ_US_EASTERN"),
                new timeZoneInfoItem(16,"Venezuela Standard Time",              "EQP_CTL_TZ_VENEZUELA"),
                new timeZoneInfoItem(17,"Paraguay Standard Time",               "EQP_CTL_TZ_PARAGUAY"),
                new timeZoneInfoItem(18,"Atlantic Standard Time",               "EQP_CTL_TZ_ATLANTIC"),
                new timeZoneInfoItem(19,"Central Brazilian Standard Time",      "EQP_CTL_TZ_CENTRAL_BRAZILIAN"),
                new timeZoneInfoItem(20,"SA Western Standard Time",             "EQP_CTL_TZ_SA_WESTERN"),
                new timeZoneInfoItem(21,"Pacific SA Standard Time",             "EQP_CTL_TZ_PACIFIC_SA"),
                new timeZoneInfoItem(22,"Newfoundland Standard Time",           "EQP_CTL_TZ_NEWFOUNDLAND"),
                new timeZoneInfoItem(23,"E. South America Standard Time",       "EQP_CTL_TZ_E_SOUTH_AMERICA"),
                new timeZoneInfoItem(24,"Argentina Standard Time",              "EQP_CTL_TZ_ARGENTINA"),
                new timeZoneInfoItem(25,"SA Eastern Standard Time",             "EQP_CTL_TZ_SA_EASTERN"),
                new timeZoneInfoItem(26,"Greenland Standard Time",              "EQP_CTL_TZ_GREENLAND"),
                new timeZoneInfoItem(27,"Montevideo Standard Time",             "EQP_CTL_TZ_MONTEVIDEO"),
                new timeZoneInfoItem(28,"Bahia Standard Time",                  "EQP_CTL_TZ_BAHIA"),
                new timeZoneInfoItem(29,"UTC-02",                               "EQP_CTL_TZ_UTC_02"),
                new timeZoneInfoItem(30,"Mid-Atlantic Standard Time",           "EQP_CTL_TZ_MID_ATRANTIC"),
                new timeZoneInfoItem(31,"Azores Standard Time",                 "EQP_CTL_TZ_AZORES"),
                new timeZoneInfoItem(32,"Cape Verde Standard Time",             "EQP_CTL_TZ_CAPE_VERDE"),
                new timeZoneInfoItem(33,"Morocco Standard Time",                "EQP_CTL_TZ_MOROCCO"),
                new timeZoneInfoItem(34,"UTC",                                  "EQP_CTL_TZ_UTC"),
                new timeZoneInfoItem(35,"GMT Standard Time",                    "EQP_CTL_TZ_GMT"),
                new timeZoneInfoItem(36,"Greenwich Standard Time",              "EQP_CTL_TZ_GREENWICH"),
                new timeZoneInfoItem(37,"W. Europe Standard Time",              "EQP_CTL_TZ_W_EUROPE"),
                new timeZoneInfoItem(38,"Central Europe Standard Time",         "EQP_CTL_TZ_CENTRAL_EUROPE"),
                new timeZoneInfoItem(39,"Romance Standard Time",                "EQP_CTL_TZ_ROMANCE"),
                new timeZoneInfoItem(40,"Central European Standard Time",       "EQP_CTL_TZ_CENTRAL_EUROPEAN"),
                new timeZoneInfoItem(41,"W. Central Africa Standard Time",      "EQP_CTL_TZ_W_CENTRAL_AFRICA"),
                new timeZoneInfoItem(42,"Namibia Standard Time",                "EQP_CTL_TZ_NAMIBIA"),
                new timeZoneInfoItem(43,"Jordan Standard Time",                 "EQP_CTL_TZ_JORDAN"),
                new timeZoneInfoItem(44,"GTB Standard Time",                    "EQP_CTL_TZ_GTB"),
                new timeZoneInfoItem(45,"Middle East Standard Time",            "EQP_CTL_TZ_MIDDLE_EAST"),
                new timeZoneInfoItem(46,"Egypt Standard Time",                  "EQP_CTL_TZ_EGYPT"),
                new timeZoneInfoItem(47,"Syria Standard Time",                  "EQP_CTL_TZ_SYRIA"),
                new timeZoneInfoItem(48,"E. Europe Standard Time",              "EQP_CTL_TZ_E_EUROPE"),
                new timeZoneInfoItem(49,"South Africa Standard Time",           "EQP_CTL_TZ_SOUTH_AFRICA"),
                new timeZoneInfoItem(50,"FLE Standard Time",                    "EQP_CTL_TZ_FLE"),
                new timeZoneInfoItem(51,"Turkey Standard Time",                 "EQP_CTL_TZ_TURKEY"),
                new timeZoneInfoItem(52,"Israel Standard Time",                 "EQP_CTL_TZ_ISRAEL"),
                new timeZoneInfoItem(53,"Arabic Standard Time",                 "EQP_CTL_TZ_ARABIC"),
                new timeZoneInfoItem(54,"Kaliningrad Standard Time",            "EQP_CTL_TZ_KALININGRAD"),
                new timeZoneInfoItem(55,"Arab Standard Time",                   "EQP_CTL_TZ_ARAB"),
                new timeZoneInfoItem(56,"E. Africa Standard Time",              "EQP_CTL_TZ_E_AFRICA"),
                new timeZoneInfoItem(57,"Iran Standard Time",                   "EQP_CTL_TZ_IRAN"),
                new timeZoneInfoItem(58,"Arabian Standard Time",                "EQP_CTL_TZ_ARABIAN"),
                new timeZoneInfoItem(59,"Azerbaijan Standard Time",             "EQP_CTL_TZ_AZERBAIJAN"),
                new timeZoneInfoItem(60,"Russian Standard Time",                "EQP_CTL_TZ_RUSSIAN"),
                new timeZoneInfoItem(61,"Mauritius Standard Time",              "EQP_CTL_TZ_MAURITIUS"),
                new timeZoneInfoItem(62,"Georgian Standard Time",               "EQP_CTL_TZ_GEORGIAN"),
                new timeZoneInfoItem(63,"Caucasus Standard Time",               "EQP_CTL_TZ_CAUCASUS"),
                new timeZoneInfoItem(64,"Afghanistan Standard Time",            "EQP_CTL_TZ_AFGHANISTAN"),
                new timeZoneInfoItem(65,"Pakistan Standard Time",               "EQP_CTL_TZ_PAKISTAN"),
                new timeZoneInfoItem(66,"West Asia Standard Time",              "EQP_CTL_TZ_WEST_ASIA"),
                new timeZoneInfoItem(67,"India Standard Time",                  "EQP_CTL_TZ_INDIA"),
                new timeZoneInfoItem(68,"Sri Lanka Standard Time",              "EQP_CTL_TZ_SRILANKA"),
                new timeZoneInfoItem(69,"Nepal Standard Time",                  "EQP_CTL_TZ_NEPAL"),
                new timeZoneInfoItem(70,"Central Asia Standard Time",           "EQP_CTL_TZ_CENTRAL_ASIA"),
                new timeZoneInfoItem(71,"Bangladesh Standard Time",             "EQP_CTL_TZ_BANGLADESH"),
                new timeZoneInfoItem(72,"Ekaterinburg Standard Time",           "EQP_CTL_TZ_EKATERINBURG"),
                new timeZoneInfoItem(73,"Myanmar Standard Time",                "EQP_CTL_TZ_MYANMAR"),
                new timeZoneInfoItem(74,"SE Asia Standard Time",                "EQP_CTL_TZ_SE_ASIA"),
                new timeZoneInfoItem(75,"N. Central Asia Standard Time",       "EQP_CTL_TZ_N_CENTRAL_ASIA"),
                new timeZoneInfoItem(76,"China Standard Time",                  "EQP_CTL_TZ_CHINA"),
                new timeZoneInfoItem(77,"North Asia Standard Time",             "EQP_CTL_TZ_NORTH_ASIA"),
                new timeZoneInfoItem(78,"Singapore Standard Time",              "EQP_CTL_TZ_SINGAPORE"),
                new timeZoneInfoItem(79,"W. Australia Standard Time",           "EQP_CTL_TZ_W_AUSTRALIA"),
                new timeZoneInfoItem(80,"Taipei Standard Time",                 "EQP_CTL_TZ_TAIPEI"),
                new timeZoneInfoItem(81,"Ulaanbaatar Standard Time",            "EQP_CTL_TZ_ULAANBAATAR"),
                new timeZoneInfoItem(82,"North Asia East Standard Time",        "EQP_CTL_TZ_NORTH_ASIA_EAST"),
                new timeZoneInfoItem(83,"Tokyo Standard Time",                  "EQP_CTL_TZ_TOKYO"),
                new timeZoneInfoItem(84,"Korea Standard Time",                  "EQP_CTL_TZ_KOREA"),
                new timeZoneInfoItem(85,"Cen. Australia Standard Time",         "EQP_CTL_TZ_CEN_AUSTRALIA"),
                new timeZoneInfoItem(86,"AUS Central Standard Time",            "EQP_CTL_TZ_AUS_CENTRAL"),
                new timeZoneInfoItem(87,"E. Australia Standard Time",           "EQP_CTL_TZ_E_AUSTRALIA"),
                new timeZoneInfoItem(88,"AUS Eastern Standard Time",            "EQP_CTL_TZ_AUS_EASTERN"),
                new timeZoneInfoItem(89,"West Pacific Standard Time",           "EQP_CTL_TZ_WEST_PACIFIC"),
                new timeZoneInfoItem(90,"Tasmania Standard Time",               "EQP_CTL_TZ_TASMANIA"),
                new timeZoneInfoItem(91,"Yakutsk Standard Time",                "EQP_CTL_TZ_YAKUTSK"),
                new timeZoneInfoItem(92,"Central Pacific Standard Time",       "EQP_CTL_TZ_CENTRAL_PACIFIC"),
                new timeZoneInfoItem(93,"Vladivostok Standard Time",            "EQP_CTL_TZ_VLADIVOSTOK"),
                new timeZoneInfoItem(94,"New Zealand Standard Time",            "EQP_CTL_TZ_NEW_ZEALAND"),
                new timeZoneInfoItem(95,"UTC+12",                               "EQP_CTL_TZ_UTC_12"),
                new timeZoneInfoItem(96,"Fiji Standard Time",                   "EQP_CTL_TZ_FIJI"),
                new timeZoneInfoItem(97,"Magadan Standard Time",                "EQP_CTL_TZ_MAGADAN"),
                new timeZoneInfoItem(98,"Kamchatka Standard Time",              "EQP_CTL_TZ_KAMCHATKA"),
                new timeZoneInfoItem(99,"Tonga Standard Time",                  "EQP_CTL_TZ_TONGA"),
                new timeZoneInfoItem(100,"Samoa Standard Time",                 "EQP_CTL_TZ_SAMOA")
        };

        /// <summary>
        /// サーチ完了番号に設定された機器についてサーチを完了する。
        /// </summary>
        /// <param name="e">サーチ要求により ping 通知された機器情報を持った SearchCompleteEventArgsクラス。</param>
        public void SearchComplete(SearchCompleteEventArgs e)
        {
            // Does the same list and counter bookkeeping as the completion handler, for a
            // completion supplied by a caller rather than an event. It does not touch component
            // lists or subscriptions, and it needs a prior BeginSearch because the lock object is
            // null until then.
            lock (this.waitingEquipmentList)
            {
                SearchTargetEquipmentInfo targetInfo = e.TargetEquipment;
                this.searchingEquipmentList.Remove(targetInfo);
                this.completeEquipmentList.Add(targetInfo);
                this.equipmentSearchStatusList[targetInfo.EquipmentId] = e.SearchResultStatus;
                this.searchMatchCounts[targetInfo.EquipmentId] = e.SearchMatchCount;
                this.searchResultGetCounts[targetInfo.EquipmentId] = e.SearchResultGetCount;
                // Refills freed slots from the queue as the event handler does, and clears IsBusy
                // once nothing is running.
                while ((this.searchingEquipmentList.Count < MAX_SEARCH_THREAD) & (this.waitingEquipmentList.Count > 0))
                {
                    this.StartEquipmentSearch();
                }
                if (this.searchingEquipmentList.Count == 0)
                {
                    this._isBusy = false;
                }
            }
        }
        #endregion

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is true, the container made in InitializeComponent is released. When
            // it is false, only the base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion

    }
}
