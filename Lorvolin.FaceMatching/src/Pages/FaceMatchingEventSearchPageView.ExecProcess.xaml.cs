/*
 * Runs one face-matching alarm search from a background thread and shows its results on this page.
 * Camera, time, person and category choices are read from the UI controls through the Dispatcher,
 * and the request goes as JSON to the selected unit's history cross-search endpoint. The search
 * either builds new conditions from the UI or reuses the saved searchCondition when paging.
 * Personal fields in the reply are decrypted before the data goes to the alarm list panel or the
 * timeline panel. State shared with the rest of the class includes searchCondition,
 * _htmlsearchCondition, x_Mddb_Session_id, search_info_id and searchPage, and
 * BetweenThreadVariable carries failures from UI-thread work back to this thread.
 */
using Genetec.Sdk;
using Microsoft.Win32;
using Lorvolin.FaceMatching;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Interaction logic for FaceMatchingEventSearchPageView.xaml
    /// </summary>
    public partial class FaceMatchingEventSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        public object ExecProcess()
        {
            // Holds the decoded server reply, which is returned on success. It is dynamic because
            // the reply's fields are read by name.
            dynamic objWebResult = null;
            // Keeps the shared setting's current value so it can be written back once the search
            // ends.
            int fmUnitVersionBak = CommonUtil.SettingNotifyItem.FMUnitVersion;
            try
            {
                // Clears any failure state left by earlier UI-thread calls, so CheckException
                // after each Invoke only reports failures from this search.
                BetweenThreadVariable.Initialize();
                
                Dispatcher dis = this.Dispatcher;
                // Dispatcher.Invoke runs the getter on the UI thread and blocks until it returns.
                // The list is later enumerated as TreeInfo items.
                ArrayList list = dis.Invoke(new ArrayListDelegate(uCCameraTreeView1.GetSelectedCameraData)) as ArrayList;
                BetweenThreadVariable.CheckException();

                // funit must be non-null, because its address and port are read right away to
                // fetch the server version.
                FMUnit funit = dis.Invoke(new ObjectDelegate(uCCameraTreeView1.GetSelectedFMUnit)) as FMUnit;
                BetweenThreadVariable.CheckException();

                // バージョン情報の取得01
                // The server version is swapped into the shared setting for the duration of this
                // search. It is put back when the search ends, on every path.
                CommonUtil.SettingNotifyItem.FMUnitVersion = CommonUtil.GetServerVersion(funit.IPAddr, funit.Port);

                string startDate = string.Empty;
                string endDate = string.Empty;
                string userid = string.Empty;
                ArrayList arrList = null;
                ArrayList arrAllList = null;
                string strDetectStatus = null;
                string areaName = "";
                string category = "";
                string categoruName = "";

                // The area name is filled only when the area feature is enabled; otherwise it
                // stays "".
                if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
                {
                    areaName = dis.Invoke(new ObjectDelegate(uCCameraTreeView1.GetAreaTreeName)) as string;
                }
                bool bDelAlmContain = false;
                // false means a new search built from the current UI selections. true means the
                // conditions saved by an earlier search are replayed, for example when changing
                // pages.
                if (searchOfSaveCond == false )
                {
                    //Change Case Of No-Acutual & RTSurveilance
                    arrList = new ArrayList();
                    arrAllList = new ArrayList();
                    // arrList keeps the whole TreeInfo items for the condition objects, while
                    // arrAllList keeps only their guids for the JSON body.
                    foreach (TreeInfo item in list)
                    {
                        arrList.Add(item);
                        arrAllList.Add(item.guid);
                    }

                
                    
                    //Take Search Condition I selected from View
                    startDate = dis.Invoke(new StringDelegate(uCEventTimeStamp1.GetStartDate)) as string;
                    if (startDate != null)
                    {
                        // DateTime.Parse uses the current culture, and the result is rewritten in
                        // the fixed invariant form year/month/day with 24-hour time. A null value
                        // is left null and passed on as is.
                        startDate = DateTime.Parse(startDate).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    BetweenThreadVariable.CheckException();

                    endDate = dis.Invoke(new StringDelegate(uCEventTimeStamp1.GetEndDate)) as string;
                    if (endDate != null)
                    {
                        endDate = DateTime.Parse(endDate).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    BetweenThreadVariable.CheckException();

                    userid = dis.Invoke(new StringDelegate(uCRtPersonSearchView1.GetUserId)) as string;
                    // When the unit does not support category search, category and name are sent
                    // as null, not as "".
                    if (CommonUtil.IsEnableSearchCategory(funit))
                    {
                        category = dis.Invoke(new StringDelegate(uCRtSearchCategory1.GetStrSelCategoryID)) as string;
                        categoruName = dis.Invoke(new StringDelegate(uCRtSearchCategory1.GetSelCategoryName)) as string;
                    }
                    else
                    {
                        category = null;
                        categoruName = null;
                    }
                    strDetectStatus = dis.Invoke(new StringDelegate(uCRtPersonSearchView1.GetDetectStatus)) as string;
                    BetweenThreadVariable.CheckException();
                
                    /////////////////////////////
                    //NEW GENERATOR USE SerchConditionRT
                    searchCondition = new SearchConditionRT(funit,
                                                            arrList,
                                                            startDate,
                                                            endDate,
                                                            userid,
                                                            areaName,
                                                            strDetectStatus,
                                                            category,
                                                            categoruName);

                    // Runs on the UI thread. Failures are not rethrown there but recorded in
                    // BetweenThreadVariable, and CheckException picks them up after the Invoke.
                    // IsChecked.Value throws when the checkbox state is null, and that path
                    // records it.
                    Action delprocess = () =>
                    {
                        try
                        {
                            bDelAlmContain = chk_DeletedAlmContain.IsChecked.Value;
                            searchCondition.IsDelAlmContain = chk_DeletedAlmContain.IsChecked.Value;
                        }
                        catch (Exception execpt)
                        {
                            BetweenThreadVariable.IsException = true;
                            BetweenThreadVariable.Exception = new FaceMatchingException(execpt);
                        }
                    };

                    dis.Invoke(delprocess);
                    BetweenThreadVariable.CheckException();

                    // A second condition built from the local-time dates; it is the one handed to
                    // the HTML builder for display.
                    _htmlsearchCondition =
                        new SearchConditionRT(funit,
                                              arrList,
                                              dis.Invoke(new StringDelegate(uCEventTimeStamp1.GetLocalStartDate)) as string,
                                              dis.Invoke(new StringDelegate(uCEventTimeStamp1.GetLocalEndDate)) as string,
                                              userid,
                                              areaName,
                                              strDetectStatus,
                                              category,
                                              categoruName);
                    _htmlsearchCondition.IsDelAlmContain = searchCondition.IsDelAlmContain;
                    // Clearing the session id and search id makes the request start a new
                    // server-side search instead of continuing the previous one.
                    x_Mddb_Session_id = null;
                    search_info_id = null;
                }
                else
                {
                    ////////////////////////////////
                    //OLD -- Managing Searching Later
                    arrAllList = new ArrayList();
                    // Saved mode rebuilds the guid list and takes the unit and filters from the
                    // stored condition, so the request goes to the unit of the original search.
                    foreach (TreeInfo l in searchCondition.guidList)
                    {
                        arrAllList.Add(l.guid);
                    }

                    startDate = searchCondition.startDate;
                    endDate = searchCondition.endDate;
                    userid = searchCondition.userid;
                    funit = searchCondition.FMUnit;
                    bDelAlmContain = searchCondition.IsDelAlmContain;

                    strDetectStatus = searchCondition.detectStatus;
                    category = searchCondition.selCategory;
                    categoruName = searchCondition.selCategoryName;

                }


                string imgURI = dis.Invoke(new ObjectDelegate(uCRtPersonSearchView1.uCRtSearchControl1.GetImgURI)) as string;
                // In saved mode _htmlsearchCondition is still the one set by the last new search.
                uCRTAlarmPanel1.uCHTMLCreate1.SetSearch(_htmlsearchCondition,imgURI, Sdk);


                // Page "1" is used unless paging was started from the alarm list or timeline.
                // searchPage is consumed and cleared so that the next new search starts at page 1
                // again.
                string startPage = "1";
                if (searchAlarmList || searchTimeline)
                {
                    startPage = searchPage;
                    searchPage = null;
                }
                JsonUtil json = new JsonUtil();
                string jsonData = json.CreateJsonForRTAlarm(startPage, startDate, endDate, userid, search_info_id, category, bDelAlmContain, strDetectStatus, arrAllList);
                string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH, funit.IPAddr, funit.Port);
                InterfaceHeader pInterfaceHeader = new InterfaceHeader();
                // PostJsonStandardWaitTime fills pInterfaceHeader, whose XStatus and
                // XMddbSessionId are read below. The stored session id is sent along, and it is
                // null on a new search.
                objWebResult = json.JsonToDynamicData(json.PostJsonStandardWaitTime(url, jsonData, pInterfaceHeader, x_Mddb_Session_id, false));

                //Busy/NG 状態
                if (FaceMatchingConst.RES_BUSY == pInterfaceHeader.XStatus[0] || FaceMatchingConst.RES_NG == pInterfaceHeader.XStatus[0])
                {
                    object[] dobjParam = new object[] { FaceMatching.Properties.Resources.STR_01_075 + ":" + funit.Name };
                    dis.Invoke(new VoidDelegateParaStr(SetMyFMUnitName), dobjParam);
                    // ビジー/NG/異常 のケースはエラーの集計を行う
                    return new ErrResult(funit.LogicalId, pInterfaceHeader);
                }
                
                // data_count may arrive as a JSON string or a number: "25" becomes 25, and a null
                // reply counts as 0.
                dynamic dataCount = (objWebResult == null) ? 0 : (objWebResult.data_count is string) ? Int32.Parse(objWebResult.data_count) : objWebResult.data_count;
                if (objWebResult != null && dataCount != 0)
                {
                    // The session and search ids are stored only when results exist; the next page
                    // request sends them back.
                    x_Mddb_Session_id = pInterfaceHeader.XMddbSessionId[0];
                    search_info_id = objWebResult.search_info_id;
                    // If the derived key is empty, every field is left exactly as received.
                    string encryptKey = json.createEncryptKey(funit.EncryptionKey);

                    //TIMELINE AND LIST DATA TO BE DECRYPTED
                    foreach (var obj in objWebResult.sect_result)
                    {
                        // Each field is decrypted in place, and only when it is present and
                        // non-null.
                        if (!string.IsNullOrEmpty(encryptKey))
                        {
                            if (obj.IsDefined("last_name") && obj.last_name != null)
                            {
                                obj.last_name = CryptgraphyAES.Decrypt(obj.last_name, encryptKey);
                            }
                            if (obj.IsDefined("first_name") && obj.first_name != null)
                            {
                                obj.first_name = CryptgraphyAES.Decrypt(obj.first_name, encryptKey);
                            }
                            
                            if (obj.IsDefined("age") && obj.age != null)
                            {
                                obj.age = CryptgraphyAES.Decrypt(obj.age, encryptKey);
                            }
                            if (obj.IsDefined("sex") && obj.sex != null)
                            {
                                obj.sex = CryptgraphyAES.Decrypt(obj.sex, encryptKey);
                            }
                            if (obj.IsDefined("remarks") && obj.remarks != null)
                            {
                                obj.remarks = CryptgraphyAES.Decrypt(obj.remarks, encryptKey);
                            }
                        }
                    }


                }

                // CheckAccess avoids a needless Invoke when already on the UI thread; in either
                // case both page-number boxes become read-only.
                if (this.Dispatcher.CheckAccess())
                {
                    uCTimelinePanel1.uCPageControler1.textCurrentPage.IsReadOnly = true;
                    uCRTAlarmPanel1.uCPageControler1.textCurrentPage.IsReadOnly = true;
                }
                else
                {
                    Action textChange = () =>
                    {
                        uCTimelinePanel1.uCPageControler1.textCurrentPage.IsReadOnly = true;
                        uCRTAlarmPanel1.uCPageControler1.textCurrentPage.IsReadOnly = true;
                    };
                    this.Dispatcher.Invoke(textChange);
                }

                // The alarm list panel gets the raw reply plus the camera list, while the timeline
                // panel gets converted thumbnails, camera data and true.
                object[] objParam = new object[] { objWebResult, searchCondition.guidList };
                // Both conversions run whichever panel is chosen.
                ThumbnailObjectClass[] datas = EditRTTimeLineData(objWebResult);
                SimilarityCameraListObj[] simDatas = EditCameraData(searchCondition.guidList);
                Object[] paramForObject = new Object[] { datas, simDatas, true };

                if (IsAlarmListSelected)
                {
                    dis.Invoke(new VoidDelegate(uCRTAlarmPanel1.DispPanel), objParam);
                    BetweenThreadVariable.CheckException();
                }
                else
                {
                    dis.Invoke(new VoidDelegate2(uCTimelinePanel1.DispPanel), paramForObject);
                    BetweenThreadVariable.CheckException();
                }

                // Sets the same unit label text as the busy/NG path.
                object[] dobjParam2 = new object[] { FaceMatching.Properties.Resources.STR_01_075 + ":" + funit.Name };
                dis.Invoke(new VoidDelegateParaStr(SetMyFMUnitName), dobjParam2);
                CommonUtil.SettingNotifyItem.FMUnitVersion = fmUnitVersionBak;
            }

            catch (Exception ex)
            {
                // Every failure, including one raised by CheckException, leaves this method
                // wrapped in FaceMatchingException.
                throw new FaceMatchingException(ex);
            }
            finally
            {
                CommonUtil.SettingNotifyItem.FMUnitVersion = fmUnitVersionBak;
            }
            // On success returns the decoded reply, which is null when the reply could not be
            // decoded.
            return objWebResult;
        }
    }
}
