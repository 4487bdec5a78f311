/*
 * Partial view model code that shows search results, cancels a cross search on the selected server
 * and loads server-side display settings. ResultDisp and ExecCancel both clear the shared
 * _isThreading flag: one when a result has been shown, the other when a search is cancelled.
 * Server calls post an auth-only JSON body to an interface URL built from the server's IP address
 * and port. Any exception is wrapped in FaceMatchingException, except in SetKnowWhoImage, which
 * handles it in place.
 */
#pragma warning disable CS1591
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static Lorvolin.FaceMatching.Utilitys.ParameterInfo;
using static Lorvolin.FaceMatching.FaceMatchingConst;
using Lorvolin.FaceMatching.Utilitys;


namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>UCKnowWhoSearchPage_VM</summary>
    public partial class KnowWhoSearchPageViewModel : NotifyPropertyChangedBase
    {
        #region "結果表示(スレッド) ResultDisp"
        public void ResultDisp(Object data)
        {
            try
            {
                try
                {
                    // BetweenThreadVariable is initialized before the result is set and checked
                    // afterwards, so anything it recorded while the panel was updated surfaces
                    // here as an exception.
                    BetweenThreadVariable.Initialize();
                    // The cast to dynamic makes SetKnowWhoResult's overload be chosen at run time
                    // from the actual type of data.
                    this._objResultPanel.SetKnowWhoResult((dynamic)data);
                    BetweenThreadVariable.CheckException();
                }
                catch (Exception e)
                {
                    throw new FaceMatchingException(e);
                }
            }
            finally
            {
                // Runs even when display fails, so the flag never stays set after an error.
                this._isThreading = false;

            }
        }
        #endregion

        #region "検索キャンセル ExecCancel"

        /// <summary>検索キャンセルを行う
        /// </summary>
        public bool ExecCancel()
        {
            try
            {
                // Cleared before the post, so it stays cleared even if the cancel request throws.
                this._isThreading = false;
                var fm = this._objSelectedServer;
                var obj = new JsonUtil();

                string json = obj.CreateJsonOnlyAuth();
                string url = CommonUtil.GetInterfaceUrl(KEY2_CANCEL_PERSON_CROSS_SEARCH, fm.IPAddr, fm.Port);
                // The response is ignored, so the method returns true whenever the post does not
                // throw.
                obj.PostJson(url, json, new InterfaceHeader());
            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }

            return true;
        }
        #endregion

        #region "画像表示 SetKnowWhoImage"
        public void SetKnowWhoImage(BitmapImage img, int opeNo, string uri, KnowWhoData data)
        {
            try
            {
                this._objSearchPanel.SetKnowWhoImage(img, opeNo, uri, data);
            }
            catch (Exception e)
            {
                // Handled here rather than rethrown, so the caller continues after a failed image
                // display.
                ExceptionAfterProc.AfterProc(e);
            }
        }
        #endregion

        #region "サーバ情報の取得 GetServerSetting"

        /// <summary>サーバ情報の所得を行う
        /// </summary>
        /// <param name="type">取得対象クラスタイプ</param>
        /// <param name="fm">取得対象サーバ情報</param>
        /// <returns>サーバのシステム設定情報</returns>
        private object GetServerSetting(Type type, FMUnit fm)
        {
            object info = null;
            foreach (var obj in fm.option)
            {
                // Only an exact runtime-type match counts, so subclasses of type are not found;
                // the first match wins, and null is returned when none matches.
                if (type.Equals(obj.GetType()))
                {
                    info = obj;
                    break;
                }
            }
            return info;
        }
        #endregion

        #region "表示情報取得 GetClientDisplayInfo"

        /// <summary>
        /// FMAサーバから表示情報を取得しクラス郡に変換する
        /// </summary>
        /// <param name="fm">FMAサーバ情報</param>
        /// <returns>サーバから取得した情報</returns> 
        private object[] GetClientDisplayInfo(FMUnit fm)
        {
            try
            {
                string json = "";
                JsonUtil obj = new JsonUtil();
                InterfaceHeader header = new InterfaceHeader();

                json = obj.CreateJsonOnlyAuth();
                var url = CommonUtil.GetInterfaceUrl(KEY2_GET_CLIENT_DISPLAY_ITEM, fm.IPAddr, fm.Port);
                dynamic info = obj.JsonToDynamicData(obj.PostJson(url, json, header));
                // The status is read from the header after PostJson. On failure a message is shown
                // and null is returned, which callers must check.
                if (RES_OK != header.XStatus[0])
                {
                    CommonUtil.MsgDisplayToOpe(new ErrResult(fm.LogicalId, header));
                    return null;
                }

                var dataSetting = new KnowWhoDataSetting(info.result_list_item);
                var searchSetting = new KnowWhoSearchSetting(info.filter_item);
                var detailSetting = new KnowWhoDtlDataSetting(info.detail_item);
                // Callers read the results by position in this order: search, data, detail.
                return new object[] { searchSetting, dataSetting, detailSetting };


            }
            catch (Exception e)
            {
                throw new FaceMatchingException(e);
            }
        }
        #endregion
    }
}
