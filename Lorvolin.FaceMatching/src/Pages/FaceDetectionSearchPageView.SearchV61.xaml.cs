/*
 * Runs a face search against a face-matching unit on a worker thread and shows the results in
 * either the timeline panel or the similarity list panel. All reads of the page's controls go
 * through the page's Dispatcher. On a fresh search the conditions are collected into
 * searchCondition, the session and search-info ids are cleared, and a new PageControlManage is
 * created for the current mode. On a paging request the stored conditions are reused. A loop then
 * posts one JSON page request per pass until the page manager reports that no further request is
 * needed, gathering thumbnails in display order.
 */
using Genetec.Sdk.Entities;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.Pages
{
    public partial class FaceDetectionSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        /// <summary>
        /// Returns the parsed response of the last page request. It returns an ErrResult as soon as
        /// any request answers busy or NG, and null if no page manager exists. IFVersion selects
        /// the interface URL and decides whether the mask-face condition is read.
        /// </summary>
        public object ExecProcessV61(int IFVersion)
        {
            // Stays null when curPageContMgr is null, because the request loop is then skipped and
            // the panels receive a null thumObj.
            dynamic result = null;

            Dispatcher dispatcher = this.Dispatcher;

            PageControlManage curPageContMgr = null;
            sdm.DispProgressBar(true);
            BetweenThreadVariable.CheckException();
            // The entries are enumerated as TreeInfo below, so this list must hold only TreeInfo
            // items or the foreach cast throws.
            ArrayList ary = dispatcher.Invoke(new ArrayListDelegate(uCCameraTreeView1.GetSelectedCameraData)) as ArrayList;
            BetweenThreadVariable.CheckException();
            FMUnit fmu = dispatcher.Invoke(new ObjectDelegate(uCCameraTreeView1.GetSelectedFMUnit)) as FMUnit;
            BetweenThreadVariable.CheckException();
            // Camera guids sent in every request body, rebuilt on each call from either the
            // selected cameras or the stored condition.
            ArrayList g = new ArrayList();
            string startDate, endDate, gender, ageMin, ageMax;
            BitmapImage image1, image2;
            string image1Uri, image2Uri, sim;
            string face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h;
            string maskface = null;
            // Picks the manager kept for the current mode. A fresh search replaces it further
            // down, so only a paging call really uses the stored one here.
            if (!IsTimelineSelected)
            {
                curPageContMgr = _pageContMgrList;
            }
            else
            {
                curPageContMgr = _pageContMgrTL;
            }
            string pageNo = "1";
            SimilarityCameraListObj[] simCamDataByPage;
            ThumbnailObjectClass[] thumObj = null;

            // Thumbnails for backward paging are pushed in reverse index order. Stack.ToArray
            // returns the last pushed item first, so each response keeps its own order. A page
            // fetched later, being earlier in time, ends up in front of those fetched before it.
            Stack<ThumbnailObjectClass> stackThumObj = new Stack<ThumbnailObjectClass>();
            // Thumbnails for forward paging are appended in response order.
            List<ThumbnailObjectClass> listThumObj = new List<ThumbnailObjectClass>();

            // On a fresh search every condition is read from the controls and saved. On a paging
            // request the stored searchCondition is reused, its cameras included.
            if (!searchOfSaveCond)
            {
                // Only the guid of each selected camera goes into the request. The full TreeInfo
                // list is kept in searchCondition for later paging calls.
                foreach (TreeInfo info in ary)
                {
                    g.Add(info.guid);
                }

                //対象期間
                startDate = dispatcher.Invoke(new StringDelegate(uCEventTimeStamp1.GetStartDate)) as string;
                BetweenThreadVariable.CheckException();
                endDate = dispatcher.Invoke(new StringDelegate(uCEventTimeStamp1.GetEndDate)) as string;
                BetweenThreadVariable.CheckException();

                //性別
                gender = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetGender)) as string;
                BetweenThreadVariable.CheckException();

                //年齢
                ageMin = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetAgeMin)) as string;
                BetweenThreadVariable.CheckException();
                ageMax = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetAgeMax)) as string;
                BetweenThreadVariable.CheckException();

                //画像
                image1 = dispatcher.Invoke(new BitmapImageDelegate(uCPersonSearchView1.GetImage1)) as BitmapImage;
                BetweenThreadVariable.CheckException();
                image2 = dispatcher.Invoke(new BitmapImageDelegate(uCPersonSearchView1.GetImage2)) as BitmapImage;
                BetweenThreadVariable.CheckException();

                image1Uri = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetImage1Uri)) as string;
                BetweenThreadVariable.CheckException();
                image2Uri = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetImage2Uri)) as string;
                BetweenThreadVariable.CheckException();
                sim = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetSim)) as string;
                BetweenThreadVariable.CheckException();

                face1_x = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetFace1_X)) as string;
                BetweenThreadVariable.CheckException();
                face1_y = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetFace1_Y)) as string;
                BetweenThreadVariable.CheckException();
                face1_w = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetFace1_W)) as string;
                BetweenThreadVariable.CheckException();
                face1_h = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetFace1_H)) as string;
                BetweenThreadVariable.CheckException();

                face2_x = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetFace2_X)) as string;
                BetweenThreadVariable.CheckException();
                face2_y = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetFace2_Y)) as string;
                BetweenThreadVariable.CheckException();
                face2_w = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetFace2_W)) as string;
                BetweenThreadVariable.CheckException();
                face2_h = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetFace2_H)) as string;
                BetweenThreadVariable.CheckException();

                // The mask-face condition is read only for interface version 500 and above. Below
                // that, maskface stays null in both the saved condition and the request.
                if (IFVersion >= 500)
                {
                    maskface = dispatcher.Invoke(new StringDelegate(uCPersonSearchView1.GetMaskFace)) as string;
                }

                string areaName = "";
                // The area name is read only when areas are enabled, otherwise the empty string is
                // stored.
                if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
                {
                    areaName = dispatcher.Invoke(new ObjectDelegate(uCCameraTreeView1.GetAreaTreeName)) as string;
                }
                // Every value read above is frozen into searchCondition, which later paging calls
                // read instead of the controls. Sim is set separately because the constructor does
                // not take it.
                searchCondition = new SearchCondition(fmu, ary, g, startDate, endDate, gender, ageMin, ageMax, image1, image2, image1Uri, image2Uri,
                    face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h, maskface, areaName);
                // Clearing both ids keeps a new search from sending the previous search's session
                // or search-info id with its first request.
                x_Mddb_Session_id = null;
                search_info_id = null;
                searchCondition.Sim = sim;
                // The condition is also saved into the slot for the current mode, so list and
                // timeline searches keep separate conditions.
                if (IsTimelineSelected)
                {
                    SaveSearchCond(ref searchConditionTL);
                }
                else
                {
                    SaveSearchCond(ref searchConditionList);
                }

                // The timeline manager is built to reuse the first obtained search-info id across
                // pages, while the list manager is not. This flag decides how ids are handled in
                // the loop below.
                if (IsTimelineSelected)
                {
                    bool useBeforeSearchInfoId = true;
                    _pageContMgrTL = new PageControlManage(startDate, endDate, useBeforeSearchInfoId);
                    curPageContMgr = _pageContMgrTL;
                }
                else
                {
                    bool useBeforeSearchInfoId = false;
                    _pageContMgrList = new PageControlManage(startDate, endDate, useBeforeSearchInfoId);
                    curPageContMgr = _pageContMgrList;

                    // A second copy of the condition, built with the local-time start and end
                    // dates, feeds the HTML output of the list view. Only list mode builds it.
                    _htmlsearchCondition = new SearchCondition(fmu, ary, g,
                                            dispatcher.Invoke(new StringDelegate(uCEventTimeStamp1.GetLocalStartDate)) as string,
                                            dispatcher.Invoke(new StringDelegate(uCEventTimeStamp1.GetLocalEndDate)) as string,
                                            gender, ageMin, ageMax, image1, image2, image1Uri, image2Uri,
                                            face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h, maskface, areaName);
                    _htmlsearchCondition.Sim = sim;
                }
            }
            else
            {
                // Paging branch: the camera guids, dates, filters, images and even the
                // face-matching unit come from the stored condition. This keeps every page
                // consistent with the search that created it.
                foreach (TreeInfo info in searchCondition.cameraList)
                {
                    g.Add(info.guid);
                }
                startDate = searchCondition.startDate;
                endDate = searchCondition.endDate;
                gender = searchCondition.gender;
                ageMin = searchCondition.ageMin;
                ageMax = searchCondition.ageMax;
                image1 = searchCondition.image1;
                image2 = searchCondition.image2;
                image1Uri = searchCondition.image1Uri;
                image2Uri = searchCondition.image2Uri;
                fmu = searchCondition.FMUnit;
                sim = searchCondition.Sim;
                face1_x = searchCondition.face1_x;
                face1_y = searchCondition.face1_y;
                face1_w = searchCondition.face1_w;
                face1_h = searchCondition.face1_h;
                face2_x = searchCondition.face2_x;
                face2_y = searchCondition.face2_y;
                face2_w = searchCondition.face2_w;
                face2_h = searchCondition.face2_h;
                maskface = searchCondition.maskface;
            }
            // In list mode the HTML builder receives the condition copy before the requests start.
            // On a paging call this is the copy left by the last fresh list search.
            if (!IsTimelineSelected)
            {
                uCSimilarityPanel1.uCFaceHTMLCreate1.SetSearch(_htmlsearchCondition, Sdk);
            }
            // Refreshes the next and previous controls before any request is sent.
            DisplayV61NextPrev();


            BetweenThreadVariable.CheckException();
            pageNo = "1";    // 先頭ページ(初期)
            // A pending page number from a similarity or timeline request is consumed and cleared,
            // so a later call does not see it again.
            if (searchSimilarity || searchTimeline)
            {
                pageNo = searchPage;
                searchPage = null;
            }
            // Per-camera data is built from the stored camera list and passed unchanged to
            // whichever panel displays the results.
            simCamDataByPage = EditCameraData(searchCondition.cameraList);
            thumObj = null;
            // Becomes true only when a face image is part of the condition. It enables the slider
            // and is passed to the list panel.
            bool isNeedPageNumInfo = false;
            if (curPageContMgr != null)
            {
                int total = 0;
                // Each pass sends one page request. The loop ends only through the break when the
                // page manager needs no more requests in the current direction, or through a
                // return on a busy or NG answer.
                while (true)
                {
                    int rcvDataCount = 0;
                    bool interruptedInAllPage = false;
                    curPageContMgr.DumpReq();
                    // startDate is reset from the stored condition on every pass before any
                    // replacement date from the page manager is applied.
                    startDate = searchCondition.startDate;
                    // This branch runs for a paging call, or after a pass that received zero
                    // records. It may need a priming request for page 1 before the real page.
                    if (searchOfSaveCond || curPageContMgr.fLastZeroRecv)
                    {
                        pageNo = curPageContMgr.ReqPageNumber.ToString();
                        if (!string.IsNullOrEmpty(curPageContMgr.ReplaceStartDttm))
                        {
                            startDate = curPageContMgr.ReplaceStartDttm;
                        }
                        if (!string.IsNullOrEmpty(curPageContMgr.ReplaceEndDttm))
                        {
                            endDate = curPageContMgr.ReplaceEndDttm;
                        }
                        bool fFirstGet = false;
                        // When ids are not reused, both ids are cleared. A request for any page
                        // other than 1 then first fetches page 1 to obtain fresh ids. For example,
                        // pageNo "3" sets fFirstGet, while "1" does not. When ids are reused,
                        // priming happens only while no search-info id is known yet.
                        if (!curPageContMgr.UseBeforeSearchInfoId)
                        {
                            x_Mddb_Session_id = null;
                            search_info_id = null;
                            if (CommonUtil.GetInt(pageNo, 0) != 1)
                            {
                                fFirstGet = true;
                            }
                        }
                        else
                        {
                            // TLの1ページ目以外は最初に直接もとめた検索情報の検索基準ID/セッションIDを使用する。
                            if (string.IsNullOrEmpty(search_info_id))
                            {
                                fFirstGet = true;
                            }
                        }
                        // The start is always truncated. The end is truncated only when the
                        // upper-limit flag is "0", meaning list mode with at least one face image.
                        // Otherwise it is rounded up.
                        startDate = TruncateDateTime(startDate);

                        string searchInfoUpperLimitFlag = (IsTimelineSelected || ((image1 == null) && (image2 == null))) ? "1" : "0";
                        if (searchInfoUpperLimitFlag == "0")
                        {
                            endDate = TruncateDateTime(endDate);
                        }
                        else
                        {
                            endDate = RoundUpDateTime(endDate);
                        }
                        // The page-1 priming response is thrown away apart from the search-info id
                        // and session id it yields, which the real request below then sends.
                        if (fFirstGet)
                        {
                            string pageNo1st = "1";
                            DBGWrite("-------- REQUEST 1st Page and Discard response  --------");
                            DBGWrite("# pageNo1st=" + pageNo1st + " startDate=" + startDate + " endDate=" + endDate + " search_info_id=" + search_info_id);
                            JsonUtil js1st = new JsonUtil();
                            string jsonstring1st = "";
                            jsonstring1st = js1st.CreateJsonForFaceSearch(pageNo1st, startDate, endDate, gender, ageMin, ageMax, image1, image2, image1Uri, image2Uri,
                        face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h, maskface, g,
                        (IsTimelineSelected || ((image1 == null) && (image2 == null))) ? "1" : "0", sim,
                        search_info_id, false);
                            string url1st = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH, fmu.IPAddr, fmu.Port, IFVersion);

                            InterfaceHeader header1 = new InterfaceHeader();
                            dynamic json1 = js1st.JsonToDynamicData(js1st.PostJsonFaceSearch(url1st, jsonstring1st, header1, x_Mddb_Session_id));
                            // A long-search status shows a warning and repeats the request once
                            // with the last argument set to true. The repeated answer is not
                            // checked for long search again; it goes straight to the busy and NG
                            // check.
                            if (FaceMatchingConst.RES_LONG_SEARCH == header1.XStatus[0])
                            {
                                // 警告文言をセットする
                                dispatcher.Invoke(new VoidWarningDelegate(sdm.SetWarnigText));
                                // １回リトライ
                                jsonstring1st = js1st.CreateJsonForFaceSearch(pageNo1st, startDate, endDate, gender, ageMin, ageMax, image1, image2, image1Uri, image2Uri,
                        face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h, maskface, g,
                        (IsTimelineSelected || ((image1 == null) && (image2 == null))) ? "1" : "0", sim,
                        search_info_id, true);
                                json1 = js1st.JsonToDynamicData(js1st.PostJsonFaceSearch(url1st, jsonstring1st, header1, x_Mddb_Session_id));
                            }
                            // On busy or NG, a paging call rolls the page manager back to its
                            // previous state. The zero-receive flag is cleared, the navigation,
                            // unit name and slider are updated, and the ErrResult ends the whole
                            // search.
                            if ((FaceMatchingConst.RES_BUSY == header1.XStatus[0]) || (FaceMatchingConst.RES_NG == header1.XStatus[0]))
                            {
                                if (searchOfSaveCond)
                                {
                                    if (curPageContMgr != null)
                                    {
                                        curPageContMgr.BackToLastContSts();
                                    }
                                }
                                if (curPageContMgr != null) curPageContMgr.fLastZeroRecv = false;
                                DisplayV61NextPrev();
                                DBGWrite("Error Ans:header.XStatus[0]=" + header1.XStatus[0]);
                                object[] objs = { Properties.Resources.STR_01_075 + ":" + fmu.Name };
                                dispatcher.Invoke(new VoidDelegateParaStr(SetMyFMUnitName), objs);
                                object[] objsb = { false };
                                dispatcher.Invoke(new VoidDelegateParaBool(SetUCSliderbarEnabled), objsb);
                                return new ErrResult(fmu.LogicalId, header1);
                            }
                            else if (json1 != null && CheckPagenumExist(json1))
                            {
                                // data_count may arrive as a string or a number, so both forms are
                                // accepted.
                                var dataCount1st = (json1.data_count is string) ? int.Parse(json1.data_count) : json1.data_count;
                                // The ids are taken only when page 1 returned data. With zero
                                // records, search_info_id stays null and the real request goes out
                                // without it.
                                if (dataCount1st != 0)
                                {
                                    search_info_id = json1.search_info_id;
                                    x_Mddb_Session_id = header1.XMddbSessionId[0];
                                }
                            }
                            DBGWrite("Receive and discard the response. search_info_id=" + search_info_id + " x_Mddb_Session_id=" + x_Mddb_Session_id);
                        }
                    }
                    else
                    {
                        // A fresh search with no earlier zero-record pass takes the page and dates
                        // from the page manager without any priming request. Ids are cleared only
                        // for a manager that does not reuse them.
                        pageNo = curPageContMgr.ReqPageNumber.ToString();
                        if (!string.IsNullOrEmpty(curPageContMgr.ReplaceStartDttm))
                        {
                            startDate = curPageContMgr.ReplaceStartDttm;
                        }
                        if (!string.IsNullOrEmpty(curPageContMgr.ReplaceEndDttm))
                        {
                            endDate = curPageContMgr.ReplaceEndDttm;
                        }
                        if (!curPageContMgr.UseBeforeSearchInfoId)
                        {
                            x_Mddb_Session_id = null;
                            search_info_id = null;
                        }
                        
                        startDate = TruncateDateTime(startDate);

                        string searchInfoUpperLimitFlag = (IsTimelineSelected || ((image1 == null) && (image2 == null))) ? "1" : "0";
                        if (searchInfoUpperLimitFlag == "0")
                        {
                            endDate = TruncateDateTime(endDate);
                        }
                        else
                        {
                            endDate = RoundUpDateTime(endDate);
                        }
                    }
                    DBGWrite("-------- REQUEST --------");
                    DBGWrite("# pageNo=" + pageNo + " startDate=" + startDate + " endDate=" + endDate + " search_info_id=" + search_info_id);
                    // The page manager is told that a request is about to go out before it is
                    // posted, so its state matches the request the response belongs to.
                    curPageContMgr.NotifyToSendReq();
                    JsonUtil js = new JsonUtil();
                    string jsonstring = "";
                    jsonstring = js.CreateJsonForFaceSearch(pageNo, startDate, endDate, gender, ageMin, ageMax, image1, image2, image1Uri, image2Uri,
                        face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h, maskface, g,
                        (IsTimelineSelected || ((image1 == null) && (image2 == null))) ? "1" : "0", sim,
                        search_info_id, false);
                    string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH, fmu.IPAddr, fmu.Port, IFVersion);

                    InterfaceHeader header = new InterfaceHeader();
                    // Same request and retry pattern as the priming step. Here the parsed response
                    // is kept in result, which the method finally returns.
                    result = js.JsonToDynamicData(js.PostJsonFaceSearch(url, jsonstring, header, x_Mddb_Session_id));
                    if (FaceMatchingConst.RES_LONG_SEARCH == header.XStatus[0])
                    {
                        // 警告文言をセットする
                        dispatcher.Invoke(new VoidWarningDelegate(sdm.SetWarnigText));
                        // １回リトライ
                        jsonstring = js.CreateJsonForFaceSearch(pageNo, startDate, endDate, gender, ageMin, ageMax, image1, image2, image1Uri, image2Uri,
                            face1_x, face1_y, face1_w, face1_h, face2_x, face2_y, face2_w, face2_h, maskface, g,
                            (IsTimelineSelected || ((image1 == null) && (image2 == null))) ? "1" : "0", sim,
                            search_info_id, true);
                        result = js.JsonToDynamicData(js.PostJsonFaceSearch(url, jsonstring, header, x_Mddb_Session_id));
                    }
                    // The error handling mirrors the priming step: the page state is rolled back
                    // on a paging call and the search stops with an ErrResult.
                    if ((FaceMatchingConst.RES_BUSY == header.XStatus[0]) || (FaceMatchingConst.RES_NG == header.XStatus[0]))
                    {
                        if (searchOfSaveCond)
                        {
                            if (curPageContMgr != null)
                            {
                                curPageContMgr.BackToLastContSts();
                            }
                        }
                        if (curPageContMgr != null) curPageContMgr.fLastZeroRecv = false;
                        DisplayV61NextPrev();
                        ERRWrite("Error Ans:header.XStatus[0]=" + header.XStatus[0]);
                        object[] objs = { Properties.Resources.STR_01_075 + ":" + fmu.Name };
                        dispatcher.Invoke(new VoidDelegateParaStr(SetMyFMUnitName), objs);
                        object[] objsb = { false };
                        dispatcher.Invoke(new VoidDelegateParaBool(SetUCSliderbarEnabled), objsb);
                        return new ErrResult(fmu.LogicalId, header);
                    }
                    // The slider is enabled only when the search uses a face image. A pure
                    // attribute or time search disables it.
                    isNeedPageNumInfo = (image1 != null || image2 != null) ? true : false;
                    dispatcher.Invoke(new VoidDelegateParaBool(SetUCSliderbarEnabled), isNeedPageNumInfo);
                    // Turns the response into thumbnails, passing the session id from this
                    // response's header.
                    thumObj = EditTimeLineData(result, header.XMddbSessionId[0]);
                    int dataCount = 0;
                    int countPerPage = 0;
                    if (result != null)
                    {
                        // Both counts may be strings or numbers. Received thumbnails are counted
                        // only when both are positive; otherwise the pass counts as zero received.
                        dataCount = (result.data_count is string) ? int.Parse(result.data_count) : (int)result.data_count;
                        countPerPage = (result.page_data_no is string) ? int.Parse(result.page_data_no) : (int)result.page_data_no;
                        if ((countPerPage > 0) && (dataCount > 0))
                        {
                            rcvDataCount = Enumerable.Count(thumObj);
                        }
                        else
                        {
                            rcvDataCount = 0;
                        }
                        DBGWrite("After EditTimeLineData() thumObj.Count=" + Enumerable.Count(thumObj).ToString() + " dataCount=" + dataCount + " countPerPage=" + countPerPage + " rcvDataCount =" + rcvDataCount);
                    }
                    else
                    {
                        rcvDataCount = 0;
                        DBGWrite("After EditTimeLineData() data==null thumObj.Count=" + Enumerable.Count(thumObj).ToString() + " rcvDataCount=" + rcvDataCount);
                    }

                    // When the page manager asks for it, a page-control item is added from this
                    // response. Its section start and end dates come from sect_search_info, and a
                    // data_end_flag of 1 marks the end of all data. A response without
                    // sect_search_info is recorded as the end with empty dates. Exceptions here
                    // are only logged, so the loop still continues.
                    if (curPageContMgr.fNextAdded)
                    {
                        DBGWrite("--- Need Add data to page control");
                        try
                        {

                            if (result != null)
                            {
                                string startTimeStamp = string.Empty;
                                string endTimeStamp = string.Empty;

                                DBGWrite("Recv dataCount=" + dataCount.ToString() + " countPerPage=" + countPerPage.ToString());

                                if (result.IsDefined("sect_search_info"))
                                {
                                    var sect_search_info = result.sect_search_info;
                                    int data_end_flag = (sect_search_info.data_end_flag is string) ? int.Parse(sect_search_info.data_end_flag) : (int)sect_search_info.data_end_flag;
                                    if (data_end_flag == 1)
                                    {
                                        interruptedInAllPage = true;
                                    }
                                    startTimeStamp = sect_search_info.start_date;
                                    endTimeStamp = sect_search_info.end_date;
                                    curPageContMgr.AddPageContItem(dataCount, countPerPage, startTimeStamp, endTimeStamp, interruptedInAllPage);
                                }
                                else    // ERROR
                                {
                                    interruptedInAllPage = true;
                                    curPageContMgr.AddPageContItem(dataCount, countPerPage, startTimeStamp, endTimeStamp, interruptedInAllPage);    // countPerPageは不正だがとにかくEOF
                                }
                            }
                        }
                        catch (Exception e1)
                        {
                            ERRWrite("Exception:" + e1.Message);
                        }
                    }

                    // The page manager decides how many of this response's thumbnails belong on
                    // the page, and whether they are counted from the front, from the back, or all
                    // of them.
                    int addCount = curPageContMgr.GetAddCount();
                    PageControlManage.E_AddType addType = curPageContMgr.GetAddType();
                    // Progress advances by addCount when thumbnails arrived. Otherwise it creeps
                    // by 2 while it stays at or below 90 percent of CountPerPage and no end was
                    // seen. With CountPerPage 50 and total 45 (exactly 90 percent) it moves to 47,
                    // and then stops at 94 percent.
                    if (Enumerable.Count(thumObj) > 0)
                    {
                        total += addCount;
                    }
                    else
                    {
                        if (!(((float)total / (float)curPageContMgr.CountPerPage) * 100 > 90) && !interruptedInAllPage)
                        {
                            total += 2;
                        }
                    }
                    sdm.SetProgValue(total, curPageContMgr.CountPerPage, 1);
                    BetweenThreadVariable.CheckException();
                    Thread.Sleep(10);

                    // 端末に表示する件数以上にならないように調整
                    if (curPageContMgr.LastDirection == PageControlManage.E_DIRECTION.MOVE_NEXT)
                    {
                        DBGWrite("After NEXT Page:addcount=" + addCount.ToString()
                                + " thumObj.Count=" + Enumerable.Count(thumObj).ToString()
                                + " rcvDataCount=" + rcvDataCount);

                        int startIdx = 0;
                        int endIdx = Enumerable.Count(thumObj) - 1;
                        // FROM_TOP keeps the first addCount items. FROM_END keeps the last ones,
                        // for example indices 15 to 19 of 20 items when addCount is 5. ADDALL and
                        // any other value keep everything.
                        switch (addType)
                        {
                            case PageControlManage.E_AddType.FROM_TOP:
                                endIdx = addCount - 1;
                                break;
                            case PageControlManage.E_AddType.FROM_END:
                                startIdx = Math.Max(0, Enumerable.Count(thumObj) - addCount);
                                break;
                            case PageControlManage.E_AddType.ADDALL:
                            default:
                                break;
                        }
                        for (int i = startIdx; i <= endIdx; i++)
                        {
                            // Stops early when addCount is larger than the number of thumbnails
                            // received, for the FROM_TOP case.
                            if (i > Enumerable.Count(thumObj) - 1)
                            {
                                break;
                            }
                            listThumObj.Add(thumObj[i]);
                        }

                        DBGWrite("After NEXT Page:listTumb.Count=" + listThumObj.Count);
                        if (!curPageContMgr.IsNeedNextReq())
                        {
                            DBGWrite("After NEXT Page:Finish.");
                            break;
                        }
                    }
                    else
                    {
                        // Moving backward, the same selection rules apply. The items are pushed
                        // from the highest index down so the stack ends up in display order.
                        int startIdx = 0;
                        int endIdx = Enumerable.Count(thumObj) - 1;
                        switch (addType)
                        {
                            case PageControlManage.E_AddType.FROM_TOP:
                                endIdx = addCount - 1;
                                break;
                            case PageControlManage.E_AddType.FROM_END:
                                startIdx = Math.Max(0, Enumerable.Count(thumObj) - addCount);
                                break;
                            case PageControlManage.E_AddType.ADDALL:
                            default:
                                break;
                        }
                        for (int i = endIdx; i >= startIdx; i--)
                        {
                            // Skips indices past the end of the response when addCount exceeds the
                            // thumbnails received.
                            if (i <= Enumerable.Count(thumObj) - 1)
                            {
                                stackThumObj.Push(thumObj[i]);
                            }
                        }

                        DBGWrite("After PREV Page:stackTumb.Count=" + Enumerable.Count(stackThumObj));
                        if (!curPageContMgr.IsNeedPrevReq())
                        {
                            DBGWrite("After PREV Page:Finish.");
                            break;
                        }
                    }
                }

                DisplayV61NextPrev();

                // The direction of the last pass decides which collection becomes the final
                // thumbnail array.
                if (curPageContMgr.LastDirection == PageControlManage.E_DIRECTION.MOVE_NEXT)
                {
                    thumObj = listThumObj.ToArray();
                }
                else
                {
                    thumObj = stackThumObj.ToArray();
                }
            }

            // The timeline panel always receives true as its third argument, while the list panel
            // receives whether a face image was used.
            if (IsTimelineSelected)
            {
                object[] obj = { thumObj, simCamDataByPage, true };
                dispatcher.Invoke(new VoidDelegate3(uCTimelinePanel1.DispPanel), obj);
                BetweenThreadVariable.CheckException();
            }
            else
            {
                object[] obj = { thumObj, simCamDataByPage, isNeedPageNumInfo };
                dispatcher.Invoke(new VoidDelegate(uCSimilarityPanel1.DispPanel), obj);

                BetweenThreadVariable.CheckException();
            }
            // After the panels are filled, the result count, the unit name and the minimum
            // similarity value of this search are shown.
            DispFaceSearchCountV61();
            object[] objs2 = { Properties.Resources.STR_01_075 + ":" + fmu.Name };
            dispatcher.Invoke(new VoidDelegateParaStr(SetMyFMUnitName), objs2);
            object[] objs2b = { sim };
            dispatcher.Invoke(new VoidDelegateParaStr(SetSimilarityMinValue), objs2b);

            // On success this is the last page's parsed response, or null when no request loop
            // ran.
            return result;
        }
    }
}
