/*
 * Sends a person-details request for the item selected in the result panel to the matching server
 * and returns the parsed response. The server info and request JSON are read on the UI thread
 * through the dispatcher, because the panel is owned by that thread. Any failure there is recorded
 * in BetweenThreadVariable and rethrown on the calling thread by CheckException. The JSON is then
 * posted, and the response status is checked. A busy or NG status yields an error result;
 * otherwise, when the server has an encryption key, the numbered fields of the response are
 * decrypted in place.
 */
using System;
using System.Windows;

using Lorvolin.FaceMatching.Utilitys;
using System.Dynamic;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// KnowWhoSearchPageViewModel
    /// </summary>
    public partial class KnowWhoSearchPageViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Both outputs start as null, so the caller gets null err unless the status check sets it.
        /// </summary>
        private void SendPersonDetails(out dynamic data, out ErrResult err)
        {
            // データを初期化する
            data = null;

            err = null;

            try
            {
                string json = "";
                FMUnit fm = null;
                JsonUtil ju = new JsonUtil();
                InterfaceHeader ih = new InterfaceHeader();
                // The lambda cannot throw across the dispatcher boundary, so it stores the
                // exception instead. If it fails, the server info stays null and the JSON stays
                // empty, but CheckException ends the method before either is used.
                Action a1 = () =>
                {
                    // Exception handling
                    try
                    {
                        fm = _objResultPanel.ServerInfo;
                        json = ju.CreateJsonForKnowWhoSearch_ByID(_objResultPanel.SelectedItem.ID, _objResultPanel.SelectedItem.SearchInfoId);
                    }
                    // Exception handling
                    catch (Exception e)
                    {
                        BetweenThreadVariable.IsException = true;
                        BetweenThreadVariable.Exception = new FaceMatchingException(e);
                    }
                };

                //別スレッドからUIスレッドのページを編集するために必要となる最上位項目データの取得
                UIDispatcher.Invoke(a1);
                
                // BetweenThreadExceptionの内容を見て、例外スローをするかのチェックを実施する
                // 例外がスローされる場合はこの中で例外を投げます.
                // スローされる例外はBetweenThreadVariable.ConvertToFirstExceptionで
                // 確認できます.
                BetweenThreadVariable.CheckException();
                
                // The URL is built from a fixed interface key plus the IP address and port of the
                // server read on the UI thread.
                string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_PERSON_ID_CROSS_SEARCH, fm.IPAddr, fm.Port);
                // The header object is passed to PostJson and its XStatus is read afterwards, so
                // the status check depends on what the post leaves in it.
                data = ju.JsonToDynamicData(ju.PostJson(url, json, ih));
                
                // Only the first element of XStatus is compared. On a busy or NG status the
                // ErrResult carries the server's logical ID, and the parsed data is still
                // returned, undecrypted.
                if ((FaceMatchingConst.RES_BUSY == ih.XStatus[0]) || (FaceMatchingConst.RES_NG == ih.XStatus[0]))
                {
                    err = new ErrResult(fm.LogicalId, ih);
                }
                else
                {
                    // With no encryption key configured, the response is returned exactly as
                    // parsed.
                    if (!string.IsNullOrEmpty(fm.EncryptionKey))
                    {
                        //復号鍵の生成
                        var strKey = ju.createEncryptKey(fm.EncryptionKey);

                        // A field is decrypted only if the dynamic object defines it and its value
                        // is not null, so a response that lacks some fields still goes through.
                        // All thirteen fields use the same key, and each decrypted value
                        // overwrites the encrypted one.
                        if (data.IsDefined("d1") && data.d1 != null)
                        {
                            data.d1 = CryptgraphyAES.Decrypt(data.d1, strKey);
                        }
                        if (data.IsDefined("d2") && data.d2 != null)
                        {
                            data.d2 = CryptgraphyAES.Decrypt(data.d2, strKey);
                        }
                        if (data.IsDefined("d3") && data.d3 != null)
                        {
                            data.d3 = CryptgraphyAES.Decrypt(data.d3, strKey);
                        }
                        if (data.IsDefined("d4") && data.d4 != null)
                        {
                            data.d4 = CryptgraphyAES.Decrypt(data.d4, strKey);
                        }
                        if (data.IsDefined("d5") && data.d5 != null)
                        {
                            data.d5 = CryptgraphyAES.Decrypt(data.d5, strKey);
                        }
                        if (data.IsDefined("d6") && data.d6 != null)
                        {
                            data.d6 = CryptgraphyAES.Decrypt(data.d6, strKey);
                        }
                        if (data.IsDefined("d7") && data.d7 != null)
                        {
                            data.d7 = CryptgraphyAES.Decrypt(data.d7, strKey);
                        }
                        if (data.IsDefined("d8") && data.d8 != null)
                        {
                            data.d8 = CryptgraphyAES.Decrypt(data.d8, strKey);
                        }
                        if (data.IsDefined("d9") && data.d9 != null)
                        {
                            data.d9 = CryptgraphyAES.Decrypt(data.d9, strKey);
                        }
                        if (data.IsDefined("d10") && data.d10 != null)
                        {
                            data.d10 = CryptgraphyAES.Decrypt(data.d10, strKey);
                        }
                        if (data.IsDefined("d11") && data.d11 != null)
                        {
                            data.d11 = CryptgraphyAES.Decrypt(data.d11, strKey);
                        }
                        if (data.IsDefined("d12") && data.d12 != null)
                        {
                            data.d12 = CryptgraphyAES.Decrypt(data.d12, strKey);
                        }
                        if (data.IsDefined("d13") && data.d13 != null)
                        {
                            data.d13 = CryptgraphyAES.Decrypt(data.d13, strKey);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is wrapped in FaceMatchingException, whether it comes from
                // CheckException, the post, parsing or decryption.
                throw new FaceMatchingException(ex);
            }
        }
    }
}
