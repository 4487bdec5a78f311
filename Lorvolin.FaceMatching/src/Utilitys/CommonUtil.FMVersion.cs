/*
 * Holds shared helpers for the face-matching client. They check the server's system info, escape
 * CSV fields, map operation-mode codes to resource text, and turn FM unit version strings into
 * integers. The version predicates compare SettingNotifyItem.FMUnitVersion against those integers.
 * Error results are turned into either a modal UCDialog or a one-line message sent through the
 * onMsgDisplay event. Search and report page views are recorded in static dictionaries keyed by
 * names from getPageName, unless the registered licence key's Category is 1 or 2.
 */
using Lorvolin.FaceMatching.Pages;
using Lorvolin.FaceMatching.UserControls;
using System;
using System.Collections.Generic;
using System.Windows;
using Genetec.Sdk.Workspace;
using System.Runtime.InteropServices;
using Lorvolin.FaceMatching.Properties;
using System.Reflection;
using System.Linq;

namespace Lorvolin.FaceMatching.Utilitys
{
    public static partial class CommonUtil
    {
        #region 変数
        /// <summary>
        /// Raised by MsgDisplay with the message string as the sender and null event args, so
        /// subscribers must cast the sender to String to read the text.
        /// </summary>
        public static event EventHandler onMsgDisplay;
        #endregion

        #region 共通メソッド
        /// <summary>
        /// サーバ未登録チェック
        /// </summary>
        /// <param name="svIp"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool GetServerUnRegistered(String svIp, String port)
        {
            // Stays false on every path that fails: a non-OK status, an empty body, a missing
            // system_info, a missing key, or any exception. Only an explicit true value returns
            // true.
            bool blnReult = false;
            try
            {
                // inHeader is passed into PostJson and its XStatus is read after the call, so the
                // status check depends on PostJson filling this same instance.
                JsonUtil jsonUtil = new JsonUtil();
                InterfaceHeader inHeader = new InterfaceHeader();
                // Called before GetInterfaceUrl reads ParameterInfo.KEY2_GET_SYSTEM_INFO to build
                // the request URL.
                ParameterInfo.FixInitialize();

                dynamic json = new Codeplex.Data.DynamicJson();
                json.node_type = "0";
                json.check_key = JsonUtil.GetCheckKey();
                String jsonParam = json.ToString();

                //通信処理を実施
                String resStr = jsonUtil.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_SYSTEM_INFO, svIp, port), jsonParam, inHeader);

                // Only the first element of XStatus is compared with RES_OK; any other value ends
                // the check as "not unregistered".
                if (FaceMatchingConst.RES_OK != inHeader.XStatus[0])
                {
                    //①[Ⅲ(3)-230 FM通信エラー]
                    return blnReult;
                }

