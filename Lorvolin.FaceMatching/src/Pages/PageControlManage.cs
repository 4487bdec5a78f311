/*
 * Maps result chunks received from a face-matching server onto fixed-size display pages, and works
 * out the parameters of the next request. AddPageContItem records each chunk in ContList and has
 * AddDispPageItem slice it into DispPageList fragments. Those fragments first top up the last
 * unfinished display page and then fill new ones. MoveDispNext, MoveDispPrev, IsNeedNextReq and
 * IsNeedPrevReq move the cursor CurDispPageItemIdx over the fragments. Through MakeNextReq or
 * MakePrevReq they set ReqPageNumber, UseBeforeSearchInfoId and the Replace range for the next
 * request. NotifyToSendReq records the condition last sent, which decides reuse of the previous
 * search info ID, and BackToLastContSts rolls the cursor properties back one step.
 */
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// 顔照合結果画面のページ処理情報を管理します
    /// </summary>
    public class PageControlManage
    {
        /// <summary>
        /// 検索ステータス情報群。検索条件ごとに１つ
        /// </summary>
        public List<PageControlItem> ContList { get; set; }

        /// <summary>
        /// 表示ページ情報群
        /// </summary>
        public List<DispPageItem> DispPageList { get; set; }

        /// <summary>
        /// 現在の検索条件 ContList参照用
        /// </summary>
        private int _curContdx = 0;
        /// <summary>
        /// 現在の検索条件 ContList参照用
        /// </summary>
        public int CurIdx
        {
            get
            {
                return _curContdx;
            }
            internal set
            {
                // The outgoing value is saved before it is overwritten so that BackToLastContSts
                // can restore it; only one step of history is kept, so a second set loses the
                // first saved value.
                _lastContdx = _curContdx;
                _curContdx = value;
            }
        }

        /// <summary>
        /// 現在の検索条件の現在ページ参照用
        /// </summary>
        private int _curContPageNumber;

        /// <summary>
        /// 現在の検索条件の現在ページ参照用
        /// </summary>
        public int CurPageNumber
        {
            get
            {
                return _curContPageNumber;
            }
            internal set
            {
                // Same one-step history as CurIdx; restored by BackToLastContSts.
                _lastConPageNumber = _curContPageNumber;
                _curContPageNumber = value;
            }
        }

        /// <summary>
        /// １ページに表示する件数
        /// </summary>
        public int CountPerPage { get; internal set; }

        /// <summary>
        /// 取得件数合計
        /// </summary>
        public int TotalCount { get; internal set; }

        /// <summary>
        /// 顔照合サーバから最後までデータを取得したかを示します
        /// </summary>
        public bool fTotalCompleted { get; set; }

        /// <summary>
        /// 情報IDを前回値とするかを示します
        /// </summary>
        public bool UseBeforeSearchInfoId { get; internal set; }

        /// <summary>
        /// 現在の範囲開始
        /// </summary>
        public string ReplaceStartDttm { get; internal set; }

        /// <summary>
        /// 現在の範囲終了
        /// </summary>
        public string ReplaceEndDttm { get; internal set; }

        /// <summary>
        /// リクエスト中ページ
        /// </summary>
        public int ReqPageNumber { get; internal set; }

        /// <summary>
        /// 「次のページ」ボタン有効性
        /// </summary>
        public bool NextButtonEnable { get; internal set; }

        /// <summary>
        /// 「前のページ」ボタン有効性
        /// </summary>
        public bool PrevButtonEnable { get; internal set; }

        /// <summary>
        /// 追加データ有り
        /// </summary>
        public bool fNextAdded { get; internal set; }

        /// <summary>
        /// リクエスト開始範囲
        /// </summary>
        private string _reqStartDttm = string.Empty;
        /// <summary>
        /// リクエスト終了範囲
        /// </summary>
        private string _reqEndDttm = string.Empty;

        /// <summary>
        /// 現在の表示ページ
        /// </summary>
        private int _curDispPageNum = 1;
        /// <summary>
        /// 現在の表示ページ
        /// </summary>
        public int CurDispPageNum
        {
            get
            {
                return _curDispPageNum;
            }
            internal set
            {
                // Saved for BackToLastContSts, like the other cursor setters.
                _lastDispPageNum = _curDispPageNum;
                _curDispPageNum = value;
            }
        }

        /// <summary>
        /// 表示ページ情報内の現在ページ Listのindex
        /// </summary>
        private int _curDispPageItemIdx;
        /// <summary>
        /// 表示ページ情報内の現在ページ Listのindex
        /// </summary>
        public int CurDispPageItemIdx
        {
            get
            {
                return _curDispPageItemIdx;
            }
            internal set
            {
                // Saved for BackToLastContSts; the setter accepts DispPageList.Count (one past the
                // end), which marks a fragment that is requested but not yet received.
                _lastDispPageItemIdx = _curDispPageItemIdx;
                _curDispPageItemIdx = value;
            }
        }

        /// <summary>
        /// Set by MoveDispNext and MoveDispPrev; MoveDispPrev leaves it unchanged when it returns
        /// early because the current page is already 1.
        /// </summary>
        public E_DIRECTION LastDirection { get; internal set; }

        /// <summary>
        /// 顔照合、地図表示で逆のタイミングで速度調整が必要であるため反転対応
        /// </summary>
        public bool ReverseDirection { get; set; }


        /// <summary>
        /// データ0件指示時処理の為待たせない
        /// </summary>
        public bool fLastZeroRecv { get; set; }

        /// <summary>
        /// 前回の検索条件 ContList参照用
        /// </summary>
        private int _lastContdx = 0;

        /// <summary>
        /// 最後に送信した要求の条件Index ContList[LastSentContIndex] Replace{Start,End}Dttm参照用
        /// </summary>
        public int LastSentContIndex { get; internal set; }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="reqStartDttm">要求開始時刻</param>
        /// <param name="reqEndDttm">要求終了時刻</param>
        /// <param name="reverseDirection">顔照合、地図表示で逆のタイミングで速度調整が必要であるため反転対応</param>
        public PageControlManage(string reqStartDttm, string reqEndDttm, bool reverseDirection)
        {
            // The original start is kept because every request for a new, not yet received range
            // starts from it (see MakeNextReq and the zero-result path in AddPageContItem).
            _reqStartDttm = reqStartDttm;
            _reqEndDttm = reqEndDttm;
            ReverseDirection = reverseDirection;

            ContList = new List<PageControlItem>();
            DispPageList = new List<DispPageItem>();
            // -1 means no condition has been received yet; because the setter runs, the last saved
            // index becomes the field's initial 0.
            CurIdx = -1;
            CurPageNumber = 1;
            CurDispPageNum = 1;
            CurDispPageItemIdx = 0;

            TotalCount = 0;
            fTotalCompleted = false;

            UseBeforeSearchInfoId = false;
            ReplaceEndDttm = string.Empty;
            ReplaceStartDttm = string.Empty;
            ReqPageNumber = 1;

            NextButtonEnable = false;
            PrevButtonEnable = false;

            // Starts true so the first request is treated as one that adds new data.
            fNextAdded = true;

            LastDirection = E_DIRECTION.MOVE_NEXT;

            // Fixed page size: a chunk of 600 results becomes display pages of 256, 256 and 88.
            CountPerPage = 256;
            fLastZeroRecv = false;

            // -1 matches no ContList index, so UseBeforeSearchInfoId stays false until a request
            // has been sent or a chunk has produced display data.
            LastSentContIndex = -1;
        }

        /// <summary>
        /// ページ制御情報を追加する
        /// </summary>
        /// <param name="dataCount">取得した件数</param>
        /// <param name="countPerPage">１ページ内取得件数</param>
        /// <param name="extStartDttm">取得した要求日時範囲の開始</param>
        /// <param name="extEndDttm">取得した要求日時範囲の終了</param>
        /// <param name="fDataTop">要求した検索条件によって顔照合アプリが最下位まで到達していればtrue</param>
        public void AddPageContItem(int dataCount, int countPerPage, string extStartDttm, string extEndDttm, bool fDataTop)
        {
            // An empty chunk adds nothing to ContList or DispPageList; it only adjusts the next
            // request or marks the search finished.
            if (dataCount <= 0)
            {
                // データ0件
                if (!fDataTop)
                {
                    // すべて解析しきっていなかったので、次ページ要求を入れるだけ
                    // 追加入力した抽出条件を、今回は0件だったので次の要求にする
                    // しかし、そのままそのレスポンスで、再度抽出条件による情報IDの検索を行うと、0件を返す行為を繰り返すだけなので
                    // 検索情報ID使用も行わない

                    fLastZeroRecv = true;
                    // The range that came back empty is cut off: the next request covers from the
                    // original start up to the start of the empty range, from page 1, with a fresh
                    // search info ID so the server does not repeat the empty answer. IsNeedNextReq
                    // then returns true at once because of fLastZeroRecv.
                    ReqPageNumber = 1;
                    UseBeforeSearchInfoId = false;
                    ReplaceEndDttm = extStartDttm;
                    ReplaceStartDttm = _reqStartDttm;
                }
                else
                {
                    // すべて解析しきっていた。

                    fNextAdded = false;
                    // The server reported the bottom of the data, so no further request is needed
                    // and HasNextPage can return false once the last page is shown.
                    fLastZeroRecv = false;
                    fTotalCompleted = true;
                }
                // The buttons are recomputed on both paths because the state that HasNextPage
                // reads may have changed.
                NextButtonEnable = HasNextPage();
                PrevButtonEnable = HasPrevPage();
                return;
            }

            // 追加情報クリア
            fLastZeroRecv = false;

            // A real chunk clears both the pending-zero flag and the added-data flag.
            fNextAdded = false;
            PageControlItem item = new PageControlItem();

            int contIdx = ContList.Count;

            // Idx equals the position in ContList, which DispPageItem.PageContIdx refers back to.
            item.Idx = contIdx;
            // Uses the CountPerPage property, not the parameter: 600 items give ceil(600/256) = 3
            // pages and 256 items give 1.
            item.PageCount = (int)Math.Ceiling((double)dataCount / (double)CountPerPage);

            item.DataCount = dataCount;
            item.StartDttm = extStartDttm;
            item.EndDttm = extEndDttm;

            item.HasDataTop = fDataTop;

            ContList.Add(item);

            // TotalCount is the sum of all non-empty chunks received so far.
            TotalCount += dataCount;
            if (fDataTop)
            {
                fTotalCompleted = true;
            }

            // The new chunk becomes the current condition at its page 1; the setters also save the
            // old values for BackToLastContSts.
            CurIdx = ContList.Count - 1;        // index
            CurPageNumber = 1;               // ページ番号（１オリジン）

            // A true result means this chunk completed at least one fragment's needed count, so
            // its condition counts as the last one sent and its search info ID may be reused.
            if (AddDispPageItem(CurIdx, dataCount, CountPerPage))
            {
                LastSentContIndex = CurIdx;
                DBGWrite("Update LastSentContIndex=" + LastSentContIndex);

            }

            NextButtonEnable = HasNextPage();
            PrevButtonEnable = HasPrevPage();

            // Logs the whole ContList and DispPageList state after each non-empty chunk.
            Dump();

        }

        /// <summary>
        /// 表示側向けのページ情報を追加する
        /// </summary>
        /// <param name="pageContIdx">検索条件のインデックス</param>
        /// <param name="dataCount">取得した件数</param>
        /// <param name="countPerPage">１ページ内取得件数</param>
        /// <returns>表示ページ情報に追加していればtrueを返す</returns>
        private bool AddDispPageItem(int pageContIdx, int dataCount, int countPerPage)
        {
            // Each DispPageItem is one fragment: a run of items from one page of one condition
            // that lands on one display page, so a display page can span two conditions or two
            // condition pages.
            int dispPageNum = 1;
            int addedCount = 0;
            DispPageItem before = null;
            // リストに追加したら処理中の検索条件から表示ページで扱うべき情報を提供した
            bool fAdd = false;

            if (DispPageList.Count > 0)
            {
                // Only the last fragment matters, because new data always continues from where the
                // list ends.
                before = DispPageList[DispPageList.Count - 1];
            }
            
            if (before != null)
            {
                // 既存データがある
                addedCount = before.DispDataNeedCount; // 既存データから次ページに表示する場合の不足件数

                // DispDataNeedCount above zero means the last display page is still short of
                // CountPerPage items.
                if (addedCount > 0)
                {
                    // 表示項目数に足りなければそれを満たすだけの件数を加える
                    if (addedCount <= dataCount)
                    {
                        // The chunk covers the shortfall: e.g. the previous page holds 200 of 256,
                        // so the first 56 items of this chunk complete it under the same
                        // DispPageNum.
                        DispPageItem item = new DispPageItem();
                        item.Idx = DispPageList.Count; // 表示するリストの同期用
                        item.DispDataAddCount = addedCount; // 表示ページに追加する件数
                        item.DispDataSumCount = before.DispDataSumCount + addedCount; // 現在の表示ページ内の総表示件数
                        item.DispDataNeedCount = 0; // 次ページ表示に必要な件数

                        // The fragment continues the previous display page, so it keeps that
                        // page's number.
                        item.DispPageNum = before.DispPageNum;
                        item.PageContIdx = pageContIdx; // 抽出条件の頁番号
                        item.PageContPageNum = 1; // 抽出条件の中の現在のページ番号
                        DispPageList.Add(item);

                        fAdd = true;

                        // 抽出条件から取得した件数を減らす
                        dataCount -= addedCount;
                    }
                    else
                    {
                        // 表示するには少なかった
                        // 生データを全部追加した
                        // もうこれ以上することはない

                        DispPageItem item = new DispPageItem();
                        // The chunk is smaller than the shortfall: e.g. the page holds 200 and 30
                        // arrive, so this fragment adds 30, the sum becomes 230 and 26 are still
                        // needed.
                        item.Idx = DispPageList.Count; // 表示するリストの同期用
                        item.DispDataAddCount = dataCount; // 表示ページに追加する件数
                        item.DispDataSumCount = before.DispDataSumCount + dataCount; // 現在の表示ページ内の総表示件数
                        // Recomputed from the running sum rather than copied, so the next chunk
                        // sees the reduced shortfall.
                        item.DispDataNeedCount = countPerPage - (before.DispDataSumCount + dataCount); //  次ページ表示に必要な件数

                        item.DispPageNum = before.DispPageNum;
                        item.PageContIdx = pageContIdx; // 抽出条件の頁番号
                        item.PageContPageNum = 1; // 抽出条件の中の現在のページ番号
                        DispPageList.Add(item);

                        // Returns early because the whole chunk is used up; fAdd is false here.
                        return fAdd;
                    }
                }
                // Any data left over starts a new display page after the last one, whether or not
                // a shortfall was just filled.
                dispPageNum = before.DispPageNum + 1;
            }

            // Zero here means the chunk exactly filled the previous page's shortfall, so no new
            // page is started.
            if (dataCount > 0)
            {
                // addedCount > 0 で追加したので、まだあるなら
                // 新規表示ページとして追加

                // まだデータが残っている
                // 表示ページ内を満たすだけの件数が残っているかを判断しながら
                // 表示ページ内件数を満たす情報を追加していく

                int remainCount = dataCount;
                // Counts which server page of this condition the fragments come from, starting at
                // 1.
                int continuedPage = 1;

                // With a shortfall of 56 the condition's page boundaries sit 56 items off the
                // display pages. Its page 1 splits into 56 (previous display page) and 200 (the
                // next one), then 56 from its page 2 completes that display page. For 600 items:
                // previous +56, then page p+1 = 200+56, p+2 = 200+56, p+3 = 32. Without a
                // shortfall needCount is 256 and each display page is one fragment.
                int needCount = countPerPage - addedCount;  // 次ページ表示に必要な件数
                int outCount = 0;                           // 処理した件数

                // Each pass builds one display page: the tail of one condition page and, when
                // there is a shortfall, the head of the next.
                while (true)
                {
                    int addCount = 0;
                    // fAdd is set only when the full needed count is available, not for a short
                    // final piece.
                    if (needCount <= remainCount)
                    {
                        addCount = needCount;
                        outCount = addCount;
                        remainCount -= addCount;
                        fAdd = true;
                    }
                    else
                    {
                        // Fewer items remain than needed, so the rest become a partial last page.
                        addCount = remainCount;
                        outCount = remainCount;
                        remainCount = 0;
                    }

                    if (addCount > 0)
                    {
                        DispPageItem item = new DispPageItem();
                        item.Idx = DispPageList.Count; // 表示するリストの同期用
                        item.DispDataAddCount = addCount; // 表示ページに追加する件数
                        // After adding 200 of 256 this gives 56, the room left on this display
                        // page.
                        item.DispDataNeedCount = countPerPage - addCount; //  次ページ表示に必要な件数

                        // The first fragment of a new display page starts the page's running sum.
                        item.DispDataSumCount = outCount; // 現在の表示ページ内の総表示件数
                        item.DispPageNum = dispPageNum; // 表示ページの頁番号
                        item.PageContIdx = pageContIdx; // 抽出条件の頁番号
                        // Post-increment: this fragment uses the current condition page, and the
                        // counter moves on for the head fragment below.
                        item.PageContPageNum = continuedPage++; // 抽出条件の中の現在のページ番号
                        DispPageList.Add(item);
                    }
                    // Stops as soon as the chunk is used up, even in the middle of a display page.
                    if (remainCount <= 0)
                    {
                        break;
                    }

                    // まだ残りがあればまた回す
                    if (addedCount > 0)
                    {
                        // 不足件数を満たす件数を残っている生データから抜き出すことを繰り返す
                        if (addedCount <= remainCount)
                        {
                            // これより件数がありそうだね
                            addCount = addedCount;
                            // The head of the next condition page tops the display page up: 200 +
                            // 56 gives an outCount of 256.
                            outCount += addCount;
                            remainCount -= addCount;
                        }
                        else
                        {
                            // これより残件数が少ないので残りがあった分を全部足して終わる
                            addCount = remainCount;
                            // Too few items remain to complete the page, so they all go in and the
                            // page stays short.
                            outCount += remainCount;
                            remainCount = 0;
                        }

                        if (addCount > 0)
                        {

                            DispPageItem item = new DispPageItem();
                            item.Idx = DispPageList.Count; // 表示するリストの同期用
                            item.DispDataAddCount = addCount; // 表示ページに追加する件数
                            // Zero when the page was completed, otherwise the items the next chunk
                            // must supply.
                            item.DispDataNeedCount = countPerPage - outCount; //  次ページ表示に必要な件数

                            item.DispDataSumCount = outCount; // 現在の表示ページ内の総表示件数
                            item.DispPageNum = dispPageNum; // 表示ページの頁番号
                            item.PageContIdx = pageContIdx; // 抽出条件の頁番号
                            // Not incremented here: continuedPage already points at the next
                            // condition page, whose head this fragment is, and the next pass's
                            // tail fragment uses the same number.
                            item.PageContPageNum = continuedPage; // 抽出条件の中の現在のページ番号
                            DispPageList.Add(item);
                        }
                        if (remainCount <= 0)
                        {
                            break;
                        }
                    }
                    // The next pass starts a new display page.
                    dispPageNum++;
                }
            }

            return fAdd;
        }

        /// <summary>
        /// Writes both lists to the debug log, one line per item.
        /// </summary>
        private void Dump()
        {
            DBGWrite("---- ContList ----------");
            foreach (PageControlItem item in ContList)
            {
                string dumpConts = string.Empty;
                // The D3 and D5 formats only pad with leading zeros; larger values print in full.
                dumpConts += "idx=" + item.Idx.ToString("D3");
                dumpConts += " PageCount=" + item.PageCount.ToString("D3");

                dumpConts += " DataCount=" + item.DataCount.ToString("D5");
                dumpConts += " StartDttm=" + item.StartDttm;
                dumpConts += " EndDttm=" + item.EndDttm;
                dumpConts += " HasDataTop=" + item.HasDataTop.ToString();
                DBGWrite(dumpConts);
            }
            DBGWrite("---- DispPageList ----------");

            foreach (DispPageItem item in DispPageList)
            {
                string dumpDisps = string.Empty;
                dumpDisps += "DispPageNum=" + item.DispPageNum.ToString("D3");
                dumpDisps += " DispDataAddCount=" + item.DispDataAddCount.ToString("D3");
                dumpDisps += " DispDataSumCount=" + item.DispDataSumCount.ToString("D3");
                dumpDisps += " DispDataNeedCount=" + item.DispDataNeedCount.ToString("D3");
                dumpDisps += " PageContIdx=" + item.PageContIdx.ToString("D3");
                dumpDisps += " PageContPageNum=" + item.PageContPageNum.ToString("D3");
                DBGWrite(dumpDisps);
            }
        }

        /// <summary>
        /// Debug.WriteLine takes effect only in DEBUG builds, while CommonUtil.Log is called in
        /// every build under the category FaceSearchCont at Debug level.
        /// </summary>
        private void DBGWrite(string msg)
        {
            Debug.WriteLine(msg);
            CommonUtil.Log("FaceSearchCont", CommonUtil.Level.Debug, msg);
        }

        public bool MoveDispNext()
        {
            DBGWrite("================================================================");
            DBGWrite("| NEXT PAGE");
            DBGWrite("================================================================");
            // The target is one display page ahead; CurDispPageNum is only changed once a move is
            // possible.
            int nowDispPageNum = CurDispPageNum + 1;
            LastDirection = E_DIRECTION.MOVE_NEXT;
            bool fAdded = false;
            // Finds the first fragment of the next display page after the cursor; later fragments
            // of that page are reached through IsNeedNextReq.
            for (int x = CurDispPageItemIdx + 1; x < DispPageList.Count; x++)
            {
                if (DispPageList[x].DispPageNum == nowDispPageNum)
                {
                    fAdded = true;
                    CurDispPageItemIdx = x;
                    break;
                }
            }
            if (!fAdded)
            {
                // 最後まで取得してしまった場合
                if (fTotalCompleted)
                {
                    // At the end of all data nothing moves; only the buttons are refreshed and
                    // false is returned.
                    NextButtonEnable = HasNextPage();
                    PrevButtonEnable = HasPrevPage();
                    return false;
                }

                // No fragment exists for the next page yet, so an index past ContList makes
                // MakeNextReq build a request for a range not yet fetched.
                MakeNextReq(ContList.Count, 1);
                // The cursor points one past the end, where the next appended fragment will land,
                // so GetAddCount returns 0 until data arrives.
                CurDispPageItemIdx = DispPageList.Count;
            }
            else
            {
                // The fragment tells which condition and which of its server pages must be
                // requested to show this display page.
                int reqidx = DispPageList[CurDispPageItemIdx].PageContIdx;
                int reqpage = DispPageList[CurDispPageItemIdx].PageContPageNum;
                MakeNextReq(reqidx, reqpage);
            }
            // Also saves the previous page number for BackToLastContSts.
            CurDispPageNum = nowDispPageNum;
            NextButtonEnable = HasNextPage();
            PrevButtonEnable = HasPrevPage();
            return true;
        }

        /// <summary>
        /// Logs the display cursor, the condition cursor and the request parameters on three lines.
        /// </summary>
        public void DumpReq()
        {
            DBGWrite("----- DUMP CONTROL DATA -----");
            string msg = string.Empty;
            msg += " DISPLAY:";
            msg += " Idx=" + CurDispPageItemIdx;
            msg += " Page=" + CurDispPageNum;
            msg += Environment.NewLine;
            msg += " CONTROL:";
            msg += " Idx=" + CurIdx;
            msg += " Page=" + CurPageNumber;
            msg += Environment.NewLine;
            msg += " REQ:" + "UseBeforeSearchInfoId=" + UseBeforeSearchInfoId.ToString();
            msg += " ReplaceEndDttm=" + ReplaceEndDttm;
            msg += " ReplaceStartDttm=" + ReplaceStartDttm;
            msg += " ReqPageNumber=" + ReqPageNumber;
            DBGWrite(msg);
        }

        /// <summary>
        /// 次のページを取得する要求を行うように制御を設定する
        /// </summary>
        /// <param name="reqidx">要求する検索条件のインデックス</param>
        /// <param name="reqpage">要求する検索条件内のページ番号</param>
        private void MakeNextReq(int reqidx, int reqpage)
        {
            // An index past the last ContList entry means a new range; CurIdx and CurPageNumber
            // are left as they are.
            if (reqidx > ContList.Count - 1)
            {
                // 最後の検索条件情報のときだけ種別をcreate
                // その他のページでは、update

                UseBeforeSearchInfoId = false;

                // The request runs from the original start up to the start of the newest
                // condition's range, the part not yet covered.
                ReplaceEndDttm = ContList[ContList.Count - 1].StartDttm;
                ReplaceStartDttm = _reqStartDttm;


                // fNextAdded marks that the coming response is expected to add data rather than
                // revisit a known page.
                ReqPageNumber = reqpage;
                fNextAdded = true;
            }
            else
            {
                // 次の検索条件情報を送る
                // 現在の条件の次のページを送る
                // 検索情報IDを利用するかはケースによる

                if (CurIdx != reqidx)
                {
                    // Moving to another condition means its range is sent again, and the old
                    // search info ID cannot be used.
                    CurIdx = reqidx;
                    CurPageNumber = reqpage;

                    ReqPageNumber = reqpage;
                    UseBeforeSearchInfoId = false;
                    ReplaceEndDttm = ContList[CurIdx].EndDttm;
                    ReplaceStartDttm = ContList[CurIdx].StartDttm;
                }
                else
                {
                    // 現状の抽出条件単位で連続して要求しているなら一つ次のページを要求する
                    CurPageNumber = reqpage;
                    ReqPageNumber = reqpage;

                    // 画面に表示する前にすでに同じ検索条件１（idxのを送った結果を開放中の場合（一行先読み、1件を除く）につづけようとすると
                    // もう閉じきったセッションを参照しようとするのはまずい

                    if (LastSentContIndex != reqidx)
                    {
                        // The previous search info ID is reused only when the last request sent
                        // used this same condition.
                        UseBeforeSearchInfoId = false;
                    }
                    else
                    {
                        // 現在の検索履歴で要求できるのでは=検索終了まで到達しておらず送信中
                        UseBeforeSearchInfoId = true;
                    }

                    ReplaceEndDttm = ContList[CurIdx].EndDttm;   // 終了範囲の終端はControlから取るのではなくUser操作で変えられるので
                    ReplaceStartDttm = ContList[CurIdx].StartDttm;
                }
            }
        }

        /// <summary>
        /// 足りなくなる前に次に必要と思われる情報を取得する要求を行う
        /// （次の要求を行うならtrue）
        /// </summary>
        /// <returns></returns>
        public bool IsNeedNextReq()
        {
            // After an empty, unfinished response, a follow-up request is always wanted;
            // MakeNextReq is not called because AddPageContItem already set the narrowed range.
            if (fLastZeroRecv) return true;

            if (CountPerPage <= 0) return false;

            // The cursor is past the end while a new range is awaited, so nothing more is
            // requested.
            if (CurDispPageItemIdx > DispPageList.Count - 1)
            {
                return false;
            }

            // A running sum below CountPerPage means the display page is not yet full and needs
            // the next fragment. E.g. the 200-item tail fragment leads on to the 56-item head
            // fragment.
            if (DispPageList[CurDispPageItemIdx].DispDataSumCount < CountPerPage)
            {
                int newIdx = CurDispPageItemIdx + 1;

                if (DispPageList.Count - 1 < newIdx)
                {
                    if (fTotalCompleted)
                    {
                        return false;
                    }
                    // Nothing further is known locally, so a new range is requested unless the
                    // server already reported the end.
                    MakeNextReq(ContList.Count, 1);
                    CurDispPageItemIdx = DispPageList.Count;
                }
                else
                {
                    // The cursor advances to the following fragment, which is the one the request
                    // now fetches.
                    CurDispPageItemIdx++;
                    int reqidx = DispPageList[CurDispPageItemIdx].PageContIdx;
                    int reqpage = DispPageList[CurDispPageItemIdx].PageContPageNum;
                    MakeNextReq(reqidx, reqpage);
                }
                return true;
            }
            return false;
        }

        public int GetAddCount()
        {
            // Returns 0 while the cursor is negative or past the end, for example while a new
            // range is pending.
            if (CurDispPageItemIdx < 0 || CurDispPageItemIdx > DispPageList.Count - 1)
            {
                return 0;
            }
            DBGWrite("GetAddCount():" + DispPageList[CurDispPageItemIdx].DispDataAddCount);
            return DispPageList[CurDispPageItemIdx].DispDataAddCount;
        }

        public E_AddType GetAddType()
        {
            // ADDALL is also the answer when the cursor is out of range or the fragment has no
            // neighbour from the same condition page.
            E_AddType ret = E_AddType.ADDALL;

            if (CurDispPageItemIdx < 0 || CurDispPageItemIdx > DispPageList.Count - 1)
            {
                return ret;
            }

            bool HasPrev = true;
            bool HasNext = true;

            // With a single fragment only the next-neighbour check runs, and it fails its bounds
            // test.
            if (CurDispPageItemIdx == 0)
            {
                HasPrev = false;
            }
            else if (CurDispPageItemIdx == DispPageList.Count - 1)
            {
                HasNext = false;
            }

            if (HasPrev)
            {
                int beforeIdx = CurDispPageItemIdx - 1;
                if (beforeIdx >= 0)
                {
                    // The previous fragment came from the same condition page, so this fragment is
                    // the latter part of that page: FROM_END.
                    if ((DispPageList[CurDispPageItemIdx].PageContIdx == DispPageList[beforeIdx].PageContIdx) &&
                         (DispPageList[CurDispPageItemIdx].PageContPageNum == DispPageList[beforeIdx].PageContPageNum))
                    {
                        ret = E_AddType.FROM_END;
                    }
                }

            }

            if (HasNext)
            {
                int nextIdx = CurDispPageItemIdx + 1;
                if (nextIdx <= DispPageList.Count - 1)
                {
                    if ((DispPageList[CurDispPageItemIdx].PageContIdx == DispPageList[nextIdx].PageContIdx) &&
                         (DispPageList[CurDispPageItemIdx].PageContPageNum == DispPageList[nextIdx].PageContPageNum))
                    {
                        // The next fragment comes from the same condition page, so this fragment
                        // is the first part of that page: FROM_TOP. It is checked last, so it wins
                        // if both match.
                        ret = E_AddType.FROM_TOP;
                    }
                }

            }
            DBGWrite("GetAddType():" + ret);

            return ret;
        }

        public bool MoveDispPrev()
        {
            DBGWrite("================================================================");
            DBGWrite("| PREV PAGE");
            DBGWrite("================================================================");
            // Both buttons are cleared first; if no fragment of the previous page is found they
            // are left false.
            NextButtonEnable = false;
            PrevButtonEnable = false;

            int nextNum = CurDispPageNum - 1;

            // Page 1 has no predecessor; the state is unchanged apart from the refreshed buttons.
            if (nextNum <= 0)
            {
                NextButtonEnable = HasNextPage();
                PrevButtonEnable = HasPrevPage();
                // マイナスには対応していない
                return false;
            }
            LastDirection = E_DIRECTION.MOVE_PREV;

            bool fFound = false;
            // Scanning backwards, the first match is the last fragment of the previous page, since
            // earlier fragments of the current page carry the current number and are skipped.
            for (int x = CurDispPageItemIdx - 1; x >= 0; x--)
            {
                if (DispPageList[x].DispPageNum == nextNum)
                {
                    fFound = true;
                    CurDispPageItemIdx = x;
                    break;
                }
            }
            if (fFound)
            {
                int reqidx = DispPageList[CurDispPageItemIdx].PageContIdx;
                int reqpage = DispPageList[CurDispPageItemIdx].PageContPageNum;
                // Only the last fragment of the previous page is requested here; IsNeedPrevReq
                // walks back to the page's earlier fragments.
                MakePrevReq(reqidx, reqpage);
                CurDispPageNum = nextNum;

                NextButtonEnable = HasNextPage();
                PrevButtonEnable = HasPrevPage();
                return true;
            }
            return false;
        }

        public bool IsNeedPrevReq()
        {
            // CountPerPage must be positive, and the cursor must not be on the first fragment, for
            // a step back to be possible.
            if (CountPerPage <= 0) return false;
            if (CurDispPageItemIdx <= 0)
            {
                return false;
            }

            // ページを戻る操作で前ページで表示していたなら、再要求はしないと思ったのだが、キャンセルされたリストをとっていると思われるようなんで追って要求しよう
            int wk = CurDispPageItemIdx - 1;
            // The step back only stays within the current display page: e.g. from the 56-item head
            // fragment back to the 200-item tail fragment of the same page.
            if (DispPageList[wk].DispPageNum == CurDispPageNum)
            {
                CurDispPageItemIdx = wk;
            }
            else
            {
                return false;
            }

            // The cursor has moved to the earlier fragment, whose condition page is requested
            // next.
            int reqidx = DispPageList[CurDispPageItemIdx].PageContIdx;
            int reqpage = DispPageList[CurDispPageItemIdx].PageContPageNum;
            MakePrevReq(reqidx, reqpage);

            return true;
        }

        /// <summary>
        /// 前のページを取得する要求を行うように制御を設定する
        /// </summary>
        /// <param name="reqidx">要求する検索条件のインデックス</param>
        /// <param name="reqpage">要求する検索条件内のページ番号</param>
        private void MakePrevReq(int reqidx, int reqpage)
        {
            // 次の検索条件情報を送る
            // PrevボタンはControl側を追って使ってリクエスト（検索情報IDを利用するかはケースによる）


            if (CurIdx != reqidx)
            {
                // Switching to another condition resends its stored range without the previous
                // search info ID, as in MakeNextReq.
                CurIdx = reqidx;
                CurPageNumber = reqpage;

                ReqPageNumber = reqpage;
                UseBeforeSearchInfoId = false;
                ReplaceEndDttm = ContList[CurIdx].EndDttm;
                ReplaceStartDttm = ContList[CurIdx].StartDttm;
            }
            else
            {
                // 現状の抽出条件単位で連続して要求しているなら一つ次のページを要求する

                CurPageNumber = reqpage;
                ReqPageNumber = reqpage;

                // Reuse is allowed only when the last request sent used this same condition.
                if (LastSentContIndex != reqidx)
                {
                    UseBeforeSearchInfoId = false;
                }
                else
                {
                    UseBeforeSearchInfoId = true;
                }

                ReplaceEndDttm = ContList[CurIdx].EndDttm;   // 終了範囲の終端はControlから取るのではなくUser操作で変えられるので
                ReplaceStartDttm = ContList[CurIdx].StartDttm;
            }
        }

        /// <summary>
        /// Returned by GetAddType to say which part of a response page fills the current fragment.
        /// </summary>
        public enum E_AddType
        {
            /// <summary>
            /// The whole response page belongs to the current fragment.
            /// </summary>
            ADDALL,
            /// <summary>
            /// 表示済データから追加。古い履歴側から必要な分を取ってくる。
            /// </summary>
            FROM_TOP,

            /// <summary>
            /// 表示済データから追加。新しい履歴側から必要な分を取ってくる。
            /// </summary>
            FROM_END
        }

        /// <summary>
        /// Values are +1 and -1 for the two move directions.
        /// </summary>
        public enum E_DIRECTION
        {
            MOVE_NEXT = 1,
            MOVE_PREV = -1,
        }

        /// <summary>
        /// Returns the EndDttm of the most recently added condition, or an empty string when
        /// nothing has been received.
        /// </summary>
        public string GetMaxEnddate()
        {
            string ret = string.Empty;
            if (ContList.Count <= 0)
            {
                return ret;
            }

            return ContList[ContList.Count - 1].EndDttm;
        }

        /// <summary>
        /// Saved display page number that BackToLastContSts restores.
        /// </summary>
        private int _lastDispPageNum;

        private int _lastConPageNumber;
        private int _lastDispPageItemIdx;

        /// <summary>
        /// Restores the four cursor values saved by their setters, such as after a request is
        /// abandoned; the Replace range, ReqPageNumber and LastSentContIndex are not restored.
        /// </summary>
        public void BackToLastContSts()
        {
            // The fields are written directly so the setters do not overwrite the saved values.
            _curContdx = _lastContdx;
            _curContPageNumber = _lastConPageNumber;
            _curDispPageNum = _lastDispPageNum;
            _curDispPageItemIdx = _lastDispPageItemIdx;

            NextButtonEnable = HasNextPage();
            PrevButtonEnable = HasPrevPage();
        }

        public void NotifyToSendReq()
        {
            // MakeNextReq and MakePrevReq read this to decide whether the previous search info ID
            // may be reused for the same condition.
            LastSentContIndex = CurIdx;
            DBGWrite("LastSentContIndex = " + LastSentContIndex);
        }

        /// <summary>
        /// More pages exist unless the current page is the last known one and the server reported
        /// the end; it returns true while further data could still be fetched.
        /// </summary>
        private bool HasNextPage()
        {
            try
            {
                if (DispPageList.Count <= 0)
                {
                    return false;
                }

                // E.g. the last fragment is on page 3, the current page is 3 and fTotalCompleted
                // is set, so the result is false.
                if (DispPageList[DispPageList.Count - 1].DispPageNum <= CurDispPageNum)
                {
                    if (fTotalCompleted)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                // Any exception while reading the list is reported as no next page.
                return false;
            }

        }
        /// <summary>
        /// A previous page exists whenever some data is held and the current display page is above
        /// 1.
        /// </summary>
        private bool HasPrevPage()
        {
            try
            {
                if (DispPageList.Count <= 0)
                {
                    return false;
                }
                if (CurDispPageNum > 1)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
