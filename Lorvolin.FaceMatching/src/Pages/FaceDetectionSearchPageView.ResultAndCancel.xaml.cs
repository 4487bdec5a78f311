/*
 * Runs a parameter check against FM units whose interface is 6.1 or later before a face search,
 * sends search cancel requests, sets the search buttons after a search or cancel, and formats
 * timestamps for display. CheckSearchParamForV61 reads the camera, time, person and image
 * conditions from the page's user controls and builds the same JSON used for a face search. It
 * posts that JSON to a check endpoint and reports errors through the unit-name label, the slider
 * bar and an error dialog. The date helpers read fixed-position "YYYY-MM-DD HH:MM:SS.F" strings
 * and either truncate them or round them up to whole seconds.
 */
using Lorvolin.FaceMatching.UserControls;
using Lorvolin.FaceMatching.Utilitys;
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Lorvolin.FaceMatching.Pages;
using Lorvolin.FaceMatching.Dialogs;
using static Lorvolin.FaceMatching.UserControls.UCCameraTreeView;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// FaceDetectionSearchPageView.xaml の相互作用ロジック
    /// </summary>
    public partial class FaceDetectionSearchPageView : ucDateTimeContain, ISearchProcess, ISearchCancel
    {
        /// <summary>
        /// Returns true when the search may go on, and false after an error has been shown. fV61
        /// tells the caller whether the API check was run. For example, InterfaceVersion 600
        /// returns true with fV61 false and sends no request.
        /// </summary>
        private bool CheckSearchParamForV61(out bool fV61)
        {
            fV61 = false;
            FMUnit fmUnit = this.uCCameraTreeView1.GetSelectedFMUnit();
            // A search run from saved conditions also skips the check, whatever the unit's
            // version.
            if ((fmUnit.InterfaceVersion < 601) || searchOfSaveCond == true)
            {
                return true;
            }

            // 国際化版の場合は、APIでエリア指定チェックを行います。
            fV61 = true;
            dynamic result = null; 
            bool bRetErr = false;
            int nRespResult = 0;

            Dispatcher dispatcher = this.Dispatcher;
            // 選択カメラGUID
            ArrayList cameraList = this.uCCameraTreeView1.GetSelectedCameraData();
            ArrayList cameraGUIDList = new ArrayList();
            // Each element of the selected camera list is cast to TreeInfo, so an element of any
            // other type throws InvalidCastException here.
            foreach (TreeInfo treeInfo in cameraList)
            {
                cameraGUIDList.Add(treeInfo.guid);
            }

            string startdate = this.uCEventTimeStamp1.GetStartDate();
            string enddate = this.uCEventTimeStamp1.GetEndDate();
            string genderStr = this.uCPersonSearchView1.GetGender();
            string ageMin = this.uCPersonSearchView1.GetAgeMin();
            string ageMax = this.uCPersonSearchView1.GetAgeMax();
            BitmapImage _bitmapImage1 = this.uCPersonSearchView1.GetImage1();
            BitmapImage _bitmapImage2 = this.uCPersonSearchView1.GetImage2();
            string _picPath1 = this.uCPersonSearchView1.GetImage1Uri();
            string _picPath2 = this.uCPersonSearchView1.GetImage2Uri();
            string sim = this.uCPersonSearchView1.GetSim();
            string face1_X = this.uCPersonSearchView1.GetFace1_X();
            string face1_Y = this.uCPersonSearchView1.GetFace1_Y();
            string face1_W = this.uCPersonSearchView1.GetFace1_W();
            string face1_H = this.uCPersonSearchView1.GetFace1_H();
            string face2_X = this.uCPersonSearchView1.GetFace2_X();
            string face2_Y = this.uCPersonSearchView1.GetFace2_Y();
            string face2_W = this.uCPersonSearchView1.GetFace2_W();
            string face2_H = this.uCPersonSearchView1.GetFace2_H();

            // タイムライン未選択で検索画像がある場合は"0"、それ以外は"1"
            string chkCamFlg = (!IsTimelineSelected && (_bitmapImage1 != null || _bitmapImage2 != null)) ? "0" : "1";
            // The mask flag stays null below FM version 5.00 and is passed to the JSON builder as
            // null.
            string chkMaskFlg = null;
            if (CommonUtil.IsOverFMVer5_00())
            {
                // マスク有無
                chkMaskFlg = this.uCPersonSearchView1.GetMaskFace();
            }

            // 5.6対応
            string areaTreeName = "";
            if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
            {
                areaTreeName = this.uCCameraTreeView1.GetAreaTreeName();
            } 
            
            // ページ番号をJSONパラメータにセットする。
            string searchpage = "1";
            // When paging from a similarity or timeline result, the stored page number is used
            // once and then cleared, so a later call without paging falls back to "1".
            if (searchSimilarity || searchTimeline)
            {
                searchpage = this.searchPage;
                this.searchPage = null;
            }

            JsonUtil jsonUtil = new JsonUtil();
            string jsonParam = "";
            // The check request carries exactly the conditions the face search would send, so the
            // unit validates the real search parameters.
            jsonParam = jsonUtil.CreateJsonForFaceSearch(searchpage,
                                                         startdate,
                                                         enddate,
                                                         genderStr,
                                                         ageMin,
                                                         ageMax,
                                                         _bitmapImage1,
                                                         _bitmapImage2,
                                                         _picPath1,
                                                         _picPath2,
                                                         face1_X,
                                                         face1_Y,
                                                         face1_W,
                                                         face1_H,
                                                         face2_X,
                                                         face2_Y,
                                                         face2_W,
                                                         face2_H,
                                                         chkMaskFlg,
                                                         cameraGUIDList,
                                                         chkCamFlg,
                                                         sim,
                                                         search_info_id, false);

            // 接続先の設定
            string interfaceUrl = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_FACIAL_PARAM_CHECK_6_1,
                                                             fmUnit.IPAddr,
                                                             fmUnit.Port);
            // 接続が失敗した場合はhttp応答返却のheaderの情報を格納する為のオブジェクトを生成する
            InterfaceHeader interfaceHeader = new InterfaceHeader();
            // JSON形式でポストしレスポンス結果を受け取る。

            result = jsonUtil.JsonToDynamicData(jsonUtil.PostJsonFaceSearch(interfaceUrl, jsonParam, interfaceHeader, this.x_Mddb_Session_id));
            // Only the first XStatus entry is compared, so this branch covers HTTP or header-level
            // failures before the response body is examined.
            if (FaceMatchingConst.RES_OK != interfaceHeader.XStatus[0])
            {
                // DisPlayに表示する
                DisplayV61NextPrev();
                // エラー
                ERRWrite("Error Ans:testheader.XStatus[0]=" + interfaceHeader.XStatus[0]);
                // DisPlayに表示する
                this.SetMyFMUnitName(Lorvolin.FaceMatching.Properties.Resources.STR_01_075 + ":" + fmUnit.Name);
                // DisPlayに表示する
                SetUCSliderbarEnabled(false);
                // For header failures, the dialog gets an error built from the unit's logical id
                // and the response header.
                CommonUtil.ShowErrorDialog(new ErrResult(fmUnit.LogicalId, interfaceHeader), null);
                return false;
            }
            else
            {
                bRetErr = false;
                nRespResult = 0;
                string warn_kind = string.Empty;
                string warn_desc = string.Empty;
                try
                {
                    // 成否判定
                    nRespResult = result.result is string ? int.Parse(result.result) : (int)result.result;
                    if (nRespResult != 0)
                    {
                        bRetErr = true;
                        // 異常時品質警告情報が存在すれば取得する
                        if (result.IsDefined("sect_warning_info"))
                        {
                            var warning_info = result.sect_warning_info;
                            warn_kind = (string)warning_info.warning_kind;
                            warn_desc = (string)warning_info.warning_description;
                        }
                    }
                }
                catch
                {
                    // Any failure while reading the dynamic response, such as a missing result
                    // member, counts as an error. nRespResult then stays 0 if parsing never
                    // finished.
                    bRetErr = true;
                }

                if (bRetErr)
                {
                    // DisPlayに表示する
                    DisplayV61NextPrev();
                    // エラー
                    ERRWrite("Error respresult=" + nRespResult.ToString() + " warn_kind=" + warn_kind + " warn_desc=" + warn_desc);
                    // DisPlayに表示する
                    this.SetMyFMUnitName(Lorvolin.FaceMatching.Properties.Resources.STR_01_075 + ":" + fmUnit.Name);
                    // DisPlayに表示する
                    SetUCSliderbarEnabled(false);
                    // Unlike the header failure, this error uses a fixed parameter-check error
                    // code together with the unit's warning text.
                    CommonUtil.ShowErrorDialog(new ErrResult(FaceMatchingConst.REG_FACE_PARAM_CHK_ERROR, warn_kind, warn_desc), null);
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
       

        #region ログ出力
        /// <summary>
        /// デバッグメッセージ出力
        /// </summary>
        /// <param name="msg">デバッグメッセージ</param>
        private void DBGWrite(string msg)
        {
            // Writes to the debugger output and to the application log at Debug level under the
            // "FaceSearchPage" category.
            Debug.WriteLine(msg);
            CommonUtil.Log("FaceSearchPage", CommonUtil.Level.Debug, msg);
        }

        /// <summary>
        /// エラーメッセージ出力
        /// </summary>
        /// <param name="msg">エラーメッセージ</param>
        private void ERRWrite(string msg)
        {
            Debug.WriteLine(msg);
            // Same as DBGWrite, but logged at Error level. It is used for both failure branches of
            // the parameter check.
            CommonUtil.Log("FaceSearchPage", CommonUtil.Level.Error, msg);
        }
        #endregion

        /// <summary>
        /// Drops the fraction of a second and converts hyphens to slashes, so "HH:MM:05.678"
        /// displays as "HH:MM:05" in the "yyyy/MM/dd HH:mm:ss" layout.
        /// </summary>
        private string TruncateDateTime(string srcDttm)
        {
            string dispDttm = srcDttm;

            try
            {
                // Strings shorter than the 21-character template are not parsed; only hyphens are
                // replaced. An empty string comes back empty. A null makes Replace throw, the
                // empty catch swallows it, and null is returned.
                if (string.IsNullOrEmpty(srcDttm) || srcDttm.Length < "YYYY-MM-DD HH:MM:SS.F".Length)
                {
                    dispDttm = dispDttm.Replace("-", "/");

                    return dispDttm;
                }

                // A long-enough string that fails to parse yields DateTime.MinValue, which formats
                // as "0001/01/01 00:00:00" instead of the input.
                DateTime dttm = GetDateTimeWithMSec(srcDttm);

                // mSec切り捨て
                dttm = new DateTime(dttm.Year, dttm.Month, dttm.Day, dttm.Hour, dttm.Minute, dttm.Second, 0);

                dispDttm = dttm.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
            }

            return dispDttm;
        }

        /// <summary>
        /// Rounds any non-zero fraction up to the next whole second: "12:00:05.001" gives
        /// "12:00:06". A carry moves into higher fields through AddSeconds, so "12:59:59.5" gives
        /// "13:00:00".
        /// </summary>
        private string RoundUpDateTime(string srcDttm)
        {
            string dispDttm = srcDttm;

            try
            {
                if (string.IsNullOrEmpty(srcDttm) || srcDttm.Length < "YYYY-MM-DD HH:MM:SS.F".Length)
                {
                    dispDttm = dispDttm.Replace("-", "/");

                    return dispDttm;
                }

                DateTime dttm = GetDateTimeWithMSec(srcDttm);

                // A zero fraction keeps the same second, so an exact value is not pushed forward.
                if (dttm.Millisecond > 0)
                {
                    // mSec切り捨て
                    dttm = new DateTime(dttm.Year, dttm.Month, dttm.Day, dttm.Hour, dttm.Minute, dttm.Second, 0);

                    dttm = dttm.AddSeconds(1);
                }
                else
                {
                    dttm = new DateTime(dttm.Year, dttm.Month, dttm.Day, dttm.Hour, dttm.Minute, dttm.Second, 0);
                }

                dispDttm = dttm.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
            }

            return dispDttm;
        }

        /// <summary>
        /// Returns DateTime.MinValue whenever a substring or the DateTime constructor throws.
        /// </summary>
        private DateTime GetDateTimeWithMSec(string srcDttm)
        {
            DateTime dttm = DateTime.MinValue;

            try
            {
                // Fields are taken at fixed offsets: year 0–3, month 5–6, day 8–9, hour 11–12,
                // minute 14–15, second 17–18. The separator characters are never checked.
                int year = CommonUtil.GetInt(srcDttm.Substring(0, 4), 0);
                int month = CommonUtil.GetInt(srcDttm.Substring(5, 2), 0);
                int day = CommonUtil.GetInt(srcDttm.Substring(8, 2), 0);
                int h = CommonUtil.GetInt(srcDttm.Substring(11, 2), 0);
                int m = CommonUtil.GetInt(srcDttm.Substring(14, 2), 0);
                int s = CommonUtil.GetInt(srcDttm.Substring(17, 2), 0);
                // The whole fraction after the dot is read as an integer count of milliseconds, so
                // ".5" gives 5 ms and ".678" gives 678 ms. Four or more digits can exceed 999 and
                // make the constructor throw.
                int ms = CommonUtil.GetInt(srcDttm.Substring(20), 0);

                // A zero month or day, or any other out-of-range field, makes this constructor
                // throw, and the result stays MinValue.
                dttm = new DateTime(year, month, day, h, m, s, ms);
            }
            catch
            {
            }

            return dttm;
        }

        #region 各パネル操作（ISearchProccess）
        /// <summary>
        /// データ表示処理
        /// </summary>
        /// <param name="data"></param>
        public void ResultDisp(object data)
        {
        }

        /// <summary>
        /// 検索後の完了処理
        /// </summary>
        public void CompleteProcess()
        {
            // Buttons are enabled only when the similarity panel holds result data.
            // Dispatcher.Invoke runs SetButtonEnable synchronously on the UI thread, so this can
            // be called from a worker thread.
            if (uCSimilarityPanel1.toData != null)
            {
                this.Dispatcher.Invoke(new SetButtonEnabledDelegate(this.SetButtonEnable), true);
            }
            else
            {
                this.Dispatcher.Invoke(new SetButtonEnabledDelegate(this.SetButtonEnable), false);
            }
        }
        #endregion

        #region 検索キャンセルボタン（ISearchCancel）
        /// <summary>
        /// 検索キャンセル処理
        /// </summary>
        public bool ExecCancel()
        {
            // Any exception, including one raised by the cross-thread exception check, is rethrown
            // wrapped in FaceMatchingException, so true means both posts were sent without
            // throwing.
            try
            {
                // FMユニット情報の取得
                FMUnit fmUnit = this.uCCameraTreeView1.GetSelectedFMUnit();

                // スレッド間例外チェック
                BetweenThreadVariable.CheckException();

                // Jsonパラメーター
                JsonUtil jsonUtil = new JsonUtil();
                // The body carries only authentication data.
                string jsonParam = jsonUtil.CreateJsonOnlyAuth();

                string cancelUrl = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_CANCEL_CROSS_SEARCH,
                                                              fmUnit.IPAddr,
                                                              fmUnit.Port);
                // The cancel URL gets two posts, first with an empty body and then with the auth
                // JSON. Neither response header is examined.
                jsonUtil.PostJson(cancelUrl, string.Empty, new InterfaceHeader());
                jsonUtil.PostJson(cancelUrl, jsonParam, new InterfaceHeader());
            }
            catch (Exception exc)
            {
                throw new FaceMatchingException(exc);
            }

            return true;
        }
        #endregion

        #region 検索キャンセルボタン（ISearchCancel）
        /// <summary>
        /// 検索キャンセル完了処理
        /// </summary>
        public void CompleteCancel()
        {
            // After a cancel, the buttons are disabled whatever results exist.
            this.Dispatcher.Invoke(new SetButtonEnabledDelegate(this.SetButtonEnable), false);
        }
        #endregion

        private void SetMyFMUnitName(string FMName)
        {
            // Sets the label directly, so this must run on the UI thread. The parameter check
            // calls it on errors to show the unit name with a prefix.
            this.lblFMName.Content = FMName;
        }
    }
}
