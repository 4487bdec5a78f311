/*
 * Fetches a list of registered faces from a server on a background thread, shows them in a bound
 * list, and highlights the faces that match alarm entries handed in from outside.
 * CautionFaceSearch starts GetPerson on a worker thread, guarded by a static flag. GetPerson posts
 * a JSON request, decrypts text fields and downloads each face image. It then hands the results to
 * PersonSet on the UI thread through Dispatcher.Invoke, in the order ListStart, zero or more
 * ListAdd batches, then ListEnd. PersonSet turns each batch into CautionFace items in _fList,
 * which is bound as the list's ItemsSource, and reapplies any saved selections. SelectCautionFace
 * stores alarm entries and sets IsMatching on the items whose ID matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCFaceImageList.xaml の相互作用ロジック
    /// </summary>
    public partial class UCFaceImageList : ucDateTimeContain
    {
        private const int DISP_IMAGE_MAX_NUM = 21;                                //1ページあたり21人表示する
        /// <summary>
        /// Static, so it is shared by every instance of this control: while any instance is
        /// searching, CautionFaceSearch does nothing on all of them. It is set on the UI thread and
        /// cleared by the worker thread.
        /// </summary>
        private static bool fTheadRunning = false;
        /// <summary>
        /// Holds the CautionFace items bound to FaceImageList. It is replaced on ListStart and
        /// grown by each batch, and stays null until the first search reaches PersonSet.
        /// </summary>
        private List<CautionFace> _fList;
        /// <summary>
        /// Alarm entries kept by SelectCautionFace when isSave is true. Matching always checks this
        /// list, so highlights survive when a new search rebuilds _fList.
        /// </summary>
        private List<RTAlarmDataList> _cautionDataList = new List<RTAlarmDataList>();
        private int _maxPage = 1;
        private int _page = 1;
        private Thread threadSearch = null;
        /// <summary>
        /// Title text saved before "..." is appended, so that PersonSet can restore it at ListEnd.
        /// </summary>
        private string titleOrg;
        /// <summary>
        /// ctor
        /// </summary>
        public UCFaceImageList()
        {
            InitializeComponent();

            //タイトル文字数チェック
            int y = Encoding.GetEncoding("Shift_Jis").GetByteCount(this.Title.Text);
            // The limit is counted in Shift_JIS bytes, where full-width characters take two bytes
            // and ASCII takes one. For example, 11 full-width characters make 22 bytes, which is
            // over 20, so the font shrinks to 16.
            if (y > 20)
            {
                this.Title.FontSize = 16;
            }
        }

        #region イベント

        /// <summary>
        /// 画像イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        #region メソッド
        /// <summary>
        /// 要監視人物画像一覧検索
        /// </summary>
        public void CautionFaceSearch()
        {
            CommonUtil.Log("FaceMatchingMonitor", CommonUtil.Level.Debug, "CautionFaceSearch()");
            // A second call while a search is running is ignored rather than queued.
            if (!fTheadRunning)
            {
                //テキストの変更
                this.titleOrg = this.Title.Text;
                string newTitle = this.titleOrg + "...";
                this.Title.Text = newTitle;
                fTheadRunning = true;
                threadSearch = new Thread(GetPerson);
                // As a background thread, the worker does not keep the process alive when the
                // application exits.
                threadSearch.IsBackground = true;
                threadSearch.Start();
            }
        }
        /// <summary>
        // 要注意人物画像リスト取得
        /// </summary>
        private void GetPerson()
        {
            ArrayList tmpList = null;
            bool isErr = false;

            try
            {
                JsonUtil pJsonUtil = new JsonUtil();

                string strJson = pJsonUtil.CreateJsonForRegistFaceList("1", 0);

                // APIヘッダー生成
                InterfaceHeader intfHeader = new InterfaceHeader();
                XmlConfig.ServerInfo pServer = XmlConfig.GetBrokerNode();
                // ④注意人物顔リスト取得API
                string strRtJson = pJsonUtil.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_REGISTERED_IMG2, pServer.IpAddr, pServer.Port), strJson, intfHeader);
                // An NG status in the first response header skips all parsing. Control then falls
                // through to the ListEnd message with isErr true, which shows the error dialog.
                if (FaceMatchingConst.RES_NG == intfHeader.XStatus[0])
                {
                    isErr = true;
                }

                object[] prms;
                //ヘッダー情報（暗号化キー、要注意人物画像のIPﾎﾟｰﾄ番号）取得
                if (!isErr)
                {
                    string[] enckeyAndIpAndPort = new string[] { pServer.IpAddr, "" };

                    //描画更新
                    prms = new object[] { tmpList, isErr, ListComand.ListStart };
                    // ListStart is sent with a null list. PersonSet therefore creates a fresh
                    // _fList and clears the displayed items before any batch arrives.
                    Dispatcher.Invoke(new PersonSetDelegate(PersonSet), prms);

                    //結果をオブジェクトに読み換える。
                    dynamic pResRtInfo = pJsonUtil.JsonToDynamicData(strRtJson);
                    // data_count may arrive as a JSON string or as a number, so a string is parsed
                    // to int before it is compared with zero.
                    dynamic dataCount = pResRtInfo.data_count is string ? Int32.Parse(pResRtInfo.data_count) : pResRtInfo.data_count;
                    if (pResRtInfo != null && dataCount != 0)
                    {
                        int count = 0;
                        // Upper limit on entries with display_status "0". Count also advances for
                        // every other entry, so those entries use up the limit as well.
                        int dispMaxNum = CommonUtil.GetAsInt("DisplayFaceMaxNum");
                        WebClient webclient = new WebClient();
                        // When the derived key is empty, neither the text fields nor the image
                        // bytes are decrypted and the raw values are used.
                        String encKey = pJsonUtil.createEncryptKey(pServer.EncryptionKey);
                        foreach (var resInfoDt in pResRtInfo.sect_result)
                        {
                            //表示対象のインフォメーションは件数上限を確認して復号化する
                            if (resInfoDt.display_status == "0")
                            {
                                if (count >= dispMaxNum)
                                {
                                    break;
                                }

                                if (!String.IsNullOrEmpty(encKey))
                                {
                                    // Each field is decrypted only when it exists on the dynamic
                                    // object and is non-null, so a missing field does not throw
                                    // here.
                                    if (resInfoDt.IsDefined("last_name") && resInfoDt.last_name != null)
                                    {
                                        //復号化する
                                        resInfoDt.last_name =
                                            CryptgraphyAES.Decrypt(resInfoDt.last_name, encKey);
                                    }

                                    if (resInfoDt.IsDefined("first_name") && resInfoDt.first_name != null)
                                    {
                                        //復号化する
                                        resInfoDt.first_name =
                                            CryptgraphyAES.Decrypt(resInfoDt.first_name, encKey);
                                    }

                                    if (resInfoDt.IsDefined("age") && resInfoDt.age != null)
                                    {
                                        //復号化する
                                        resInfoDt.age = CryptgraphyAES.Decrypt(resInfoDt.age, encKey);
                                    }

                                    if (resInfoDt.IsDefined("sex") && resInfoDt.sex != null)
                                    {
                                        //復号化する
                                        resInfoDt.sex = CryptgraphyAES.Decrypt(resInfoDt.sex, encKey);
                                    }

                                    if (resInfoDt.IsDefined("remarks") && resInfoDt.remarks != null)
                                    {
                                        //復号化する
                                        resInfoDt.remarks = CryptgraphyAES.Decrypt(resInfoDt.remarks, encKey);
                                    }
                                }
                            }

                            String sex = "";
                            // The comparison runs after decryption, so for displayed entries it
                            // sees the plain value. Any value other than the three constants gives
                            // an empty string.
                            if (resInfoDt.sex == FaceMatchingConst.MAN)
                            {
                                //男性sの場合
                                sex = Properties.Resources.STR_03_013;
                            }
                            else if (resInfoDt.sex == FaceMatchingConst.WOMAN)
                            {
                                //女性sの場合
                                sex = Properties.Resources.STR_03_014;
                            }
                            else if (resInfoDt.sex == FaceMatchingConst.UNKNOWN)
                            {
                                //未定義の場合
                                sex = Properties.Resources.STR_03_015;
                            }
                            else
                            {
                                sex = "";
                            }

                            //対象person_idのImageを取得
                            String file = "";

                            // This URL is used only to build the small-image URI passed to
                            // PersonData. The full image is downloaded from registered_img_binary
                            // below.
                            String url = CommonUtil.MakeFaceUrl(pServer.IpAddr, pServer.Port, "2", resInfoDt.img_matching_id, JsonUtil.GetCheckKey(), file);
                            // 人物画像
                            BitmapImage bi = new BitmapImage();
                            MemoryStream memoryStream;
                            MemoryStream memoryStreamTmp = new MemoryStream();
                            try
                            {
                                //webclientによるダウンロード
                                memoryStream = new MemoryStream(webclient.DownloadData(resInfoDt.registered_img_binary));
                                memoryStream.Seek(0, SeekOrigin.Begin);
                                
                                // メモリストリームからImageクラスにセット（取得した際にMemoryStreamを閉じられないようBitmapCacheOption.OnLoadを設定）
                                bi.BeginInit();
                                // OnLoad makes EndInit decode the whole image at once. That is
                                // what allows both memory streams to be closed straight
                                // afterwards.
                                bi.CacheOption = BitmapCacheOption.OnLoad;
                                if (!String.IsNullOrEmpty(encKey))
                                {
                                    //復号化する
                                    memoryStreamTmp = CryptgraphyAES.Decrypt(memoryStream, encKey);
                                    byte[] binaryData = memoryStreamTmp.ToArray();
                                    bi.StreamSource = new MemoryStream(binaryData);
                                }
                                else
                                {
                                    bi.StreamSource = memoryStream;
                                }
                                
                                bi.EndInit();
                                // Freezing makes the bitmap, created on this worker thread,
                                // readable from the UI thread where PersonSet binds it.
                                bi.Freeze();
                                memoryStream.Close();
                                memoryStream = null;
                                memoryStreamTmp.Close();
                                memoryStreamTmp = null;
                            }
                            catch (Exception ex)
                            {
                                // A failed download, decryption or decode leaves the image null.
                                // The entry is still added to the list, just without a picture.
                                bi = null;
                                CommonUtil.Log("FaceMatchingMonitor", CommonUtil.Level.Debug,
                                    "CautionFaceSearch() err:" + ex.InnerException);
                            }
                            finally
                            {
                                webclient.Dispose();
                            }

                            // PersonDataオブジェクトインスタンス化
                            PersonData initData = new PersonData(resInfoDt.rt_alarm_matching_info_id, bi,
                                pJsonUtil.GetSmallImageUri(url), 
                                GetFormatedDate(DateTimeUtil.ConvUTCToLocalDateTime(resInfoDt.registration_date), 0),
                                DateTimeUtil.ConvUTCToLocalDateTime(resInfoDt.registration_date),
                                resInfoDt.first_name + " " + resInfoDt.last_name, resInfoDt.category,
                                resInfoDt.display_status, (resInfoDt.matching_status == "0"),
                                (resInfoDt.matching_status != "0"),
                                resInfoDt.threshold);
                            initData.sex = sex;
                            initData.age = resInfoDt.age;
                            initData.remarks = resInfoDt.remarks;

                            // Items are sent in batches of four. When the count before the
                            // increment is 0, 4, 8 and so on, the list gathered so far is posted
                            // as ListAdd and a new ArrayList starts. Items 1, 5 and 9 therefore
                            // each open a new batch.
                            if (count++ % 4 == 0)
                            {
                                if (count != 0)
                                {
                                    prms = new object[] { tmpList, isErr, ListComand.ListAdd };
                                    Dispatcher.Invoke(new PersonSetDelegate(PersonSet), prms);
                                }

                                tmpList = new ArrayList();
                            }

                            tmpList.Add(initData);
                        }
                    }
                }

                //描画更新
                prms = new object[] { tmpList, isErr, ListComand.ListEnd };
                // The final, possibly partial batch goes out as ListEnd. When no entries arrived,
                // tmpList is still null, and PersonSet clears the list.
                Dispatcher.Invoke(new PersonSetDelegate(PersonSet), prms);

            }
            catch (Exception ex)
            {
                CommonUtil.Log("FaceMatchingMonitor", CommonUtil.Level.Debug,
                    "CautionFaceSearch() " + "Error Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                // On any exception, a null list with isErr true is sent as ListEnd. The display is
                // cleared, the error dialog is shown and the title is restored.
                object[] prms = new object[] { null, true, ListComand.ListEnd };// 最終送信　エラーあり
                Dispatcher.Invoke(new PersonSetDelegate(PersonSet), prms);
            }

            // Dispatcher.Invoke waits for PersonSet to return, including a modal error dialog. The
            // flag therefore stays set until that dialog is closed.
            fTheadRunning = false;
        }

        /// <summary>
        /// リスト設定
        /// </summary>
        /// <param name="resList"></param>
        /// <param name="isErr"></param>
        /// <param name="cmd"></param>
        private delegate void PersonSetDelegate(ArrayList resList,bool isErr, ListComand cmd);
        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. Each call with a non-empty list appends
        /// that batch to _fList, and a null or empty list clears the display.
        /// </summary>
        private void PersonSet(ArrayList resList,bool isErr, ListComand cmd)
        {
            // Only ListStart replaces the collection. ListAdd and ListEnd append to the existing
            // one, so the items accumulate across batches.
            if (cmd == ListComand.ListStart) _fList = new List<CautionFace>();
            if ((resList != null) && (resList.Count != 0))
            {
                CommonUtil.Log("FaceMatchingMonitor", CommonUtil.Level.Debug, "autionFaceSearch() Success");
                // _fList is a plain List that raises no change events. Setting ItemsSource to null
                // and then back to the same instance makes the control re-read every item.
                FaceImageList.ItemsSource = null;
                //リストの作成
                foreach (PersonData resInfo in resList)
                {
                    CautionFace model = new CautionFace();
                    model.FaceInfo = resInfo.name;
                    model.FaceImageData = resInfo.faceImage;
                    model.Category = resInfo.category;
                    // The tooltip text is the name and the remarks on two lines.
                    model.SubInfo = resInfo.name + "\n" + resInfo.remarks;
                    model.RTImgMatchingID = resInfo.rt_alarm_matching_info_id;

                    _fList.Add(model);
                }

                FaceImageList.ItemsSource = _fList;
                // The saved alarm entries are reapplied after each batch, so newly added faces are
                // highlighted without another call from outside.
                if (_cautionDataList.Count != 0)
                {
                   SelectCautionFace(_cautionDataList.ToArray(), false);
                }
            }
            else
            {
                CommonUtil.Log("FaceMatchingMonitor", CommonUtil.Level.Debug, "CautionFaceSearch() NoData");
                // A null or empty batch, including the ListStart message and an error ListEnd,
                // leaves nothing displayed.
                this.FaceImageList.ItemsSource = null;
            }

            // エラー時、最終送信ならば、メッセージボックス
            if (cmd == ListComand.ListEnd & isErr)
            {
                var dialog = new UCDialog();
                dialog.AddMessage(Properties.Resources.STR_01_056, false);
                dialog.AddMessage(Properties.Resources.STR_01_057, false);
                dialog.SetBtnName(Properties.Resources.STR_01_045);

                dialog.ShowDialog();
            }

            // The original title comes back only on the last message, whether the search succeeded
            // or failed.
            if (cmd == ListComand.ListEnd) this.Title.Text = this.titleOrg;
        }

        /// <summary>
        /// 画像マウスDownイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void control_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// メインウィンドウから呼ばれる顔抽出イベント
        /// </summary>
        /// <param name="cautionData"></param>
        /// <param name="isSave"></param>
        public void SelectCautionFace(RTAlarmDataList[] cautionData, bool isSave)
        {
            CommonUtil.Log("FaceMatchingMonitor", CommonUtil.Level.Debug, "SelectCautionFace()");
            try
            {
                // The cautionData argument is used only when isSave is true. Matching always runs
                // against the stored _cautionDataList, so a call with isSave false just reapplies
                // the stored entries.
                if(isSave)
                {
                    //選択したデータを保存しておく（再検索時途切れないように）
                    foreach (var caud in cautionData)
                    {
                        _cautionDataList.Add(caud);
                    }
                }

                //マッチング表示を全てfalseにする
                foreach (var fFace in this._fList)
                {
                    // Every highlight is cleared first, so a face stays highlighted only while a
                    // stored entry still matches it.
                    fFace.IsMatching = false;
                }

                int count = 0;
                foreach (CautionFace fFace in this._fList)
                {
                    foreach (var resInfo in _cautionDataList)
                    {
                        // For example, with stored userIds {"A"} and faces with IDs "A" and "B",
                        // "A" ends up matching and "B" does not. Duplicate stored entries set the
                        // same flag again.
                        if (fFace.RTImgMatchingID == resInfo.userId)
                        {
                            fFace.IsMatching = true;
                            CommonUtil.Log("FaceMatchingMonitor", CommonUtil.Level.Debug, 
                                "SelectCautionFace() List : Caution face RtImgMatchingID = " +
                                fFace.RTImgMatchingID);
                            CommonUtil.Log("FaceMatchingMonitor", CommonUtil.Level.Debug,
                                "SelectCautionFace() List : Registerd face RtImgMatchingID = " +
                                resInfo.userId);
                        }
                    }

                    count++;
                }
            }
            catch (Exception ex)
            {
                // This includes the case where _fList is still null because no search has reached
                // PersonSet. The resulting exception is only logged.
                CommonUtil.Log("FaceMatchingMonitor", CommonUtil.Level.Debug,
                    "SelectCautionFace() " + "Error Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
            }
        }

        #endregion
#region Bind
/// <summary>
/// 要注意人物リスト取得コマンド
/// </summary>
        private enum ListComand
        {
            /// <summary>
            /// ListStart is 1, so ListEnd is 2 and ListAdd is 3.
            /// </summary>
            ListStart =1,
            ListEnd,
            ListAdd
        }

        /// <summary>
        /// 表示用人物情報
        /// </summary>
        public class CautionFace : INotifyPropertyChanged
        {
            private string _category;
            private string _tooltip;
            private string _faceInfo;
            /// <summary>
            /// The displayed image size defaults to 100 by 100 unless a setter changes it.
            /// </summary>
            private int _imageWidth = 100;
            private int _imageHeight = 100;
            private bool _isMatching = false;
            /// <summary>
            /// Empty by default. It is compared against RTAlarmDataList.userId in
            /// SelectCautionFace.
            /// </summary>
            private string _rt_img_matching_id = "";
            private BitmapImage _faceImagedata;

            /// <summary>
            /// 人物情報
            /// </summary>
            public string SubInfo
            {
                get { return _tooltip; }
                set
                {
                    _tooltip = value;
                    OnPropertyChanged(@"SubInfo");
                }
            }

            /// <summary>
            /// 人物情報
            /// </summary>
            public string Category
            {
                get { return _category; }
                set
                {
                    _category = value;
                    OnPropertyChanged(@"Category");
                }
            }

            /// <summary>
            /// 人物情報
            /// </summary>
            public string FaceInfo
            {
                get { return _faceInfo; }
                set
                {
                    _faceInfo = value;
                    OnPropertyChanged(@"FaceInfo");
                }
            }

            /// <summary>
            /// 人物情報
            /// </summary>
            public BitmapImage FaceImageData
            {
                get { return _faceImagedata; }
                set
                {
                    _faceImagedata = value;
                    OnPropertyChanged(@"FaceImageData");
                }
            }

            /// <summary>
            /// 人物情報
            /// </summary>
            public int ImageWidth
            {
                get { return _imageWidth; }
                set
                {
                    _imageWidth = value;
                    OnPropertyChanged(@"ImageWidth");
                }
            }

            /// <summary>
            /// 人物情報
            /// </summary>
            public int ImageHeight
            {
                get { return _imageHeight; }
                set
                {
                    _imageHeight = value;
                    OnPropertyChanged(@"ImageHeight");
                }
            }

            /// <summary>
            /// 人物情報
            /// </summary>
            public bool IsMatching
            {
                get { return _isMatching; }
                set
                {
                    _isMatching = value;
                    OnPropertyChanged(@"IsMatching");
                }
            }
            /// <summary>
            /// Face画像マッチングID
            /// </summary>
            public string RTImgMatchingID
            {
                get { return _rt_img_matching_id; }
                set
                {
                    _rt_img_matching_id = value;
                    OnPropertyChanged(@"RTImgMatchingID");
                }
            }

            /// <summary>
            /// INotifyPropertyChanged.PropertyChangedイベント
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// PropertyChangedイベントを発生させる
            /// </summary>
            /// <param name="name">プロパティ名</param>
            protected void OnPropertyChanged(string name)
            {
                // With no subscribers the event is null, so the check avoids invoking a null
                // delegate.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }

#endregion
    }
}
