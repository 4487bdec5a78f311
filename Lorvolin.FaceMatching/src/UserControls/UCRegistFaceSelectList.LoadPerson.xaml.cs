/*
 * Loads one page of registered persons from the broker server and binds them, sorted by name, to
 * registerListview. It posts to the same interface twice: the first request, at offset 0, only
 * reads data_count, and the second fetches rows from an offset clamped to the last page. Each row
 * has its personal fields decrypted when a key can be derived, its sex turned into display text
 * and its area IDs resolved to names through the cached _allarea list. Each row then becomes a
 * RefferPersonData. An NG status from the interface leaves the list empty and shows a message
 * dialog, and exceptions go to ExceptionAfterProc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Lorvolin.FaceMatching.Utilitys;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FMGenetec.Sdk.Entities;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCRegistFaceSelectList.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceSelectList : ucDateTimeContain
    {
        #region Public Method

        /// <summary>
        /// page is zero-based and is turned into a row offset by multiplying by ItemCountPerPage,
        /// so page 2 with 10 per page asks for offset 20. When cond is null, the request is built
        /// with the overload that takes no conditions.
        /// </summary>
        public void LoadPerson(RegisteredImgCond cond = null, int page = 0)
        {
            // The finally block restores this saved value.
            int keepVersion = CommonUtil.SettingNotifyItem.FMUnitVersion;
            try
            {
                // Holds the rows for the page. If either request reports NG, it stays empty, and
                // an empty array is still bound, so the list is cleared.
                ArrayList personalArr = new ArrayList();

                JsonUtil json = new JsonUtil();
                XmlConfig.ServerInfo serverInfo = XmlConfig.GetBrokerNode();

                // The global FMUnitVersion is switched to the live server's version for this call
                // and put back at the end, in the finally block, also on an exception.
                CommonUtil.SettingNotifyItem.FMUnitVersion = CommonUtil.GetServerVersion(serverInfo.IpAddr, serverInfo.Port);

                String mystring = string.Empty;
                string authResult = string.Empty;
                InterfaceHeader header = null;

                bool isInterfaceError = false;

                // The area list is cached across calls. It is fetched only when the status code is
                // at least 200 and the server reports installed areas. Otherwise it stays null,
                // area names come out empty for this call, and the fetch is tried again on the
                // next call.
                if (_allarea == null)
                {
                    int nStatusCode;
                    bool installedArea;
                    CommonUtil.GetServerInfo(serverInfo.IpAddr, serverInfo.Port, out nStatusCode, out installedArea);
                    if ((200 <= nStatusCode) && installedArea)
                    {
                        _allarea = CommonUtil.GetAreaList(serverInfo.IpAddr, serverInfo.Port);
                    }
                }


                // This first request uses offset 0 and serves only to read the total count. The
                // choice between "3" and "1" is made while FMUnitVersion holds the server's
                // version.
                if (cond != null)
                {
                    if (CommonUtil.IsOverFMVer5_00())
                    {
                        mystring = json.CreateJsonForRegistFaceList("3", cond, 0);
                    }
                    else
                    {
                        mystring = json.CreateJsonForRegistFaceList("1", cond, 0);
                    }
                }
                else
                {
                    if (CommonUtil.IsOverFMVer5_00())
                    {
                        mystring = json.CreateJsonForRegistFaceList("3", 0);
                    }
                    else
                    {
                        mystring = json.CreateJsonForRegistFaceList("1", 0);
                    }
                }

                header = new InterfaceHeader();
                authResult = json.PostJson(
                   CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_IMG2, serverInfo.IpAddr, serverInfo.Port),
                   mystring,
                   header);
                // Only the first entry of XStatus is checked.
                if (FaceMatchingConst.RES_NG == header.XStatus[0])
                {
                    isInterfaceError = true;
                }

                if (!isInterfaceError)
                {
                    dynamic data = json.JsonToDynamicData(authResult);

                    // data_count may arrive as a number or as a string. A string is parsed with
                    // Int32.Parse, which throws on non-numeric text, and that exception lands in
                    // the outer catch.
                    TotalItemCount = !(data.data_count is String) ? data.data_count : Int32.Parse(data.data_count);
                }

                if (!isInterfaceError)
                {
                    // A page past the end is clamped to the start of the last page. For example,
                    // with 10 per page, 25 items and page 5, the offset becomes 20. With exactly
                    // 30 items it becomes 20, the start of the last page.
                    int pageindex = page * ItemCountPerPage;

                    // The empty branch keeps the computed offset unchanged.
                    if (pageindex < TotalItemCount)
                    {
                    }
                    else
                    {
                        // With TotalItemCount 0, this is (0 - 1) / 10 * 10. Integer division
                        // truncates toward zero, so the offset becomes 0.
                        pageindex = (TotalItemCount - 1) / ItemCountPerPage * ItemCountPerPage;
                    }
                    // The second request is always built with "1", whatever the server version,
                    // and it uses the clamped offset.
                    if (cond != null)
                    {
                        mystring = json.CreateJsonForRegistFaceList("1", cond, pageindex);
                    }
                    else
                    {
                        mystring = json.CreateJsonForRegistFaceList("1", pageindex);
                    }

                    header = new InterfaceHeader();
                    authResult = json.PostJson(
                       CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_IMG2, serverInfo.IpAddr, serverInfo.Port),
                       mystring,
                       header);

                    if (FaceMatchingConst.RES_NG == header.XStatus[0])
                    {
                        isInterfaceError = true;
                    }

                    if (!isInterfaceError)
                    {
                        dynamic data = json.JsonToDynamicData(authResult);
                        // This is the count in the page response. When it is zero, no rows are
                        // built.
                        dynamic dataCount = !(data.data_count is String) ? data.data_count : Int32.Parse(data.data_count);

                        if (data != null && dataCount != 0)
                        {
                            // When the derived key is empty, the fields are used exactly as
                            // received.
                            string encryptKey = json.createEncryptKey(serverInfo.EncryptionKey);

                            foreach (dynamic r in (IEnumerable)(data.sect_result))
                            {
                                // Each field is decrypted only when it is present and not null,
                                // and the decrypted text replaces the value on the dynamic row.
                                if (!String.IsNullOrEmpty(encryptKey))
                                {
                                    if (r.IsDefined("last_name") && r.last_name != null)
                                    {
                                        r.last_name = CryptgraphyAES.Decrypt(r.last_name, encryptKey);
                                    }

                                    if (r.IsDefined("first_name") && r.first_name != null)
                                    {
                                        r.first_name = CryptgraphyAES.Decrypt(r.first_name, encryptKey);
                                    }

                                    if (r.IsDefined("age") && r.age != null)
                                    {
                                        r.age = CryptgraphyAES.Decrypt(r.age, encryptKey);
                                    }

                                    if (r.IsDefined("sex") && r.sex != null)
                                    {
                                        r.sex = CryptgraphyAES.Decrypt(r.sex, encryptKey);
                                    }

                                    if (r.IsDefined("remarks") && r.remarks != null)
                                    {
                                        r.remarks = CryptgraphyAES.Decrypt(r.remarks, encryptKey);
                                    }
                                }

                                String gender;
                                // sex is compared after decryption. A value that matches none of
                                // the three constants gives empty gender text.
                                if (r.sex == FaceMatchingConst.MAN)
                                {
                                    gender = Properties.Resources.STR_03_013;
                                }
                                else if (r.sex == FaceMatchingConst.WOMAN)
                                {
                                    gender = Properties.Resources.STR_03_014;
                                }
                                else if (r.sex == FaceMatchingConst.UNKNOWN)
                                {
                                    gender = Properties.Resources.STR_03_015;
                                }
                                else
                                {
                                    gender = "";
                                }

                                string strBase64Image = r.registered_img_binary;
                                string areaNames = "";
                                // area_id may be a number or a string. A string that GetInt cannot
                                // read becomes -1 and is skipped. Each matching entity name is
                                // appended comma-separated, for example areas 3 and 5 give
                                // "North,South". An exception on one entry is logged, and the loop
                                // continues with the next entry.
                                if (r.IsDefined("area_group") == true)
                                {
                                    foreach (dynamic item in (IEnumerable)(r.area_group))
                                    {
                                        try
                                        {
                                            int areaID = !(item.area_id is String) ? item.area_id : CommonUtil.GetInt(item.area_id, -1);
                                            if (areaID < 0)
                                            {
                                                continue;
                                            }
                                            if (_allarea != null)
                                            {
                                                foreach (Entity entity in _allarea)
                                                {
                                                    if (entity.LogicalId == areaID)
                                                    {
                                                        if (String.IsNullOrEmpty(areaNames))
                                                        {
                                                            areaNames = entity.Name;
                                                        }
                                                        else
                                                        {
                                                            areaNames = areaNames + ',' + entity.Name;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exception)
                                        {
                                            ExceptionAfterProc.AfterProc(exception);
                                        }
                                    }
                                }

                                // registration_date is converted to local time twice, once for the
                                // formatted text and once as the value. An empty age is shown as
                                // "-" through STR_05_012. Face coordinates are null when the
                                // server omits them.
                                RefferPersonData rpd = new RefferPersonData(
                                        r.user_id,
                                        json.ConvUriToImage(strBase64Image),
                                        strBase64Image,
                                        GetFormatedDate(DateTimeUtil.ConvUTCToLocalDateTime(r.registration_date), 0),
                                        DateTimeUtil.ConvUTCToLocalDateTime(r.registration_date),
                                        r.first_name + " " + r.last_name,
                                        String.Format(Properties.Resources.STR_05_012, string.IsNullOrEmpty(r.age) ? "-" : r.age),
                                        r.age,
                                        gender,
                                        r.sex,
                                        r.remarks,
                                        r.category,
                                        areaNames,
                                        r.threshold,
                                        r.IsDefined("face_x") ? r.face_x : null,
                                        r.IsDefined("face_y") ? r.face_y : null,
                                        r.IsDefined("face_w") ? r.face_w : null,
                                        r.IsDefined("face_h") ? r.face_h : null
                                );
                                rpd.Matching = r.matching_status;
                                personalArr.Add(rpd);

                                // Stops at ItemCountPerPage rows, even when the server returns
                                // more.
                                if (personalArr.Count >= ItemCountPerPage)
                                {
                                    break;
                                }
                            }
                        }

                        data = null;
                    }
                }


                // ToArray with the element type builds a typed array. The sort then runs on a
                // clone and orders the rows by name.
                RefferPersonData[] people = (RefferPersonData[])personalArr.ToArray(typeof(RefferPersonData));

                var query = from p in (RefferPersonData[])people.Clone()
                            orderby p.name
                            select p;

                registerListview.DataContext = query.ToArray();

                // Runs after the new DataContext is set, so the date format applies to the rows
                // just bound.
                SetListDateTimeFormat();

                // The dialog opens only after binding, so the list is already empty when the
                // message appears.
                if (isInterfaceError)
                {
                    UCDialog _ucDialog = new UCDialog();
                    _ucDialog.AddMessage(Properties.Resources.STR_01_056, false);
                    _ucDialog.AddMessage(Properties.Resources.STR_01_057, false);
                    _ucDialog.SetBtnName(Properties.Resources.STR_01_045);
                    _ucDialog.ShowDialog();
                }
                people = null;
                query = null;

            }
            catch (Exception exception)
            {
                // When an exception reaches here, the list is not rebound and keeps its previous
                // contents.
                ExceptionAfterProc.AfterProc(exception);
            }
            finally
            {
                // This also runs after an exception, so the global version never stays switched to
                // the server's value.
                CommonUtil.SettingNotifyItem.FMUnitVersion = keepVersion;
            }
        }

        #endregion

    }
}
