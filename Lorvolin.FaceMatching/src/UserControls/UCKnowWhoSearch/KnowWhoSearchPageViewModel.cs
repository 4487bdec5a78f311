/*
 * Runs a KnowWho cross search against the selected FMUnit server and returns the parsed reply for
 * the result panel. ExecProcess reads the search panel's criteria on the UI thread to build the
 * JSON request, then posts it to the server. It decrypts name, gender and group fields in place
 * when the server has an encryption key. It then gives the result panel the server's display
 * settings and copies of the search criteria and server details. A busy flag makes overlapping
 * calls return null. The global FMUnitVersion is switched to the server's version only while a
 * call runs.
 */
namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Lorvolin.FaceMatching.Utilitys;
    using Lorvolin.FaceMatching.Properties;
    using System.Data.SqlTypes;
    using Lorvolin.FaceMatching.Dialogs;
    using static Lorvolin.FaceMatching.Utilitys.BetweenThreadVariable;
    
    /// <summary>
    /// view model for KnowWho SearchPage
    /// </summary>
    public partial class KnowWhoSearchPageViewModel : NotifyPropertyChangedBase 
    {
        /// <summary>
        /// Call to know who search API
        /// </summary>
        public object ExecProcess()
        {
            object result = null;
            // A second call made while one is still running gets null at once; the flag is set
            // outside the try, so this early return leaves it set for the call already in
            // progress.
            if (_isThreading)
            {
                return null;
            }
            else
            {
                _isThreading = true;
            }
            // The version is saved before the try so that the finally block can always restore it,
            // whichever path leaves the method.
            int nPreFMUnitVersion = CommonUtil.SettingNotifyItem.FMUnitVersion;
            try
            {
                // Initialize runs before the dispatcher callback, which may write IsException and
                // Exception into this shared state; CheckException later reads that state.
                BetweenThreadVariable.Initialize();
                this.ErrorMessage = "";

                KnowWhoSearchInfo objSearchInfo = _objSearchPanel.KnowWhoSearchInfo;

                FMUnit obj = _objSelectedServer;

                // The global FMUnitVersion is switched to the selected server's version for the
                // duration of the search and restored near the end. The finally block also
                // restores it on the busy/NG return or when an exception is thrown.
                CommonUtil.SettingNotifyItem.FMUnitVersion = CommonUtil.GetServerVersion(obj.IPAddr, obj.Port);

                JsonUtil jsonUtil = new JsonUtil();
                InterfaceHeader header = new InterfaceHeader();
                string postUrl = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_PERSON_CROSS_SEARCH, obj.IPAddr, obj.Port);

                string postData = "";

                // This runs on the UI thread because it reads the search panel's bound data; its
                // exceptions are stored in BetweenThreadVariable rather than thrown, so they cross
                // back to this thread.
                Action callback = () =>
                {
                    try
                    {
                        // When every group is checked, an empty group list is sent rather than
                        // each group name.
                        List<string> checkedGroup = objSearchInfo.IsGroupAllChecked ? new List<string>() : objSearchInfo.CheckedGroup;

                        postData = jsonUtil.CreateJsonForKnowWhoSearch(
                                            "1",
                                            objSearchInfo.ID,
                                            objSearchInfo.Name1,
                                            objSearchInfo.Name2,
                                            objSearchInfo.Name3,
                                            checkedGroup,
                                            objSearchInfo.SelectedGender.SendValue,
                                            objSearchInfo.SendFace1,
                                            objSearchInfo.Face1Uri,
                                            objSearchInfo.SendFace2,
                                            objSearchInfo.Face2Uri,
                                            "",
                                            objSearchInfo.face1_x,
                                            objSearchInfo.face1_y,
                                            objSearchInfo.face1_w,
                                            objSearchInfo.face1_h,
                                            objSearchInfo.face2_x,
                                            objSearchInfo.face2_y,
                                            objSearchInfo.face2_w,
                                            objSearchInfo.face2_h
                                            );
                    }
                    catch (Exception ex)
                    {
                        // スレッド間受け渡し変数のException有無をセット
                        BetweenThreadVariable.IsException = true;
                        // スレッド間受け渡し変数のExceptionをセット
                        BetweenThreadVariable.Exception = new FaceMatchingException(ex);
                    }
                };

                // Invoke is synchronous, so postData is filled in before CheckException runs and
                // before the post below.
                this.UIDispatcher.Invoke(callback);

                // スレッド間受け渡し変数Exception有無チェック
                BetweenThreadVariable.CheckException();

                // PostJsonFaceSearch fills header, whose XStatus is checked next. The reply body
                // is turned into a dynamic object whose fields are read by name.
                dynamic data = jsonUtil.JsonToDynamicData(
                                jsonUtil.PostJsonFaceSearch(postUrl, postData, header, null));

                // BUSYまたはNG
                if (FaceMatchingConst.RES_BUSY == header.XStatus[0]
                    || FaceMatchingConst.RES_NG == header.XStatus[0])
                {
                    // This return still passes through finally, which restores the version and
                    // clears the busy flag.
                    result = new ErrResult(obj.LogicalId, header);
                    return result;
                }

                // The over-100 notice applies only to text searches, with no face image in either
                // slot. For example, data_count 250 with both SendFace values null sets
                // ErrorMessage, but the data is still processed and returned.
                if (data != null && objSearchInfo.SendFace1 == null && objSearchInfo.SendFace2 == null)
                {
                    // Calling ToString first lets int.Parse handle data_count whether it arrives
                    // as text or as a number.
                    int dataCount = int.Parse(data.data_count.ToString());
                    if (dataCount > 100)
                    {
                        ErrorMessage = string.Format(Resources.STR_09_104, "100");
                    }
                }

                // data_count may arrive as a string or as a number, so it is normalised before
                // comparing it with zero; a null reply counts as zero.
                dynamic objDataCount;
                if (data == null)
                {
                    objDataCount = 0;
                }
                else if (data.data_count is string)
                {
                    objDataCount = int.Parse(data.data_count);
                }
                else
                {
                    objDataCount = data.data_count;
                }

                // With no rows, or no reply, decryption is skipped, but the panel settings below
                // are still applied.
                if (data != null && objDataCount != 0)
                {
                    // 暗号化KEY取得
                    string encryptKey = jsonUtil.createEncryptKey(obj.EncryptionKey);

                    // Each row is changed in place, so the returned data object carries the
                    // decrypted values. A field is decrypted only when it is present and not null,
                    // and nothing is decrypted when the key is empty.
                    foreach (var tmpResult in data.sect_result)
                    {
                        // 暗号化KEYあり
                        if (!string.IsNullOrEmpty(encryptKey))
                        {
                            // 氏名1のデータあり
                            if (tmpResult.IsDefined("name1") && tmpResult.name1 != null)
                            {
                                tmpResult.name1 = CryptgraphyAES.Decrypt(tmpResult.name1, encryptKey);
                            }
                            // 氏名2のデータあり
                            if (tmpResult.IsDefined("name2") && tmpResult.name2 != null)
                            {
                                tmpResult.name2 = CryptgraphyAES.Decrypt(tmpResult.name2, encryptKey);
                            }
                            // 氏名3のデータあり
                            if (tmpResult.IsDefined("name3") && tmpResult.name3 != null)
                            {
                                tmpResult.name3 = CryptgraphyAES.Decrypt(tmpResult.name3, encryptKey);
                            }
                            // 性別のデータあり
                            if (tmpResult.IsDefined("gender") && tmpResult.gender != null)
                            {
                                tmpResult.gender = CryptgraphyAES.Decrypt(tmpResult.gender, encryptKey);
                            }
                            // グループのデータあり
                            if (tmpResult.IsDefined("group") && tmpResult.group != null)
                            {
                                tmpResult.group = CryptgraphyAES.Decrypt(tmpResult.group, encryptKey);
                            }
                        }
                    }
                }

                // Each setting is loaded for this server by type. The as casts leave a property
                // null if GetServerSetting returns some other type.
                _objResultPanel.DataSetting =
                    GetServerSetting(typeof(KnowWhoDataSetting), obj) as KnowWhoDataSetting;

                _objResultPanel.DtlSetting =
                    GetServerSetting(typeof(KnowWhoDtlDataSetting), obj) as KnowWhoDtlDataSetting;

                _objResultPanel.SearchSetting =
                    GetServerSetting(typeof(KnowWhoSearchSetting), obj) as KnowWhoSearchSetting;

                // 検索情報
                KnowWhoSearchInfo searchInfo = new KnowWhoSearchInfo();
                // The result panel gets its own KnowWhoSearchInfo rather than the search panel's
                // object. The faces sent in the request are stored as Face1 and Face2.
                searchInfo.Face1 = objSearchInfo.SendFace1;
                searchInfo.Face1Uri = objSearchInfo.Face1Uri;
                searchInfo.Face2 = objSearchInfo.SendFace2;
                searchInfo.Face2Uri = objSearchInfo.Face2Uri;
                searchInfo.Name1 = objSearchInfo.Name1;
                searchInfo.Name2 = objSearchInfo.Name2;
                searchInfo.Name3 = objSearchInfo.Name3;
                searchInfo.ID = objSearchInfo.ID;
                searchInfo.SelectedGender = objSearchInfo.SelectedGender;
                // The groups are added one by one into the new object's list instead of sharing
                // the search panel's list reference.
                for (int i = 0; i < objSearchInfo.CheckedGroup.Count(); ++i)
                {
                    searchInfo.CheckedGroup.Add(objSearchInfo.CheckedGroup[i]);
                }
                searchInfo.IsGroupAllChecked = objSearchInfo.IsGroupAllChecked;

                _objResultPanel.SearchInfo = searchInfo;

                // サーバ情報
                FMUnit serverInfo = new FMUnit();
                serverInfo.IPAddr = _objSelectedServer.IPAddr;
                serverInfo.Port = _objSelectedServer.Port;
                serverInfo.CustomFields = _objSelectedServer.CustomFields;
                serverInfo.KnowWhoServerName = _objSelectedServer.KnowWhoServerName;
                serverInfo.option = _objSelectedServer.option;
                // Child entries are added one by one, so the lists are separate but still hold the
                // same child objects.
                for (int i = 0; i < _objSelectedServer.HierarchicalChildren.Count(); ++i)
                {
                    serverInfo.HierarchicalChildren.Add(_objSelectedServer.HierarchicalChildren[i]);
                }
                serverInfo.EncryptionKey = _objSelectedServer.EncryptionKey;
                serverInfo.EncryptionSupport = _objSelectedServer.EncryptionSupport;
                serverInfo.EntityType = _objSelectedServer.EntityType;
                serverInfo.Name = _objSelectedServer.Name;
                serverInfo.Guid = _objSelectedServer.Guid;
                serverInfo.Description = _objSelectedServer.Description;
                serverInfo.LogicalId = _objSelectedServer.LogicalId;

                // Like searchInfo, this server copy is set only after the reply has been
                // processed. The busy and NG path above returns before the result panel is
                // changed.
                _objResultPanel.ServerInfo = serverInfo;

                // スレッド間受け渡し変数Exception有無チェック
                BetweenThreadVariable.CheckException();

                // バージョンを戻す
                CommonUtil.SettingNotifyItem.FMUnitVersion = nPreFMUnitVersion;

                // The reply is returned even when ErrorMessage was set above. It is null if the
                // reply could not be parsed into data.
                result = data;
            }
            catch (Exception ex)
            {
                // Any exception is rethrown wrapped in FaceMatchingException, including one raised
                // by either CheckException call.
                throw new FaceMatchingException(ex);
            }
            finally
            {
                // Restoring the version again here covers the error return and thrown exceptions.
                // Clearing the busy flag lets the next call run.
                CommonUtil.SettingNotifyItem.FMUnitVersion = nPreFMUnitVersion;
                _isThreading = false;
            }

            // A normal run returns the dynamic reply; the busy and NG case has already returned an
            // ErrResult for the server's LogicalId.
            return result;
        }
    }
}