                if (!String.IsNullOrEmpty(resStr))
                {
                    dynamic jobj = Codeplex.Data.DynamicJson.Parse(resStr);

                    if (jobj.IsDefined("system_info"))
                    {
                        // Scans the key/value pairs in the system_info array; the first entry with
                        // key "unregist.detection" decides the result and ends the loop, so later
                        // duplicates are ignored.
                        foreach (dynamic dyn in jobj.system_info) {
                            if (dyn.key.ToString() == "unregist.detection")
                            {
                                // If val cannot be converted to bool, Convert.ToBoolean throws,
                                // the outer catch swallows it, and the method returns false.
                                if (Convert.ToBoolean(dyn.val))
                                {
                                    blnReult = true;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return blnReult;
        }

        /// <summary>
        /// 運用モードコードから文字列へ指定言語切替
        /// </summary>
        /// <param name="opeMode"></param>
        /// <returns></returns>
        public static String GetOpeModeString(String opeMode)
        {
            // Maps null or empty input to an empty string, the code "1" to STR_09_203, and any
            // other non-empty code to STR_09_202.
            String strRet = String.Empty;

            if (!String.IsNullOrEmpty(opeMode))
            {
                if (opeMode == "1")
                {
                    strRet = Resources.STR_09_203;
                }
                else
                {
                    strRet = Resources.STR_09_202;
                }
            }
            return strRet;
        }

        /// <summary>
        /// CSVエスケープ
        /// </summary>
        /// <param name="orgStr"></param>
        /// <returns></returns>
        public static String GetCSVEscapeString(String orgStr)
        {
            // Returns the input unchanged when it needs no quoting, so "abc" stays "abc" and an
            // empty string stays empty.
            String strRet = orgStr;
            // A null orgStr makes IndexOf throw inside NeedCSVEscape; the catch keeps strRet as
            // null, so null comes back out.
            try
            {
                if (NeedCSVEscape(orgStr))
                {
                    strRet = AddCSVEscapeString(orgStr);
                }
            }
            catch
            {
                //⑥[Ⅲ(3)-1089 適正化対応]
            }
            return strRet;
        }

        /// <summary>
        /// CSVエスケープ文字を追加(内部処理用)
        /// </summary>
        /// <param name="orgStr"></param>
        /// <returns></returns>
        private static String AddCSVEscapeString(String orgStr)
        {
            // Doubles each embedded quote, then wraps the whole value in quotes. Example: a"b
            // becomes a""b, then "a""b".
            String strRet = orgStr;
            if (orgStr.IndexOf('"') > -1)
            {
                strRet = orgStr.Replace("\"", "\"\"");
            }
            strRet = "\"" + strRet + "\"";
            return strRet;
        }

        /// <summary>
        /// エスケープ判定(内部処理用)
        /// </summary>
        /// <param name="orgStr"></param>
        /// <returns></returns>
        private static bool NeedCSVEscape(String orgStr)
        {
            // Quoting is needed for a quote, comma, CR or LF anywhere, or for a leading or
            // trailing space or tab, so that padding survives a CSV reader. Example: " x" needs
            // escaping, but "x y" does not.
            bool isRet = ((orgStr.IndexOf('"') > -1)
                || (orgStr.IndexOf(',') > -1)
                || (orgStr.IndexOf('\r') > -1)
                || (orgStr.IndexOf('\n') > -1)
                || orgStr.StartsWith(" ")
                || orgStr.StartsWith("\t")
                || orgStr.EndsWith(" ")
                || orgStr.EndsWith("\t"));
            return isRet;
        }

        /// <summary>
        /// FMバージョン文字列からFMバージョンのIntを返す
        /// </summary>
        /// <param name="strVersion"></param>
        /// <returns></returns>
        public static int GetFMVerFromVerString(string strVersion)
        {
            try
            {
                // Tests run from the newest version down to the oldest, and the first match
                // returns. Input containing several version markers therefore maps to the highest
                // one listed.
                if (strVersion.Contains(FMVER_STR_VER6_02))
                {
                    return 602;
                }
                else if (strVersion.Contains(FMVER_STR_VER6_01))
                {
                    return 601;
                }
                else if (strVersion.Contains(FMVER_STR_VER6_00))
                {
                    return FMVER_INT_VER6_00;
                }
                else if (strVersion.Contains(FMVER_STR_VER5_00))
                {
                    return FMVER_INT_VER5_00;
                }
                else if (strVersion.Contains(FMVER_STR_VER4_00))
                {
                    return FMVER_INT_VER4_00;
                }
                else if (strVersion.Contains(FMVER_STR_VER3_00))
                {
                    return 300;
                }
                else if (strVersion.Contains(FMVER_STR_VER2_02))
                {
                    return FMVER_INT_VER2_02;
                }
            }
            catch
            {
            }
            // Returned both when no marker matches and when strVersion is null, because Contains
            // then throws and the catch falls through. Unknown input is treated as 601.
            return 601;
        }

        /// <summary>
        /// FMユニットバージョンが2.00かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer2_00()
        {
            // Each predicate below reads the current unit version from
            // SettingNotifyItem.FMUnitVersion at call time, so the results follow any later change
            // to that value.
            if (SettingNotifyItem.FMUnitVersion == 200)
                return true;
            else
                return false;
        }

        /// <summary>
        /// FMユニットバージョンが2.02かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer2_02()
        {
            if (SettingNotifyItem.FMUnitVersion == FMVER_INT_VER2_02)
                return true;
            else
                return false;
        }

        /// <summary>
        /// FMユニットバージョンが3.0かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer3_00()
        {
            if (SettingNotifyItem.FMUnitVersion == 300)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 3.0以上かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsOverFMVer3_00()
        {
            // Inclusive lower bound: 300 and every higher value, including 601 and 602, return
            // true.
            if (300 <= SettingNotifyItem.FMUnitVersion)
                return true;
            else
                return false;
        }

        /// <summary>
        /// FMユニットバージョンが4.00かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer4_00()
        {
            if (SettingNotifyItem.FMUnitVersion == FMVER_INT_VER4_00)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 4.00以上かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsOverFMVer4_00()
        {
            if (FMVER_INT_VER4_00 <= SettingNotifyItem.FMUnitVersion)
                return true;
            else
                return false;
        }

        /// <summary>
        /// FMユニットバージョンが5.00かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer5_00()
        {
            if (SettingNotifyItem.FMUnitVersion == FMVER_INT_VER5_00)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 5.00以上かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsOverFMVer5_00()
        {
            if (FMVER_INT_VER5_00 <= SettingNotifyItem.FMUnitVersion)
                return true;
            else
                return false;
        }

        /// <summary>
        /// FMユニットバージョンが6.00かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer6_00()
        {
            if (SettingNotifyItem.FMUnitVersion == FMVER_INT_VER6_00)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 6.00以上かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsOverFMVer6_00()
        {
            if (FMVER_INT_VER6_00 <= SettingNotifyItem.FMUnitVersion)
                return true;
            else
                return false;
        }

        /// <summary>
        /// FMユニットバージョンが6.01かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer6_01()
        {
            if (SettingNotifyItem.FMUnitVersion == 601)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 6.01以上かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsOverFMVer6_01()
        {
            // True for 601 and 602, and for any higher value stored in FMUnitVersion.
            if (601 <= SettingNotifyItem.FMUnitVersion)
                return true;
            else
                return false;
        }

        /// <summary>
        /// FMユニットバージョンが6.02かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVer6_02()
        {
            if (SettingNotifyItem.FMUnitVersion == 602)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 6.02以上かどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsOverFMVer6_02()
        {
            if (602 <= SettingNotifyItem.FMUnitVersion)
                return true;
            else
                return false;
        }

        /// <summary>
        /// FM2.0のバージョン取得
        /// </summary>
        /// <returns></returns>
        public static int GetFMVer2_00()
        {
            return 200;
        }

        /// <summary>
        /// FMのバージョンが許容バージョンかどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsFMVerSupported()
        {
            // Only the two integers 601 and 602 count as supported. A version that
            // GetFMVerFromVerString could not recognise also maps to 601, so it passes this check.
            if (SettingNotifyItem.FMUnitVersion == 602 || SettingNotifyItem.FMUnitVersion == 601)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// リアルタイムアラームリストの画像サイズによって、テーブルの行高さを取得(行高さを取得)
        /// </summary>
        /// <returns></returns>
        public static double GetRTAlarmListImageSize(bool isRTAlarm)
        {
            // 100 is returned when isRTAlarm is false, and also when GetAsInt throws, because the
            // assignment then never runs.
            double imgSize = 100;
            try
            {
                if (isRTAlarm)//リアルタイムアラームリストの場合は行高さをゲットする
                {
                // The integer stored under STR_REG_FACE_RTALMLIST_IMGSIZE is widened to double and
                // used as the row height.
                imgSize = GetAsInt(STR_REG_FACE_RTALMLIST_IMGSIZE);
                }
            }
            catch(Exception ex){ ExceptionAfterProc.AfterProc(ex); }

            return imgSize;
        }

        /// <summary>
        /// 公開メッソド
        /// ダイアログ表示
        /// </summary>
        /// <param name="eResult"></param>
        /// <param name="ownr"></param>
        public static void ShowErrorDialog(ErrResult eResult,Window ownr = null)
        {
            try
            {
                String firstMes = String.Empty;
                String secondMes = String.Empty;
                String btnMes = String.Empty;

                // Picks a first line, a second line and a button label from the error kind. A
                // dialog appears only if the button label and at least one line end up non-empty,
                // so unhandled status codes show nothing.
                if (eResult.IsASF900Error)
                {
                    if (eResult.XStatus == FaceMatchingConst.RES_NG)
                    {
                        // Example: an RES_NG status with an empty XErrorCode shows STR_01_056
                        // above STR_01_057.
                        if (String.IsNullOrEmpty(eResult.XErrorCode))
                        {
                            // エラーコードが無い場合
                            firstMes = Resources.STR_01_056;
                            secondMes = Resources.STR_01_057;
                            btnMes = Resources.STR_01_045;
                        }
                        else
                        {
                            // エラーコードがある場合
                            firstMes = Resources.STR_01_086;
                            // The resource text is used as a format string: {0} receives XStatus
                            // and {1} receives XErrorCode.
                            firstMes = String.Format(firstMes, eResult.XStatus, eResult.XErrorCode);

                            secondMes = Resources.STR_01_057;
                            // An authentication-key error replaces the generic second line, but
                            // the certificate checks below can overwrite it again.
                            if (eResult.IsXErrAuth)
                            {
                                //認証キーエラーの場合
                                secondMes = Resources.STR_01_087;
                            }

                            //証明書エラーもある場合
                            if (eResult.IsCertificateError)
                            {
                                // The certificate flags are checked in the order general, expired
                                // date, then name mismatch. The first flag that is set clears the
                                // first line and leaves only its own certificate message.
                                firstMes = String.Empty;
                                secondMes = Resources.STR_FAILED_FOR_RESULT_CERTIFICATE;
                            }
                            else if (eResult.IsExpiredDate)
                            {
                                firstMes = String.Empty;
                                secondMes = Resources.STR_FAILED_FOR_RESULT_CERTIFICATE_EXPIRED_DATE;
                            }
                            else if (eResult.IsNameMismatch)
                            {
                                firstMes = String.Empty;
                                secondMes = Resources.STR_FAILED_FOR_RESULT_CERTIFICATE_NAME_MISMATCH;
                            }


                            btnMes = Resources.STR_01_045;
                        }
                    }

                    else if (eResult.XStatus == FaceMatchingConst.RES_BUSY)
                    {
                        firstMes = Resources.STR_01_088;
                        // Busy responses use the same {0}/{1} formatting as the NG case, with
                        // STR_01_044 as the default second line.
                        firstMes = String.Format(firstMes, eResult.XStatus, eResult.XErrorCode);

                        secondMes = Resources.STR_01_044;
                        if (eResult.IsXErrAuth)
                        {
                            //認証キーエラーの場合
                            secondMes = Resources.STR_01_087;
                        }

                        btnMes = Resources.STR_01_045;
                    }
                }
                else if (eResult.IsOtherError)
                {/*鍵最大登録Error処理*/
                    if (eResult.OtherErrCode == FaceMatchingConst.REG_MAX_CHK_ERROR)
                    {
                        //最大登録明細数エラーの場合
                        firstMes = Resources.STR_01_056;
                        secondMes = Resources.STR_01_057;
                        btnMes = Resources.STR_01_045;
                    }
                    else if (eResult.OtherErrCode == FaceMatchingConst.REG_MAX_CHK_OVER)
                    {
                        // The limit text is formatted with the value returned by MaxRegist().
                        firstMes = String.Format(Resources.STR_04_014, MaxRegist());
                        secondMes = Resources.STR_04_015;
                        btnMes = Resources.STR_01_045;
                    }//鍵最大登録Error処理_確認中警告
                    else if (eResult.OtherErrCode == FaceMatchingConst.REG_FACE_PARAM_CHK_ERROR)
                    {/*判定パラメータ確認中*/
                        // A WarnKind of "1" formats the warning description into the first line;
                        // any other kind shows the fixed STR_FACE_SEARCH_ERROR_002. This branch
                        // sets no second line.
                        if (eResult.WarnKind == "1"){
                            firstMes = String.Format(Resources.STR_FACE_SEARCH_ERROR_001, eResult.WarnDescription);
                        } else {
                            firstMes = (Resources.STR_FACE_SEARCH_ERROR_002);
                        }
                        btnMes = Resources.STR_01_045;
                    }
                }
                // Without a button label no dialog is built, even when message text exists.
                if ((!String.IsNullOrEmpty(firstMes) || !String.IsNullOrEmpty(secondMes)) && !String.IsNullOrEmpty(btnMes))
                {
                    UCDialog dialog = new UCDialog();
                    if (!String.IsNullOrEmpty(firstMes))
                    {
                        dialog.AddMessage(firstMes, false);
                    }
                    if (!String.IsNullOrEmpty(secondMes))
                    {
                        dialog.AddMessage(secondMes, false);
                    }
                    dialog.SetBtnName(btnMes);
                    if (ownr != null)
                    {
                        // Setting Owner is optional; without an owner the dialog is shown
                        // unparented.
                        dialog.Owner = ownr;
                    }
                    dialog.ExcIconVisibility(Visibility.Visible);
                    // ShowDialog is modal, so the caller waits here until the user closes the
                    // dialog.
                    dialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or showing the dialog is only traced, so callers
                // never see a failure from this method.
                System.Diagnostics.Trace.WriteLine("CommonUtil.ShowErrorDialog():" + ex.Message);
            }
        }



        /// <summary>
        /// Builds the same NG and busy messages as ShowErrorDialog but joins them into one line for
        /// the operator, and raises onMsgDisplay instead of opening a dialog. Results that are not
        /// ASF900 errors produce no event.
        /// </summary>
        public static void MsgDisplayToOpe(ErrResult eResult)
        {
            // Holds the unit-number prefix first. The error text is then put in front of it,
            // separated by a space.
            String msgMes = String.Empty;

            try
            {
                if (eResult.IsASF900Error)
                {
                    if (eResult.XStatus == FaceMatchingConst.RES_NG)
                    {
                        #region FMユニット番号表示
                        // Example: with FMUnitNumber 3, msgMes becomes STR_01_089 formatted with
                        // 3. A value of 0 or less leaves it empty, so the final text ends with a
                        // trailing space.
                        if (eResult.FMUnitNumber > 0)
                        {
                            msgMes = Resources.STR_01_089;
                            msgMes = String.Format(msgMes, eResult.FMUnitNumber);
                        }
                        #endregion

                        if (String.IsNullOrEmpty(eResult.XErrorCode))
                        {
                            // エラーコードが無い場合
                            msgMes = Resources.STR_01_056 + " " + msgMes;
                        }
                        else
                        {
                            // エラーコードがある場合
                            String strTmp = Resources.STR_01_086;
                            // The authentication-key text is appended to the formatted status text
                            // instead of replacing it, unlike in ShowErrorDialog.
                            strTmp = String.Format(strTmp, eResult.XStatus, eResult.XErrorCode);
                            if (eResult.IsXErrAuth)
                            {
                                //認証キーエラーの場合
                                strTmp += Resources.STR_01_087;
                            }
                            msgMes = strTmp + " " + msgMes;
                        }
                    }
                    else if (eResult.XStatus == FaceMatchingConst.RES_BUSY)
                    {
                        // msgMes is still empty on this branch, so the busy message never carries
                        // a unit number.
                        String strTmp = Resources.STR_01_088;
                        strTmp = String.Format(strTmp, eResult.XStatus, eResult.XErrorCode);
                        if (eResult.IsXErrAuth)
                        {
                            //認証キーエラーの場合
                            strTmp += Resources.STR_01_087;
                        }
                        msgMes = strTmp + " " + msgMes;
                    }
                }

                // An empty message, for example from an unhandled status, raises no event.
                // Exceptions are swallowed, so a failing subscriber is silent.
                if (!String.IsNullOrEmpty(msgMes))
                {
                    MsgDisplay(msgMes);
                }
            }
            catch
            {
            }
            
        }


        /// <summary>
        /// イベントを発火
        /// </summary>
        /// <param name="strMes"></param>
        private static void MsgDisplay(String strMes)
        {
            // The null check prevents a NullReferenceException when no handler is attached; in
            // that case the message is dropped.
            if (null != onMsgDisplay)
            {
                onMsgDisplay(strMes, null);
            }
        }

        /// <summary>
        /// パゲイム取得
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public static String getPageName(String pageName)
        {
            // The name has seconds resolution. Example: "Search" at 2:30:05 pm yields "Search_"
            // followed by the date and 143005, so two calls with the same prefix in the same
            // second give equal names.
            String strTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            return pageName + "_" + strTime;
        }

        /// <summary>
        /// 追加view
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="view"></param>
        /// <param name="work"></param>
        public static void setFaceMatchingEventSearchPageView(String pageName, FaceMatchingEventSearchPageView view, Workspace work)
        {
            // When the registered key's Category is 1 or 2, the view is not recorded and the
            // method returns before touching the dictionary.
            RegistKeyInfoMain _registKeyInfoM = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;
            if (_registKeyInfoM.Category == 1 ||
                _registKeyInfoM.Category == 2)
            {
                return;
            }

            // The dictionary is created lazily on the first view that passes the category check.
            if (_fmViewList == null)
            {
                _fmViewList = new Dictionary<string, FaceMatchingEventSearchPageView>();
            }

            // Dictionary.Add throws ArgumentException if pageName is already a key, and the
            // exception reaches the caller because this method has no catch.
            _fmViewList.Add(pageName, view);
        }

        /// <summary>
        /// 追加view
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="view"></param>
        /// <param name="work"></param>
        public static void setFaceDetectionSearchPageView(String pageName, FaceDetectionSearchPageView view, Workspace work)
        {
            // Same category guard and lazy creation as the event search view, applied to the
            // face-detection views in _fdViewList.
            RegistKeyInfoMain _registKeyInfoM = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;
            if (_registKeyInfoM.Category == 1 ||
                _registKeyInfoM.Category == 2)
            {
                return;
            }

            if (_fdViewList == null)
            {
                _fdViewList = new Dictionary<string, FaceDetectionSearchPageView>();
            }
            // Throws ArgumentException for a page name that is already recorded.
            _fdViewList.Add(pageName, view);
        }

        /// <summary>
        /// 追加view
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="view"></param>
        /// <param name="work"></param>
        public static void setAgeReportPageView(String pageName, AgeReportPageView view, Workspace work)
        {
            // Same category guard and lazy creation, applied to the age-report views in
            // _arViewList.
            RegistKeyInfoMain _registKeyInfoM = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;
            if (_registKeyInfoM.Category == 1 ||
                _registKeyInfoM.Category == 2)
            {
                return;
            }

            if (_arViewList == null)
            {
                _arViewList = new Dictionary<string, AgeReportPageView>();
            }

            // Throws ArgumentException for a page name that is already recorded.
            _arViewList.Add(pageName, view);
        }

        /// <summary>
        /// 追加view
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="view"></param>
        /// <param name="work"></param>
        public static void setKnowWhoSearchPageView(String pageName, KnowWhoSearchPageView view, Workspace work)
        {
            // Same category guard and lazy creation, applied to the KnowWho search views in
            // _kwViewList.
            RegistKeyInfoMain _registKeyInfoM = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;
            if (_registKeyInfoM.Category == 1 ||
                _registKeyInfoM.Category == 2)
            {
                return;
            }

            if (_kwViewList == null)
            {
                _kwViewList = new Dictionary<string, KnowWhoSearchPageView>();
            }

            // Throws ArgumentException for a page name that is already recorded.
            _kwViewList.Add(pageName, view);
        }
        #endregion
    }
}
