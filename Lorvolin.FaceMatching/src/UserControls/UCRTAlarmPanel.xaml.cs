/*
 * Rebuilds the real-time alarm list from a dynamic search result. It clears the dock, adds one new
 * list control wired to this panel's handlers, and turns each result entry into a row object. It
 * then sorts the rows, filters them by the similarity slider, binds them to the control and
 * updates the page controller. Camera names come from the supplied camera list, matched by guid,
 * and fields that depend on the server version are normalized per entry. Exceptions are stored in
 * the cross-thread shared variables instead of being thrown.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Forms;
using System.Linq;

using Lorvolin.FaceMatching.Utilitys;
using System.Runtime.Serialization.Json;

using Genetec.Sdk.Entities;
using System.Reflection;
using System.Windows.Interop;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FMGenetec.Sdk;
namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCRTAlarmPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRTAlarmPanel : ucDateTimeContain
    {
        #region
        /// <summary>
        /// 顔検知の取り込み一覧変更イベント
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cameraList"></param>
        public void DispPanel(object data, ArrayList cameraList)
        {
            try
            {
                // Clearing first makes each call replace the previous list control instead of
                // stacking another one, and LastChildFill lets the single control added below fill
                // the dock.
                RTAlarmDock.Children.Clear();
                RTAlarmDock.LastChildFill = true;
                JsonUtil jsonUtil = new JsonUtil();
                ArrayList rtaTmpData = new ArrayList();

                // A new control is built on every call, and the subscriptions below route its sort
                // and page changes, image double-clicks and face, playback and people menu actions
                // back to this panel.
                UCRTAlarmParts ucRTAParts = new UCRTAlarmParts(this.workspace, false);
                ucRTAParts.FrozenRowCount = 0;
                ucRTAParts.SortPageChangeEvent += new UCRTAlarmParts.SortPageChange(parts_SortPageChangeEvent);
                ucRTAParts.ImageDoubleClickEvent += MathcingFace_MouseDoubleClick;
                ucRTAParts.ThisFaceClickEvent += ThisFace_Click;
                ucRTAParts.ThisFaceTo1ClickEvent += ThisFaceTo1_Click;
                ucRTAParts.ThisFaceTo2ClickEvent += ThisFaceTo2_Click;
                ucRTAParts.ThisTimePlayClickEvent += ThisTimePlay_Click;
                ucRTAParts.ThisFaceToAlarmSearchEvent += parts_ThisFaceToAlarmSearchEvent;
                ucRTAParts.OnFaceRegistWindowClosed += FaceRegistWindowClosed;
                // 人物照合、人物登録対応
                ucRTAParts.PeopleSearchByThisFaceEvent += Parts_PeopleSearchByThisFaceEvent;
                ucRTAParts.ThisFaceToPeople1Event += Parts_ThisFaceToPeople1Event;
                ucRTAParts.ThisFaceToPeople2Event += Parts_ThisFaceToPeople2Event;
                RTAlarmDock.Children.Add(ucRTAParts);

                // The result must expose sect_result as an object array; any other shape makes
                // this cast throw, and the catch block records the failure.
                var dataArray = ((object[])((dynamic)data).sect_result).ToArray();

                var rtaImageSize = Utilitys.CommonUtil.GetRTAlarmListImageSize(m_blnRTAlarmMode);

                foreach (dynamic items in dataArray)
                {
                    TreeInfo cameraInfo = null;
                    // The camera is matched by guid. If no camera matches, cameraInfo stays null
                    // and the row is shown with an empty camera name.
                    foreach (TreeInfo camItem in cameraList)
                    {
                        if (camItem.guid == items.guid)
                        {
                            cameraInfo = camItem;
                            break;
                        }
                    }

                    int verNum = 0;
                    bool isGctrvEnable;
                    // Server information is read once per entry, and only a version number of 200
                    // or more with the flag set takes the branch that looks up the area name and
                    // keeps the entry's detect_status.
                    CommonUtil.GetServerInfo(CommonUtil.GetAsmSDK(), out verNum, out isGctrvEnable);
                    if (verNum >= 200 && isGctrvEnable)
                    {
                        // ver2.00以降のサーバーの場合
                        items.area = GetAreaName(CommonUtil.GetAsmSDK(), items.guid);

                        // A missing or empty status defaults to "0", so "1" is the only value that
                        // blanks the category, names and remarks below.
                        if (items.IsDefined("detect_status") == false || string.IsNullOrEmpty(items.detect_status))
                        {
                            items.detect_status = "0";
                        }

                        // 状態が未処理以外の場合、区分を表示しない。
                        if (items.detect_status == "1")
                        {
                            items.category = "";
                            items.first_name = "";
                            items.last_name = "";
                            items.remarks = "";
                        }
                    }
                    else
                    {
                        // ver2.00未満のサーバーの場合
                        items.detect_status = "0";
                        // On older servers every row gets status "0" and an empty area, so none of
                        // its fields are blanked.
                        items.area = "";
                    }

                    // flg is always false here, so GetFormatedDate always receives format 0.
                    var flg = false;

                    // The UTC event time is converted once, and the local value is used for both
                    // the display string and the timestamp used for sorting.
                    DateTime timestamp = DateTimeUtil.ConvUTCToLocalDateTime(items.event_timestamp);

                    // Empty age shows "-"; sex "0" or "1" selects its own label and any other
                    // value the third; race "0", "1" or "2" selects its label and anything else
                    // STR_05_066; absent face rectangle fields become empty strings.
                    RTAlarmDataList listData = new RTAlarmDataList(
                        items.guid,
                        "0",
                        GetFormatedDate(timestamp, (flg ? 1 : 0)),
                        timestamp,
                        SimilaritySetting((string)items.degree_of_similarity, items.detect_status),
                        items.matching_img_binary,
                        items.registered_img_binary,
                        null,
                        null,
                        NameSetting(items.first_name, items.last_name, items.detect_status),
                        string.Format(Lorvolin.FaceMatching.Properties.Resources.STR_05_053, string.IsNullOrEmpty(items.age) ? "-" : items.age),
                        string.Format(Lorvolin.FaceMatching.Properties.Resources.STR_05_054,
                        (items.sex == "0") ? Lorvolin.FaceMatching.Properties.Resources.STR_05_055 : ((items.sex == "1") ? Lorvolin.FaceMatching.Properties.Resources.STR_05_056 : Lorvolin.FaceMatching.Properties.Resources.STR_05_057)),
                        string.Format(Lorvolin.FaceMatching.Properties.Resources.STR_05_065,
                        (items.race == "0") ? Lorvolin.FaceMatching.Properties.Resources.STR_05_067 : ((items.race == "1") ? Lorvolin.FaceMatching.Properties.Resources.STR_05_068 : ((items.race == "2") ? Lorvolin.FaceMatching.Properties.Resources.STR_05_069 : Lorvolin.FaceMatching.Properties.Resources.STR_05_066))),
                        items.remarks,
                        items.user_id,
                        items.first_name,
                        items.last_name,
                        items.age,
                        items.sex,
                        items.race,
                        cameraInfo != null ? cameraInfo.dispName : "",
                        items.category,
                        items.area,
                        items.detect_status,
                        items.IsDefined("face_x") ? items.face_x : "",
                        items.IsDefined("face_y") ? items.face_y : "",
                        items.IsDefined("face_w") ? items.face_w : "",
                        items.IsDefined("face_h") ? items.face_h : "");

                    // The four eye coordinates are copied only when right_x is present, and the
                    // other three are read without their own check.
                    if (items.IsDefined("right_x"))
                    {
                        listData.right_x = items.right_x;
                        listData.right_y = items.right_y;
                        listData.left_x = items.left_x;
                        listData.left_y = items.left_y;
                    }

                    listData.img_matching_id = items.IsDefined("img_matching_id") ? items.img_matching_id : "";
                    // Absent fields fall back to server_id "1" here and to notification status "0"
                    // on the next step.
                    listData.server_id = items.IsDefined("server_id") ? items.server_id : "1";

                    listData.SetDeletedAlarmVisibility(items.IsDefined("notification_status") ? items.notification_status : "0");

                    listData.RtAlarmListImageSize = rtaImageSize;
                    // The list image size is assigned to the row before CheckAndDispFaceFrame is
                    // called.
                    listData.CheckAndDispFaceFrame();

                    rtaTmpData.Add(listData);
                }

                var rtaSetData = (RTAlarmDataList[])rtaTmpData.ToArray(typeof(RTAlarmDataList));

                // The control's full list keeps every row in arrival order, unsorted and
                // unfiltered, while rtaData gets a separate array, or null when the result held no
                // entries.
                ucRTAParts.allDataList = rtaSetData;

                if (rtaTmpData.Count != 0)
                {
                    rtaData = (RTAlarmDataList[])rtaTmpData.ToArray(typeof(RTAlarmDataList));
                }
                else
                {
                    rtaData = null;
                }

                // The rows are sorted on timestamp with the arguments "2" and true, then passed
                // through the similarity filter with the slider's current value.
                rtaSetData = ucRTAParts.Sort(rtaSetData, "timestamp", "2", true);

                rtaSetData = ucRTAParts.SimilarityChange(rtaSetData, uCSliderbar1.SliderSimilarity);

                ucRTAParts.tabRelatedInfo = new TabCommonInfo();

                // A count carried by the result is shown as is; otherwise the number of rows left
                // after filtering is used.
                string dataCount = IsDataCountExist((dynamic)data);

                if (dataCount != string.Empty)
                {
                    uCPageControler1.textDataCount.Content = dataCount;

                }
                else
                {
                    dataCount = rtaSetData.Length.ToString();
                    uCPageControler1.textDataCount.Content = rtaSetData.Length;
                }

                // page_num may arrive as a string or a number; with an integer offset, (offset +
                // 256) / 256 gives the page, e.g. 0 gives 1, 256 gives 2 and 300 gives 2.
                dynamic pageNum = ((dynamic)data).page_num is string ? int.Parse(((dynamic)data).page_num) : ((dynamic)data).page_num;
                pageNum = (pageNum + 256) / 256;
                string pageBegin = pageNum.ToString();

                // The page count rounds up over pages of 256 rows, e.g. 600 gives 3; a non-numeric
                // count makes decimal.Parse throw into the catch block.
                decimal pageCount = Math.Ceiling(decimal.Parse(dataCount) / decimal.Parse("256"));


                decimal pageBeginValue = decimal.Parse(pageBegin);

                uCPageControler1.textDataCount.Content = dataCount;
                uCPageControler1.MaxPageValue = pageCount;
                uCPageControler1.IsEvent = false;
                uCPageControler1.CurrentPageValue = pageBeginValue;

                // Binding the rows comes last, after which the panel is marked active and
                // searchedFlg records that a search result has been shown.
                ucRTAParts.SetDataContext(rtaSetData);
                this.IsActive(true);
                this.searchedFlg = true;

            }
            catch (Exception outerEx)
            {
                BetweenThreadVariable.IsException = true;                   // スレッド間共有変数:例外発生状況 = 例外発生
                // Nothing is rethrown, so after a failure the dock keeps whatever control and rows
                // were set before the exception.
                BetweenThreadVariable.Exception = new FaceMatchingException(outerEx);
            }
        }
    }
        #endregion
}
