/*
 * Lets an operator choose a still face image and launches a separate person-registration
 * executable with a command line that describes that image, the configured servers, the display
 * settings and the face geometry. ShowDialog builds the command line from XmlConfig servers, the
 * shared detail-option string, screenClass, personData and the eye and face-rectangle properties,
 * then starts the process through CommonUtil.StartPersonRegist. What happens after a successful
 * start depends on screenClass: modes 0 and 3 start a static timer that later deletes the
 * temporary image file, while modes 1 and 2 may read back a result. Callers set uri or imgSrc,
 * screenClass, personData and the geometry properties before calling ShowDialog. The browse button
 * and the drop handler feed a chosen file path to setRegistFaceImage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Reflection;
using Genetec.Sdk;
using Genetec.Sdk.Media;
using System.ComponentModel;
using Lorvolin.FaceMatching.Properties;
using Lorvolin.FaceMatching.Utilitys;
using Rectangle = System.Drawing.Rectangle;
using Image = System.Windows.Controls.Image;
using ASM970.control.GUI.FMPanel.AreaRegist;
using A9EKM_SME_XT02;


namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCRegistFaceImage.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        private int dataCnt = 0;
        private bool s_flg = false;

        /// <summary>
        /// OpenFileDialog filter in "description|patterns" form, so the dialog lists only jpg, png
        /// and bmp files.
        /// </summary>
        private const string FileExt = "Images(*.jpg;*.png;*.bmp)|*.jpg;*.png;*.bmp";

        private ImageSource[] images = null;                                                   // 画像リスト
        private Border[] borders = null;
        private Image[] registListImages = null;                                                // 登録リスト画像リスト
        private Border[] registListBorders = null;
        private BitmapImage[] initRegImage = null;
        private string[] rtAlarmMatchingInfoId = null;                                          // rt_alarm_matching_info_id
        private string[] orgRtAlarmMatchingInfoId = null;                                       // rt_alarm_matching_info_id
        /// <summary>
        /// ShowDialog reads the registration result back only when this equals 1.
        /// </summary>
        public int resOpe { get; set; }                                                         // 結果ナシ/OKボタン

        private const int MinPictureNum = 5;

        public ImageSource reSource { set; get; }
        /// <summary>
        /// ShowDialog branches on this value: 0 and 3 send a source image and start the cleanup
        /// timer, 0 and 1 request a result file, and 2 and 3 forward the matching id from
        /// personData.
        /// </summary>
        public int screenClass { set; get; }                                                     //画面区分( 0:監視,1:シンプル登録, 2:一時閲覧, 3:詳細登録)
        public ImageSource imgSrc { set; get; }
        private const int MCT_MAX_DETECT_NUM = 256;
        public int registFaces = 0;
        private int orgRegistFaces = 0;
        private bool isNewFaceAdd = false;
        private int registListSelectedIndex = -1;
        private int pictureListIndex = -1;
        private Lorvolin.Bus.Asx.FW.Common.CMultiCameraTrackingAsm _multiCameraTracking;
        private const int FACE_LIST_SIZE = 88;
        private const int FACE_REGIST_SIZE = 88;       
        private int mainFaceIndex = 0;
        private int orgMainFaceIndex = 0;
        private string matchingListId = null;
        private List<string> ComboItems = new List<string>();
        private int categoryIndex = 0;
        private ContextMenu cmenu = null;
        private MenuItem item1 = null;
        private MenuItem item2 = null;
        private ContextMenu cmenuNewFace = null;
        private MenuItem itemNewFace = null;
        private MenuItem item3 = null;
        private MenuItem itemNew3 = null;
        public int totalFaces = 0;

        private bool _defaultDispFlg = false;

        private string ageTextBoxText = string.Empty;

        private Utilitys.RegEye[] eye;
        private Utilitys.RegEye[] orgEye;
        /// <summary>
        /// Raises PropertyChanged on every assignment, including one that sets the same value
        /// again.
        /// </summary>
        public int ComboSelectIndex
        {
            get { return _comboSelectIndex; }
            set
            {
                _comboSelectIndex = value;
                OnPropertyChanged("ComboSelectIndex");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a listener removed after the null check
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private int _comboSelectIndex; 
#region 2016-0329 説明に別ウィンドウを必要とする処理の終了を待つ
        /// <summary>
        /// Static, so every instance shares one timer reference; ShowDialog overwrites it and
        /// proceeEndWait stops and clears it.
        /// </summary>
        private static DispatcherTimer timerProcessEndWait;
#endregion
#region 2016-03-16 顔画像なしで保存するときの前準備
        // 一時ファイル名
        private const string imageFileName = "temp.bmp";
        /// <summary>
        /// Name passed with -o; in mode 1 ShowDialog reads this name from the current working
        /// directory and then deletes it.
        /// </summary>
        private const string resultFileName = "result.txt";
#endregion
#region 2016-04-12 Scenario25 RT照合結果一時保存機能の追加
        private int _rtFinalMatchingInfoId;
#endregion

        #region メンバー変数
        public PersonData personData { set; get; }
        public bool evaluation { set; get; }                    //画質評価するしない

        /// <summary>
        /// These six coordinates are sent with -e only when right_x is non-empty; the other five
        /// are formatted as they are, so a null one becomes an empty field.
        /// </summary>
        public string right_x { get; set; }                     //右目X座標
        public string right_y { get; set; }                     //右目Y座標
        public string left_x { get; set; }                      //左器X座標
        public string left_y { get; set; }                      //左目Y座標
        public string upper_lip_x { get; set; }                 //上唇X座標
        public string upper_lip_y { get; set; }                 //上唇Y座標
        /// <summary>
        /// The face rectangle is always sent with -r, so unset values go out as 0.
        /// </summary>
        public int facePos_x { get; set; }                      //登録プロセス内で使用の顔矩形座標
        public int facePos_y { get; set; }                      //登録プロセス内で使用の顔矩形座標
        public int facePos_w { get; set; }                      //登録プロセス内で使用の顔矩形幅
        public int facePos_h { get; set; }                      //登録プロセス内で使用の顔矩形高さ

        #endregion

        public string uri { get; set; }

        #region 2015-10-02 カメラキャプチャ画像をプロセス間で受渡する機能の中止
        /// <summary>
        /// The browse button and the drop handler both reset this flag to false before loading a
        /// new image.
        /// </summary>
        public void SetFlg(bool flg)
        {
            s_flg = flg;
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// ShowDialog relies on these defaults: no uri means the image comes from imgSrc, and
        /// bRegistProcessExitWait true means it keeps processing after the process starts.
        /// </summary>
        public UCRegistFaceImage()
        {
            InitializeComponent();
            uri = null;
            bFaceSelectList = false;
            bRegistProcessExitWait = true;
        }
        #endregion

        #region 2015-11-02 シナリオ3
        public bool bFaceSelectList = false;
        #endregion
        #region 2016-0329 説明に別ウィンドウを必要とする処理の終了を待つ
        // プロセス終了後以外の判定で使用している
        public bool bRegistProcessExitWait = true;
        #endregion

        #region ShowDialog
        /// <summary>
        /// Builds the option string one flag at a time, starts the registration process, and on
        /// failure shows an error dialog. On success it either returns, starts the cleanup timer,
        /// or (in modes 1 and 2 with resOpe 1) reloads person details.
        /// </summary>
        public void ShowDialog()
        {
            string argument = null;

            String ipaddrs = null;
            String port = null;
            String passs = null;
            string node = null;

            // Servers are joined by commas into parallel lists; with two servers holding addresses
            // A and B on ports 5000 and 5001 this gives "-a A,B -p 5000,5001". The separator is
            // added only after the first server has set ipaddrs.
            List<XmlConfig.ServerInfo> Servers = XmlConfig.GetAllServer();
            foreach (XmlConfig.ServerInfo serve in Servers)
            {
              if(ipaddrs!=null)
              {
                  ipaddrs += ",";
                  port += ",";
                  passs += ",";
              }
              ipaddrs += serve.IpAddr;
              port += serve.Port;

              string sKey = string.Empty;
              // sKey is refilled for each server and passed as the second argument to
              // CryptgraphyAES.Encrypt together with that server's EncryptionKey; each encrypted
              // value becomes one entry of the -k list.
              A9EKM_SME_XT02.AE9K.selpc(1, ref sKey);

              passs += CryptgraphyAES.Encrypt(serve.EncryptionKey, sKey);

              if (serve.FMNodeList != null)
              {
                    // A node matches when the host of uri equals an FMNodeList entry that differs
                    // from the server's own address. For server "s1" and uri host "n1" this gives
                    // "{s1,n1}". The break leaves only the inner loop, so a match on a later
                    // server replaces an earlier one.
                    if (uri != null)
                    {
                        var uri_order = new Uri(uri);
                        foreach (var clu in serve.FMNodeList)
                        {
                            if (clu == uri_order.Host)
                            {
                                if (serve.IpAddr != clu)
                                {
                                    node = "{" + serve.IpAddr + "," + clu+"}";
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The result has the shape "-a list -p list [-k list] [-n {addr,node}]", and the
            // remaining options are appended after it.
            argument = "-a " + ipaddrs;
            argument += " -p " + port;
            if (!String.IsNullOrEmpty(passs))
            {
                argument += " -k " + passs;
            }
            if (!String.IsNullOrEmpty(node))
            {
                argument += " -n " + node;
            }
       

            #region 詳細登録から顔登録時は詳細設定画面から取得した値を再登録プロセスに渡す
            // processDetailOption is static and built only while it is still null, so later calls
            // in the process reuse the first string even if the settings change.
            if (processDetailOption == null) setRegistProcessDetailOption();
            argument += " -d " + processDetailOption;
            #endregion
            // Modes 0 and 3 send the image either as a uri or as a bitmap file. When uri is null,
            // imgSrc must be a BitmapSource for BitmapFrame.Create to succeed.
            if (screenClass == 0 || screenClass == 3)
            {
                if (bFaceSelectList) argument += " -t";
                if (uri != null)
                {
                    argument += " -u " + uri;
                }
                else
                {
                    // 元画像のsourceを保存
                    var ms = new MemoryStream();
                    var bbe = new BmpBitmapEncoder();
                    bbe.Frames.Add(BitmapFrame.Create(imgSrc as BitmapSource));
                    bbe.Save(ms);

                    // The bitmap is written to the user temp folder as temp.bmp, and the -f option
                    // carries only that file name.
                    var filepath = System.IO.Path.GetTempPath() + imageFileName;
                    var bitmap = (Bitmap)System.Drawing.Image.FromStream(ms);
                    bitmap.Save(filepath, System.Drawing.Imaging.ImageFormat.Bmp);
                    bitmap.Dispose();

                    // プロセス起動
                    argument += " -f " + imageFileName;
                }
            }
            // Only modes 0 and 1 ask the process to write a result file.
            if (screenClass == 0 || screenClass == 1)
            {
                argument += " -o " + resultFileName;
            }

            // rt_alarm_matching_info_idがある場合(監視画面復活に伴う対応2016/04/19)
            if ((screenClass == 2 || screenClass == 3) && !string.IsNullOrEmpty(personData.rt_alarm_matching_info_id))
            {
                // personData must be non-null in modes 2 and 3, because its id is read here.
                argument += " -i " + personData.rt_alarm_matching_info_id;
            }

            // The six values are sent as one comma-separated field in the order right eye, left
            // eye, upper lip, each as x then y.
            if (!String.IsNullOrEmpty(right_x))
            {
                string unitDetail = "{0},{1},{2},{3},{4},{5}";
                argument += " -e " + string.Format(unitDetail, right_x, right_y, left_x, left_y, upper_lip_x, upper_lip_y);
            }
            // Example: with x 10, y 20, width 100 and height 120 this appends " -r 10,20,100,120".
            argument += " -r " + facePos_x.ToString() + "," + facePos_y.ToString() + "," + facePos_w.ToString() + "," + facePos_h.ToString();

            if (!String.IsNullOrEmpty(CommonUtil.OperationUserName))
            {
                argument += " -x " + CommonUtil.OperationUserName; ;
            }
            // 2016/01/04 イベントを作成する機能(OLD:カテゴリーの設定なしエラー処理実装)
            // DBにアクセスするって正常に動かなくなるっぽい
            CommonUtil.SetCategoryFile();

            ////プロセス起動
            string execPath = Assembly.GetExecutingAssembly().Location;
            // processName is resolved in the folder of the running assembly, not in the current
            // directory.
            string cmdLine = Path.Combine(Path.GetDirectoryName(execPath), processName);

            // On a failed start a topmost error dialog owned by the host window is shown, and
            // after it closes CommonUtil.ForeGroundPersonRegist is called with the same command
            // line.
            if (!CommonUtil.StartPersonRegist(cmdLine, argument))
            {
                UCDialog dialog = new UCDialog();
                string message = Lorvolin.FaceMatching.Properties.Resources.STR_PERSON_REGISTRATION_ERR_EXECUTED;
                string btnName = Lorvolin.FaceMatching.Properties.Resources.STR_01_045;
                dialog.AddMessage(message, false);
                dialog.SetBtnName(btnName);
                dialog.Owner = Window.GetWindow(this);
                dialog.ExcIconVisibility(Visibility.Visible);
                dialog.Topmost = true;
                dialog.ShowDialog();
                CommonUtil.ForeGroundPersonRegist(cmdLine);
            }
            else
            {
                #region 2016-0329 説明に別ウィンドウを必要とする処理の終了を待つ

                // 登録画面はすぐ閉じるので処理は必要ない
                if (!bRegistProcessExitWait) return;

                // Modes 1 and 2 fall through to the result handling below. Every other mode starts
                // the 300 ms timer and returns, so it never reads a result.
                if (screenClass == 1 || screenClass == 2)
                {
                    // 登録画面以外はすぐ閉じないから相変わらず使って良し
                }
                else
                {
                    // Background priority lets the tick run once the dispatcher is idle, at least
                    // 300 ms after the start.
                    timerProcessEndWait = new DispatcherTimer(DispatcherPriority.Background);
                    timerProcessEndWait.Interval = new TimeSpan(0, 0, 0, 0, 300);
                    timerProcessEndWait.Tick += proceeEndWait;
                    timerProcessEndWait.Start();
                    return;
                }
                #endregion
                // In mode 1 the first line of result.txt becomes the id of a fresh PersonData,
                // replacing any earlier object. The file is then deleted before the details are
                // loaded.
                if (resOpe == 1)
                {
                    if (screenClass == 1)
                    {
                        // Relative path, so the file is looked for in the current working
                        // directory.
                        StreamReader rs = new StreamReader(resultFileName);
                        string result = rs.ReadLine();
                        personData = new PersonData();
                        personData.rt_alarm_matching_info_id = result;
                        rs.Close();
                        rs.Dispose();
                        File.Delete(resultFileName);
                    }

                    CheckConnectionServer();

                    // In mode 1 the loaded face image is saved as a temporary JPEG and its
                    // location is stored in faceImageUri.
                    initializesPersonDetail();
                    if (screenClass == 1)
                        personData.faceImageUri = SaveAsTempJpeg(personData.faceImage);
                }
         
            }

        }

        #region 2016-0329 説明に別ウィンドウを必要とする処理の終了を待つ
        /// <summary>
        /// Runs on the first tick only, because it stops and clears the static timer before
        /// deleting the file. The delete uses the bare file name, resolved against the current
        /// working directory.
        /// </summary>
        private static void proceeEndWait(object sender, EventArgs e)
        {
            timerProcessEndWait.Stop();
            timerProcessEndWait = null;

            File.Delete(imageFileName);
        }
        #endregion
        #endregion
        // 顔検出、登録画面の詳細設定値 2015-03-26
        public static void setRegistProcessDetailOption()
        {
            
            // Builds a positional comma-separated list of 22 values whose order the registration
            // process depends on: 15 fixed settings, 3 optional ones with defaults, then 4
            // certificate flags.
            processDetailOption = CommonUtil.GetAsInt("DisplayFaceMaxNum").ToString();
            processDetailOption += "," + CommonUtil.GetAsInt("FaceDetectMaxSize");
            processDetailOption += "," + CommonUtil.GetAsInt("FaceExcessRegion");
            processDetailOption += "," + CommonUtil.GetAsInt("FaceImageEvaluation");
            processDetailOption += "," + CommonUtil.GetAsInt("EyeMove");
            processDetailOption += "," + CommonUtil.GetAsInt("EyesDistance");
            processDetailOption += "," + CommonUtil.GetAsInt("JpegRegist");
            processDetailOption += "," + CommonUtil.GetAsInt("JpegQuality");
            processDetailOption += "," + CommonUtil.GetAsInt("FaceFileSaveLoad");
            // Sensitivity is stored as a float and sent scaled by 100, so 0.75 becomes "75".
            processDetailOption += "," + CommonUtil.GetAsFloat("AlarmSensitivity") * 100;
            processDetailOption += "," + CommonUtil.GetAsInt("MouseDisp");
            // When FacePosDisp is missing or empty, "0" is sent in its place, so the field count
            // never changes.
            processDetailOption += "," + (!string.IsNullOrEmpty(CommonUtil.GetAsString("FacePosDisp")) ? CommonUtil.GetAsInt("FacePosDisp").ToString() : "0");
            processDetailOption += "," + CommonUtil.GetAsInt("RegistFaceWidth");
            processDetailOption += "," + CommonUtil.GetAsInt("RegistFaceHeight");
            processDetailOption += "," + CommonUtil.GetAsInt("VaridityPeriodHours");
            #region 2016-0329 静止画照合で顔登録を起動する場合はチェックをオフにしたい
            // Defaults for absent keys: SimpleRegistSeach sends 0, SimpleRegistEvaluation falls
            // back to FaceImageEvaluation, and ShowSimpleRegistCamSetup sends 1.
            if (CommonUtil.CheckXMLInDataExist("SimpleRegistSeach"))
            {
                processDetailOption += "," + CommonUtil.GetAsInt("SimpleRegistSeach");
            }
            else
            {
                processDetailOption += ",0";
            }
            #endregion
            #region 顔画質評価の関連部（シンプル登録）
            if (CommonUtil.CheckXMLInDataExist("SimpleRegistEvaluation"))
            {
                processDetailOption += "," + CommonUtil.GetAsInt("SimpleRegistEvaluation");
            }
            else
            {
                processDetailOption += "," + CommonUtil.GetAsInt("FaceImageEvaluation");
            }

            if (CommonUtil.CheckXMLInDataExist("ShowSimpleRegistCamSetup"))
            {
                processDetailOption += "," + CommonUtil.GetAsInt("ShowSimpleRegistCamSetup");
            }
            else
            {
                processDetailOption += ",1";
            }
            #endregion

            // All four flags follow this one value, so the string always ends in ",1,1,1,1" or
            // ",0,0,0,0".
            bool IsCertValidation = CommonUtil.GetCertValidation();
            // 証明なしでオフセット許可フラグ
            if (IsCertValidation)
            {
                processDetailOption += ",1";
            }
            else
            {
                processDetailOption += ",0";
            }
            // 証明なしで類似度許可フラグ
            if (IsCertValidation)
            {
                processDetailOption += ",1";
            }
            else
            {
                processDetailOption += ",0";
            }
            // 証明なしで表示類似度上限値フラグ
            if (IsCertValidation)
            {
                processDetailOption += ",1";
            }
            else
            {
                processDetailOption += ",0";
            }
            // 証明なしの表示類似度下限値フラグ
            if (IsCertValidation)
            {
                processDetailOption += ",1";
            }
            else
            {
                processDetailOption += ",0";
            }
        }

        public void initializeWindow()
        {
        }

        #region フォルダー参照ボタン押下時の、ファイルダイアログ処理
        // フォルダー参照ボタン押下時の、ファイルダイアログ処理
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selection handler is detached while the dialog is open and reattached after
                // it closes.
                pictureList.SelectionChanged -= new SelectionChangedEventHandler(pictureList_SelectionChanged);

                var fileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    FileName = string.Empty,
                    Filter = FileExt,
                    DefaultExt = FileExt
                };
                
                // Whatever the text box holds, usually the last chosen file path, is used as the
                // dialog's starting location.
                if (dialogTB.Text != string.Empty)
                {
                    fileDialog.InitialDirectory = dialogTB.Text;
                }

                // ShowDialog returns a nullable bool, so a cancel (false) and a null both leave
                // the text box unchanged.
                if (fileDialog.ShowDialog() == true)
                {
                    dialogTB.Clear();
                    dialogTB.Text = fileDialog.FileName;
                    // Resets the flag that SetFlg sets, before the new image is handed on.
                    s_flg = false;

                    // マルチカメラ管理部に静止画を渡す
                    setRegistFaceImage(fileDialog.FileName);
                }
                pictureList.SelectionChanged += new SelectionChangedEventHandler(pictureList_SelectionChanged);
            }
            catch (Exception ex)
            {
                // Errors go to the shared handler and the routed event is marked handled, so it
                // stops bubbling.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

#endregion

        #region DragOver イベント
        // DragOver イベント
        private void textBox1_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                // ファイルがドラッグされた場合、カーソルを変更する
                if (e.Data.GetData(DataFormats.FileDrop) != null)
                {
                    // Copy is the only effect allowed, and only for file drops; any other data
                    // shows the no-drop cursor.
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                // Marking the preview event handled stops the text box's own drag handling from
                // overriding the effect set here.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        #endregion

        #region Drop イベント
        // Drop イベント
        private void textBox1_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Only the first dropped file is used, and non-file data yields null and is
                // ignored.
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null)
                {
                    // The extension check is case-insensitive, so ".JPG" passes; a file with any
                    // other extension is ignored without a message.
                    if(string.Equals(Path.GetExtension(files[0]), ".jpg", StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetExtension(files[0]), ".png", StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetExtension(files[0]), ".bmp", StringComparison.OrdinalIgnoreCase))
                    { 
	                    dialogTB.Clear();
	                    dialogTB.Text = files[0];
						s_flg = false;
	                    setRegistFaceImage(files[0]);
					}
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
#endregion
	}
}
