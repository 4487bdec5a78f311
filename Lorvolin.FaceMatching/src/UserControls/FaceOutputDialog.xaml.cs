/*
 * Builds an HTML report of face search results. OutputThread runs on the UI thread: it asks for a
 * save path, checks free disk space, collects rows from the GetFaceSearchResult delegate and
 * starts WriteHTML on a worker thread. WriteHTML fills a template, either an external file beside
 * the assembly or a built-in constant, by replacing placeholder words. It downloads and, where a
 * key applies, decrypts each face image into an Image folder beside the report, then writes the
 * file once all rows are built. The worker and the Cancel button share the output paths, flags,
 * open streams and the list of written image files, and take _lockobj around them. When the worker
 * ends, its finally block runs CallbackMethod on the UI thread, which either offers to open the
 * report or deletes what was written and shows the error.
 */
namespace Lorvolin.FaceMatching.UserControls {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Text;
    using System.Linq;
    using System.Globalization;
    using System.Net;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Lorvolin.FaceMatching.Utilitys;
    using Genetec.Sdk.Entities;
    using Genetec.Sdk;
    using Genetec.Sdk.Queries;

    public partial class FaceOutputDialog : Window {
        /// <summary>
        /// Built-in report template, used when the external template file is missing and areas are
        /// disabled. Uppercase words are placeholders replaced by WriteLine and CreateResult. The
        /// START1TARGET/END1TARGET and START2TARGET/END2TARGET comment pairs enclose the one-image
        /// and two-image target cells that ImageWordChange chooses between. The part between
        /// STARTLOOP and STOPLOOP is the row template, repeated once per search result. The
        /// embedded scale script resizes every result image named Image when one of the three size
        /// buttons is pressed.
        /// </summary>
        private const string HTML_DEFAULT_15 =
            "\r\n" +
            "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\"\r\n" +
            " \"http://www.w3.org/TR/html4/strict.dtd\">\r\n" +
            "  <head>\r\n" +
            "    <meta http-equiv=\"content-type\"\r\n" +
            "        content=\"text/html; charset=UTF_8\" />\r\n" +
            "    <title>FACEREPORT_TITLE</title>\r\n" +
            "    <script language=\"JavaScript\">\r\n" +
            "    \r\n" +
            "    function scale(size) {\r\n" +
            "\r\n" +
            "        width = size;\r\n" +
            "        height = size;\r\n" +
            "\r\n" +
            "        var elements = document.getElementsByName(\"Image\");\r\n" +
            "       \r\n" +
            "        for(var i = 0; i<elements.length;i++){\r\n" +
            "        \r\n" +
            "            elements.item(i).width = width;\r\n" +
            "            elements.item(i).height = height;\r\n" +
            "            \r\n" +
            "        }\r\n" +
            "    }\r\n" +
            "    </script>\r\n" +
            "  </head>\r\n" +
            "  <body>\r\n" +
            "    <dd>\r\n" +
            "     <p>FACEREPORT_TITLE<br>\r\n" +
            "     OUTPUTDATE_TITLE H_OUTPUTDATE</p>\r\n" +
            "     \r\n" +
            "     <p>SEARCHCONDITION_TITLE\r\n" +
            "      <table border=\"1\">\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>FACESERVERNAME_TITLE</td>\r\n" +
            "        <td>H_FACESERVERNAME</td>\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>SEARCHSTARTDATE_TITLE</td>\r\n" +
            "        <td>H_SEARCHSTARTDATE</td>\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>SEARCHENDDATE_TITLE</td>\r\n" +
            "        <td>H_SEARCHENDDATE</td>\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>TARGETCAMERANAME_TITLE</td>\r\n" +
            "        <td>H_TARGETCAMERANAME</td>\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>TARGETFACEIMAGE_TITLE</td>\r\n" +
            "        <!-- START1TARGET -->\r\n" +
            "        <td><center><img src=\"H_TARGETFACEIMAGE\"width=\"120\" height=\"120\"></center></td>\r\n" +
            "        <!-- END1TARGET -->\r\n" +
            "        <!-- START2TARGET -->\r\n" +
            "        <td>\r\n" +
            "         <img style=\"float: left;\" src=\"H_TARGETFACEIMAGE1\"width=\"120\" height=\"120\">\r\n" +
            "         <span style=\"float: left; line-height: 120px;\">&nbsp;&nbsp;Or&nbsp;&nbsp;</span>\r\n" +
            "         <img style=\"float: left;\" src=\"H_TARGETFACEIMAGE2\"width=\"120\" height=\"120\">\r\n" +
            "        </td>\r\n" +
            "        <!-- END2TARGET -->\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "         <td>SEARCHSIMILARITY_TITLE</td>\r\n" +
            "         <td>H_SEARCHSIMILARITY</td>\r\n" +
            "       </tr>\r\n" +
            "      </table>\r\n" +
            "     </p>\r\n" +
            "\r\n" +
            "     <p align=\"right\">IMAGE_SIZE_TITLE\r\n" +
            "      <button onClick=\"scale(120)\"><img src=\"BTN_MIN\" width=\"30\" height=\"30\"></button>\r\n" +
            "      <button onClick=\"scale(160)\"><img src=\"BTN_MIDDLE\" width=\"30\" height=\"30\"></button>\r\n" +
            "      <button onClick=\"scale(200)\"><img src=\"BTN_MAX\" width=\"30\" height=\"30\"></button>\r\n" +
            "     </p>\r\n" +
            "     \r\n" +
            "     <p>SEARCHRESULT_TITLE\r\n" +
            "      <table border=\"1\" id=\"tableNo\">\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>SEARCHRESULTTIME_TITLE</td>\r\n" +
            "        <td>SEARCHRESULTCAMERANAME_TITLE</td>\r\n" +
            "        <td>SEARCHFACEIMAGE_TITLE</td>\r\n" +
            "        <td>SEARCHRESULTSIMILARITY_TITLE</td>\r\n" +
            "       </tr>\r\n" +
            "       <!--STARTLOOP-->\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>H_SEARCHRESULTTIME</td>\r\n" +
            "        <td>H_SEARCHRESULTCAMERANAME</td>\r\n" +
            "        <td><center><img src=\"H_SEARCHFACEIMAGE\"width=\"120\" height=\"120\" name=\"Image\"></center></td>\r\n" +
            "        <td>H_SEARCHRESULTSIMILARITY</td>\r\n" +
            "       </tr>\r\n" +
            "       <!--STOPLOOP-->\r\n" +
            "      </table>\r\n" +
            "     </p>\r\n" +
            "    </dd>\r\n" +
            "  </body>\r\n" +
            "</html>\r\n";

        /// <summary>
        /// Area variant of the built-in template, which WriteHTML chooses when areas are enabled.
        /// It adds a target area row to the conditions table and an area column to each result row,
        /// filled from H_TARGETAREANAME and H_SEARCHRESULTAREANAME. Its markers and other
        /// placeholders match HTML_DEFAULT_15.
        /// </summary>
        private const string HTML_AREA =
            "\r\n" +
            "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\"\r\n" +
            " \"http://www.w3.org/TR/html4/strict.dtd\">\r\n" +
            "  <head>\r\n" +
            "    <meta http-equiv=\"content-type\"\r\n" +
            "        content=\"text/html; charset=UTF_8\" />\r\n" +
            "    <title>FACEREPORT_TITLE</title>\r\n" +
            "    <script language=\"JavaScript\">\r\n" +
            "    \r\n" +
            "    function scale(size) {\r\n" +
            "\r\n" +
            "        width = size;\r\n" +
            "        height = size;\r\n" +
            "\r\n" +
            "        var elements = document.getElementsByName(\"Image\");\r\n" +
            "       \r\n" +
            "        for(var i = 0; i<elements.length;i++){\r\n" +
            "        \r\n" +
            "            elements.item(i).width = width;\r\n" +
            "            elements.item(i).height = height;\r\n" +
            "            \r\n" +
            "        }\r\n" +
            "    }\r\n" +
            "    </script>\r\n" +
            "  </head>\r\n" +
            "  <body>\r\n" +
            "    <dd>\r\n" +
            "     <p>FACEREPORT_TITLE<br>\r\n" +
            "     OUTPUTDATE_TITLE H_OUTPUTDATE</p>\r\n" +
            "     \r\n" +
            "     <p>SEARCHCONDITION_TITLE\r\n" +
            "      <table border=\"1\">\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>FACESERVERNAME_TITLE</td>\r\n" +
            "        <td>H_FACESERVERNAME</td>\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>SEARCHSTARTDATE_TITLE</td>\r\n" +
            "        <td>H_SEARCHSTARTDATE</td>\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>SEARCHENDDATE_TITLE</td>\r\n" +
            "        <td>H_SEARCHENDDATE</td>\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>TARGETAREANAME_TITLE</td>\r\n" +
            "        <td>H_TARGETAREANAME</td>\r\n" +
            "       </tr>\r\n" +

            "       <tr align=\"left\">\r\n" +
            "        <td>TARGETCAMERANAME_TITLE</td>\r\n" +
            "        <td>H_TARGETCAMERANAME</td>\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>TARGETFACEIMAGE_TITLE</td>\r\n" +
            "        <!-- START1TARGET -->\r\n" +
            "        <td><center><img src=\"H_TARGETFACEIMAGE\"width=\"120\" height=\"120\"></center></td>\r\n" +
            "        <!-- END1TARGET -->\r\n" +
            "        <!-- START2TARGET -->\r\n" +
            "        <td>\r\n" +
            "         <img style=\"float: left;\" src=\"H_TARGETFACEIMAGE1\"width=\"120\" height=\"120\">\r\n" +
            "         <span style=\"float: left; line-height: 120px;\">&nbsp;&nbsp;Or&nbsp;&nbsp;</span>\r\n" +
            "         <img style=\"float: left;\" src=\"H_TARGETFACEIMAGE2\"width=\"120\" height=\"120\">\r\n" +
            "        </td>\r\n" +
            "        <!-- END2TARGET -->\r\n" +
            "       </tr>\r\n" +
            "       <tr align=\"left\">\r\n" +
            "         <td>SEARCHSIMILARITY_TITLE</td>\r\n" +
            "         <td>H_SEARCHSIMILARITY</td>\r\n" +
            "       </tr>\r\n" +
            "      </table>\r\n" +
            "     </p>\r\n" +
            "\r\n" +
            "     <p align=\"right\">IMAGE_SIZE_TITLE\r\n" +
            "      <button onClick=\"scale(120)\"><img src=\"BTN_MIN\" width=\"30\" height=\"30\"></button>\r\n" +
            "      <button onClick=\"scale(160)\"><img src=\"BTN_MIDDLE\" width=\"30\" height=\"30\"></button>\r\n" +
            "      <button onClick=\"scale(200)\"><img src=\"BTN_MAX\" width=\"30\" height=\"30\"></button>\r\n" +
            "     </p>\r\n" +
            "     \r\n" +
            "     <p>SEARCHRESULT_TITLE\r\n" +
            "      <table border=\"1\" id=\"tableNo\">\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>SEARCHRESULTTIME_TITLE</td>\r\n" +
            "        <td>SEARCHRESULTAREANAME_TITLE</td>\r\n" +
            "        <td>SEARCHRESULTCAMERANAME_TITLE</td>\r\n" +
            "        <td>SEARCHFACEIMAGE_TITLE</td>\r\n" +
            "        <td>SEARCHRESULTSIMILARITY_TITLE</td>\r\n" +
            "       </tr>\r\n" +
            "       <!--STARTLOOP-->\r\n" +
            "       <tr align=\"left\">\r\n" +
            "        <td>H_SEARCHRESULTTIME</td>\r\n" +
            "        <td>H_SEARCHRESULTAREANAME</td>\r\n" +
            "        <td>H_SEARCHRESULTCAMERANAME</td>\r\n" +
            "        <td><center><img src=\"H_SEARCHFACEIMAGE\"width=\"120\" height=\"120\" name=\"Image\"></center></td>\r\n" +
            "        <td>H_SEARCHRESULTSIMILARITY</td>\r\n" +
            "       </tr>\r\n" +
            "       <!--STOPLOOP-->\r\n" +
            "      </table>\r\n" +
            "     </p>\r\n" +
            "    </dd>\r\n" +
            "  </body>\r\n" +
            "</html>\r\n";

        /// <summary>
        /// Supplies the search results when OutputThread runs; if it is unset, no rows are
        /// collected and the report holds only its header and conditions.
        /// </summary>
        public DelegateGetFaceSearchResultEvent GetFaceSearchResult;

        /// <summary>
        /// External template looked up in an html folder beside the running assembly. WriteHTML
        /// reads it instead of the built-in constant whenever it exists, and it must still pass
        /// HTMLFormatCheck.
        /// </summary>
        private string _defaultHTMLFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\html\\FormatFaceHistory.html";
        /// <summary>
        /// Area counterpart of the template path above, paired with HTML_AREA.
        /// </summary>
        private string _AreaHTMLFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\html\\FormatFaceHistoryArea.html";
        /// <summary>
        /// Mode values for AddMessage: 1 shows the Yes/No message view and 2 the message view with
        /// only a Close button; 0, the default, is the progress view.
        /// </summary>
        private int BTN_SET_SELECT = 1;
        private int BTN_SET_CLOSE = 2;

        /// <summary>
        /// Template path and built-in fallback, picked by WriteHTML at the start of each run
        /// depending on whether areas are enabled.
        /// </summary>
        private string _HTMLFilePath = string.Empty;
        private string _HTML_DEFAULT = string.Empty;
        /// <summary>
        /// Report folder, report file and image folder for the current run. _sfd_FileOk sets the
        /// first two while the save dialog is open, OutputThread derives the image folder from
        /// them, and cleanup relies on all three.
        /// </summary>
        private string _mainFolderPath = string.Empty;
        private string _outputFilePath = string.Empty;
        private string _outputImageFolderPath = string.Empty;
        /// <summary>
        /// Both flags are reset on each run. The worker reads the cancel flag between rows, and
        /// CallbackMethod uses both flags to choose between success, error and a silent close.
        /// </summary>
        private bool _outputCancelFlag = false;
        private bool _outputFailureFlag = false;
        /// <summary>
        /// Localized failure text, shown once the user presses Yes on the error message.
        /// </summary>
        private string _errorMessage = null;
        private List<SearchResult> _resultList = new List<SearchResult>();
        /// <summary>
        /// Full paths of the files this run wrote into the image folder, both downloaded faces and
        /// saved icons. FileCloseAndDelete compares the folder contents against this list to decide
        /// how much to delete.
        /// </summary>
        private List<string> _getImagePathList = new List<string>();
        /// <summary>
        /// Cleared by ImageDownLoad whenever a download throws and the fallback image is used;
        /// reset to true at the start of each run.
        /// </summary>
        private bool _getImageFlag = true;
        /// <summary>
        /// Format for the dates in the report; OutputThread replaces it with the caller's format.
        /// </summary>
        private string _strDayFormat = "yyyy/MM/dd HH:mm:ss";
        /// <summary>
        /// Held in fields so that cancel, cleanup and Dispose can close these streams while or
        /// after the worker uses them.
        /// </summary>
        private StreamWriter _writeHTMLFile;
        private StreamReader _readHTMLFile;
        /// <summary>
        /// Set when OutputThread creates the image folder; the partial-cleanup branch of
        /// FileCloseAndDelete deletes recorded files only when it is set.
        /// </summary>
        private DirectoryInfo _imageSaveDirectory;
        private SaveFileDialog _sfd;
        /// <summary>
        /// Text buffer for AddMessage. It is cleared on each call, so it holds only the latest
        /// message.
        /// </summary>
        private StringBuilder _dialogMsg = new StringBuilder(string.Empty);
        /// <summary>
        /// This lock is shared by the worker's header step, row loop and final write, and
        /// buttonCancel_Click.
        /// </summary>
        private Object _lockobj = new Object();

        /// <summary>
        /// Used with the progress bar's dispatcher, so the worker thread never touches the control
        /// directly.
        /// </summary>
        private delegate void UpdateProgressBarDelegate(double val);

        private int _langType;

        //出力結果がない場合の画像
        private Bitmap _bitmapFailse;
        /// <summary>
        /// Fallback image that is written into the image folder and linked in place of any face
        /// image whose download fails. The name is the last segment of its resource URI.
        /// </summary>
        private string _bitmapFailseFileName;

        //picSmall.png
        private Bitmap _smallIcon;
        /// <summary>
        /// WriteLine saves these three icons into the image folder and links them from the report's
        /// image size buttons BTN_MIN, BTN_MIDDLE and BTN_MAX.
        /// </summary>
        private string _smallFileName;

        //picMiddle.png
        private Bitmap _middleIcon;
        private string _middleFileName;

        //picLarge.png
        private Bitmap _largeIcon;
        private string _largeFileName;

        /// <summary>
        /// True from the start of OutputThread until CallbackMethod runs, so callers can tell
        /// whether a report is being produced.
        /// </summary>
        private bool _outputFlag = false;
        public bool OutputFlag {
            get {
                return _outputFlag;
            }
        }

        /// <summary>
        /// The server's name heads the report, and its camera count decides whether all cameras
        /// count as selected. _sdk resolves camera entities by GUID.
        /// </summary>
        private FMUnit _server;
        private IEngine _sdk;

        /// <summary>
        /// Selected cameras as TreeInfo items, used both to list the target cameras and to look up
        /// each result's area name.
        /// </summary>
        private ArrayList _cameraList;
        private string _areaName;
        private string _cameraName;
        /// <summary>
        /// Search period as invariant-culture date strings; WriteLine overwrites them with their
        /// formatted form.
        /// </summary>
        private string _startDate;
        private string _endDate;
        /// <summary>
        /// URLs of up to two target face images; either may be null.
        /// </summary>
        private string _targetFaceImagePath1;
        private string _targetFaceImagePath2;
        private string _similarity;

        /// <summary>
        /// Worker running WriteHTML. CallbackMethod shows the dialog modally itself when this is
        /// still null.
        /// </summary>
        Thread _outputThread = null;

        /// <summary>
        /// コンストラクタ
        /// 
        /// History:2016/8/23 created
        /// </summary>
        public FaceOutputDialog() {
            //画面初期表示
            this.InitializeComponent();

            // Pack URIs for images built into the assembly. Each is decoded once here and
            // converted to a GDI+ Bitmap, so SaveBitmap can write it into each report's image
            // folder.
            string showBitmapFalseURL = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/downloadFalse.png";
            string showSmallURL = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/picSmall.png";
            string showMiddleURL = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/picMiddle.png";
            string showLargeURL = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/picLarge.png";

            _bitmapFailse = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(showBitmapFalseURL, UriKind.RelativeOrAbsolute)));
            _bitmapFailseFileName = GetFileName(showBitmapFalseURL);
            _smallIcon = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(showSmallURL, UriKind.RelativeOrAbsolute)));
            _smallFileName = GetFileName(showSmallURL);
            _middleIcon = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(showMiddleURL, UriKind.RelativeOrAbsolute)));
            _middleFileName = GetFileName(showMiddleURL);
            _largeIcon = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(showLargeURL, UriKind.RelativeOrAbsolute)));
            _largeFileName = GetFileName(showLargeURL);
        }

        /// <summary>
        /// ダイアログ文言追加
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="checkBtnSelect"></param>
        /// <param name="errorFlag"></param>
        /// <history>2016/9/9 modify</history>
        public void AddMessage(string msg, int checkBtnSelect = 0, bool errorFlag = false) {
            // Any failure while switching views is rethrown wrapped in FaceMatchingException.
            try {
                // Clearing first means the text shown is just the latest msg.
                _dialogMsg.Clear();
                if (string.Empty.Equals(_dialogMsg.ToString())) {
                    _dialogMsg.Append(msg);
                } else {
                    _dialogMsg.Append(Environment.NewLine);
                    _dialogMsg.Append(msg);
                }
                // Mode 0 is the progress view with only Cancel. Mode 1 is the message view with
                // Yes and No and an alert or browser icon chosen by errorFlag. Mode 2 is the
                // message view with only Close and the alert icon. Any other value changes nothing
                // on screen.
                switch (checkBtnSelect) {
                    case 0:
                        this.buttonCancel.Visibility = System.Windows.Visibility.Visible;
                        this.progressGrid.Visibility = System.Windows.Visibility.Visible;
                        this.buttonYes.Visibility = System.Windows.Visibility.Hidden;
                        this.buttonNo.Visibility = System.Windows.Visibility.Hidden;
                        this.buttonClose.Visibility = System.Windows.Visibility.Hidden;
                        this.massageGrid.Visibility = System.Windows.Visibility.Collapsed;
                        this.progressmessage.Text = _dialogMsg.ToString();
                        break;
                    case 1:
                        this.buttonYes.Visibility = System.Windows.Visibility.Visible;
                        this.buttonNo.Visibility = System.Windows.Visibility.Visible;
                        this.massageGrid.Visibility = System.Windows.Visibility.Visible;
                        this.buttonCancel.Visibility = System.Windows.Visibility.Hidden;
                        this.buttonClose.Visibility = System.Windows.Visibility.Hidden;
                        this.progressGrid.Visibility = System.Windows.Visibility.Collapsed;
                        this.dialogmessage.Text = _dialogMsg.ToString();
                        if (errorFlag) {
                            this.image.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/alert.png", UriKind.Relative));
                        } else {
                            this.image.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/browser.png", UriKind.Relative));
                        }
                        break;
                    case 2:
                        this.massageGrid.Visibility = System.Windows.Visibility.Visible;
                        this.buttonClose.Visibility = System.Windows.Visibility.Visible;
                        this.buttonYes.Visibility = System.Windows.Visibility.Hidden;
                        this.buttonNo.Visibility = System.Windows.Visibility.Hidden;
                        this.buttonCancel.Visibility = System.Windows.Visibility.Hidden;
                        this.progressGrid.Visibility = System.Windows.Visibility.Collapsed;
                        this.dialogmessage.Text = _dialogMsg.ToString();
                        this.image.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/alert.png", UriKind.Relative));
                        break;
                }
            } catch (Exception ex) {
                throw new FaceMatchingException(ex);
            }
        }

        /// <summary>
        /// 設定ボタン押下
        /// 
        /// Function:結果表示
        /// 
        /// History:2016/8/24 created
        /// </summary>
        ///--------------------------------------------------------------------------
        public bool OutputThread(FMUnit server, IEngine sdk, ArrayList cameraList, string cameraName, string startDate, string endDate, string targetFaceImagePath1, string targetFaceImagePath2, string similarity, string strDayFormat, int langType, string areaName, ref bool sfdInitSetFlag) {
            // Runs on the UI thread. Any exception from the dialog, the free-space check, folder
            // creation or result collection is logged and turned into a FACE001 error code. It is
            // then reported through CallbackMethod, and false is returned.
            try {
                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "OutputThread() ： 出力スレッド構築");
                // Every per-run field is reset so a reused dialog starts clean, and the progress
                // bar returns to zero.
                _mainFolderPath = string.Empty;
                _outputFilePath = string.Empty;
                _outputImageFolderPath = string.Empty;
                _outputCancelFlag = false;
                _outputFailureFlag = false;
                _getImageFlag = true;
                _outputFlag = true;
                _resultList.Clear();
                _getImagePathList.Clear();
                progressBar.Value = 0;

                DateTime dtNow = DateTime.Now;

                _server = server;
                _sdk = sdk;
                _cameraList = cameraList;
                _cameraName = cameraName;
                _startDate = startDate;
                _endDate = endDate;
                _targetFaceImagePath1 = targetFaceImagePath1;
                _targetFaceImagePath2 = targetFaceImagePath2;
                _similarity = similarity;
                _strDayFormat = strDayFormat;
                _langType = langType;
                _areaName = areaName;

                //ファイル保存ダイアログを表示
                _sfd = new SaveFileDialog();
                // The desktop is set as the starting folder only while the caller's flag is false.
                // The flag is then set through ref, so later calls leave InitialDirectory unset.
                if (!sfdInitSetFlag) {
                    _sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    sfdInitSetFlag = true;
                }
                // The default name is face_ plus a 14-digit local timestamp and the .htm
                // extension. It uses the same dtNow that WriteHTML later prints as the output
                // date.
                _sfd.FileName = "face_" + dtNow.ToString("yyyyMMddHHmmss") + ".htm";
                _sfd.Filter = @"(*.htm;*.html)|*.htm;*.html";
                // The built-in overwrite prompt is off because the file actually written lies in a
                // subfolder named after the chosen file; _sfd_FileOk checks that path itself.
                _sfd.OverwritePrompt = false;
                _sfd.FileOk += new CancelEventHandler(_sfd_FileOk);

                // _sfd_FileOk has already run when OK is returned, so _outputFilePath and
                // _mainFolderPath are set from here on.
                if (_sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    string fileName = Path.GetFileName(_sfd.FileName);

                    //空き容量判定
                    DriveInfo driveInformation = _outputFilePath.StartsWith(@"\\") ? null : new DriveInfo(_outputFilePath);
                    // Free space is measured in megabytes on the drive of the report path. A UNC
                    // path starting with two backslashes skips the check, because it uses
                    // float.MaxValue. Example: with 40 MB free, 40 ≤ 50, so the run fails with the
                    // write error before the image folder is created.
                    float availableSpace = driveInformation == null ? float.MaxValue : driveInformation.AvailableFreeSpace / 1024.0f / 1024.0f;
                    if (availableSpace <= 50) {
                        _errorMessage = Properties.Resources.STR_FILE_WRITE_ERROR;
                        _outputFailureFlag = true;
                        CallbackMethod();
                        return false;
                    }

                    // For a chosen C:\out\report.htm, _sfd_FileOk set the report path to
                    // C:\out\report\report.htm, and replacing the file name gives
                    // C:\out\report\Image. CreateDirectory also creates C:\out\report when it does
                    // not exist.
                    _outputImageFolderPath = _outputFilePath.Replace(fileName, "Image");
                    _imageSaveDirectory = Directory.CreateDirectory(_outputImageFolderPath);

                    //delegateパラメータのセット
                    if (GetFaceSearchResult != null) {
                        //パラメータの受け取り
                        ThumbnailObjectClass[] result = GetFaceSearchResult();

                        string culture = "";
                        foreach (ThumbnailObjectClass tnObj in result) {
                            SearchResult sr = new SearchResult();

                            // Shot dates arrive as invariant-culture strings. The empty culture
                            // name passed to DateTimeToString also means the invariant culture.
                            DateTime d = DateTime.Parse(tnObj.s_shot_date, System.Globalization.CultureInfo.InvariantCulture);
                            sr.DateTime = DateTimeToString(d, _strDayFormat, culture);

                            // A camera that cannot be resolved leaves the name and the area null,
                            // which the report shows as "-".
                            Camera camera = (Camera)GenetecSdkUtil.GetCameraEntity(_sdk, tnObj.keyGUID);
                            sr.CameraName = camera != null ? camera.Name : null;

                            // The area is looked up only for resolved cameras, and only when the
                            // SDK has areas enabled; otherwise AreaName stays null.
                            if (camera != null && CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK())) {
                                sr.AreaName = GetCamAreaName(camera.Guid);
                            }

                            // An empty thumbnail URL is stored as null, which CreateResult renders
                            // as a '-' cell instead of an image.
                            if ((tnObj.s_thumbnail_img_binary != null)
                                    && (!string.IsNullOrEmpty(tnObj.s_thumbnail_img_binary))) {
                                sr.DCTFaceImagePath = tnObj.s_thumbnail_img_binary;
                            } else {
                                sr.DCTFaceImagePath = null;
                            }
                            sr.Similarity = tnObj.s_degree_of_similarity;
                            _resultList.Add(sr);
                        }
                    }

                    // endOutputEvent must be assigned before Start, because WriteHTML's finally
                    // block invokes it. dtNow is passed through as the thread argument.
                    _outputThread = new System.Threading.Thread(WriteHTML);
                    endOutputEvent = new DelegateEndOutputEvent(CallbackMethod);
                    _outputThread.Start(dtNow);
                    // True means only that the worker started; success or failure arrives later
                    // through CallbackMethod.
                    return true;
                } else {
                    return false;
                }
            } catch (Exception ex) {
                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "OutputThreadException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                // The exception's type name picks a five-digit suffix; for example, an
                // ArgumentException yields (FACE00100001).
                string errorCode = GetErrorCode(ex.GetType().ToString());
                _errorMessage = Properties.Resources.STR_OTHER_ERROR + "(FACE001" + errorCode + ")";
                _outputFailureFlag = true;
                CallbackMethod();
                return false;
            }
        }
        //--------------------------------------------------------------------------

        #region 関数

        /// <summary>
        /// カメラGUIDから保持リストを参照しエリア名を返す
        /// </summary>
        /// <param name="camGuid"></param>
        /// <returns></returns>
        private string GetCamAreaName(Guid camGuid) {
            // Returns the area name of the first selected camera whose guid string equals camGuid.
            // It returns null when none matches or when the list cannot be walked.
            string areaName = null;
            try {
                // The comparison uses Guid.ToString(), the lowercase hyphenated form, so
                // TreeInfo.guid must hold that form to match.
                foreach (TreeInfo camInfo in _cameraList) {
                    if (camInfo.guid == camGuid.ToString()) {
                        areaName = camInfo.areaName;
                        break;
                    }
                }
            } catch {
            }
            return areaName;
        }

        /// <summary>
        /// HTML編集メソッド1
        /// 
        /// Function:変換
        /// 
        /// History:2016/8/26 created
        /// </summary>
        private string WriteLine(string line, DateTime date) {
            // Fills the placeholders outside the result row across the whole template text, not a
            // single line. The result-row placeholders use distinct names such as
            // H_SEARCHRESULTTIME, so they survive for CreateResult. Returns null, with the error
            // fields set, when an icon or target image cannot be written because the image folder
            // is gone.
            string changeLine = line;
            // An empty culture name gives the invariant culture for every date formatted here.
            string culture = "";
            //見出し情報
            WordChange("FACEREPORT_TITLE", Properties.Resources.STR_FACE_HTML_TITLE, ref changeLine);
            WordChange("OUTPUTDATE_TITLE", Properties.Resources.STR_OUTPUTDATE_TITLE, ref changeLine);
            WordChange("SEARCHCONDITION_TITLE", Properties.Resources.STR_SEARCHCONDITION_TITLE, ref changeLine);
            WordChange("FACESERVERNAME_TITLE", Properties.Resources.STR_FACESERVERNAME_TITLE, ref changeLine);
            WordChange("SEARCHSTARTDATE_TITLE", Properties.Resources.STR_SEARCHSTARTDATE_TITLE, ref changeLine);
            WordChange("SEARCHENDDATE_TITLE", Properties.Resources.STR_SEARCHENDDATE_TITLE, ref changeLine);

            // Area titles are replaced in the plain template as well; where the word is absent,
            // the call changes nothing.
            WordChange("TARGETAREANAME_TITLE", Properties.Resources.STR_TARGETAREANAME_TITLE, ref changeLine);

            WordChange("TARGETCAMERANAME_TITLE", Properties.Resources.STR_TARGETCAMERANAME_TITLE, ref changeLine);
            WordChange("TARGETFACEIMAGE_TITLE", Properties.Resources.STR_FACE_TARGETFACEIMAGE_TITLE, ref changeLine);
            WordChange("SEARCHSIMILARITY_TITLE", Properties.Resources.STR_FACE_SEARCHSIMILARITY_TITLE, ref changeLine);
            WordChange("SEARCHRESULT_TITLE", Properties.Resources.STR_SEARCHRESULT_TITLE, ref changeLine);
            WordChange("SEARCHRESULTTIME_TITLE", Properties.Resources.STR_SEARCHRESULTTIME_TITLE, ref changeLine);

            WordChange("SEARCHRESULTAREANAME_TITLE", Properties.Resources.STR_SEARCHRESULTAREANAME_TITLE, ref changeLine);

            WordChange("SEARCHRESULTCAMERANAME_TITLE", Properties.Resources.STR_SEARCHRESULTCAMERANAME_TITLE, ref changeLine);
            WordChange("SEARCHFACEIMAGE_TITLE", Properties.Resources.STR_FACE_SEARCHFACEIMAGE_TITLE, ref changeLine);
            WordChange("SEARCHRESULTSIMILARITY_TITLE", Properties.Resources.STR_01_016, ref changeLine);
            WordChange("IMAGE_SIZE_TITLE", Properties.Resources.STR_IMAGE_SIZE, ref changeLine);

            // Each icon is written into the image folder. Its relative path, with backslashes
            // turned into forward slashes for use as a URL, goes into the matching button.
            string smallBitmapPath = SaveBitmap(_smallIcon, _smallFileName);
            if (smallBitmapPath == null) {
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;
                return null;
            }
            WordChange("BTN_MIN", smallBitmapPath.Replace("\\", "/"), ref changeLine);
            string middleBitmapPath = SaveBitmap(_middleIcon, _middleFileName);
            if (middleBitmapPath == null) {
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;
                return null;
            }
            WordChange("BTN_MIDDLE", middleBitmapPath.Replace("\\", "/"), ref changeLine);
            string largeBitmapPath = SaveBitmap(_largeIcon, _largeFileName);
            if (largeBitmapPath == null) {
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;
                return null;
            }
            WordChange("BTN_MAX", largeBitmapPath.Replace("\\", "/"), ref changeLine);

            // The output time is the dtNow captured when the save dialog opened, not the moment of
            // writing.
            WordChange("H_OUTPUTDATE", DateTimeToString(date, _strDayFormat, culture), ref changeLine);
            // Server and area names are HTML-encoded before insertion, while the dates and
            // similarity are inserted as given.
            WordChange("H_FACESERVERNAME", WebUtility.HtmlEncode(_server.Name), ref changeLine);
            // The field is overwritten with its formatted form. A null start date leaves the value
            // null, so WordChange writes '-'.
            if (_startDate != null) {
                DateTime d = DateTime.Parse(_startDate, System.Globalization.CultureInfo.InvariantCulture);
                _startDate = DateTimeToString(d, _strDayFormat, culture);
            }
            WordChange("H_SEARCHSTARTDATE", _startDate, ref changeLine);
            if (_endDate != null) {
                DateTime d = DateTime.Parse(_endDate, System.Globalization.CultureInfo.InvariantCulture);
                _endDate = DateTimeToString(d, _strDayFormat, culture);
            }
            WordChange("H_SEARCHENDDATE", _endDate, ref changeLine);

            //HTML出力エリア名
            WordChange("H_TARGETAREANAME", WebUtility.HtmlEncode(_areaName), ref changeLine);

            // If the number of selected cameras differs from the number the server reports, each
            // selected camera's display name is encoded and followed by <br>; otherwise the
            // all-cameras text is shown. Example: 3 selected of 5 gives three names and 5 of 5
            // gives the all text. None selected, with cameras on the server, leaves the name null,
            // which becomes '-'.
            _cameraName = null;
            List<Guid> CameraList;
            CameraInfo.GetServerCameraInfo(_server, out CameraList);
            if (CameraList.Count != _cameraList.Count) {
                foreach (TreeInfo camInfo in _cameraList) {
                    _cameraName = _cameraName + WebUtility.HtmlEncode(camInfo.dispName) + "<br>";
                }
            } else {
                _cameraName = Properties.Resources.STR_CAMERA_ALL_SELECT;
            }
            WordChange("H_TARGETCAMERANAME", _cameraName, ref changeLine);
            string targetFaceImage1 = null;
            string targetFaceImage2 = null;
            // A target image that was given but cannot be saved stops the whole report. A download
            // error alone does not, since ImageDownLoad then substitutes the fallback image.
            if (_targetFaceImagePath1 != null) {
                targetFaceImage1 = ImageDownLoad(_targetFaceImagePath1);
                if (targetFaceImage1 == null) {
                    _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                    _outputFailureFlag = true;
                    return null;
                }
            }
            if (_targetFaceImagePath2 != null) {
                targetFaceImage2 = ImageDownLoad(_targetFaceImagePath2);
                if (targetFaceImage2 == null) {
                    _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                    _outputFailureFlag = true;
                    return null;
                }
            }
            // Chooses the one-image or two-image cell for the target row, depending on which paths
            // were saved.
            ImageWordChange("H_TARGETFACEIMAGE", "H_TARGETFACEIMAGE1", "H_TARGETFACEIMAGE2", targetFaceImage1, targetFaceImage2, ref changeLine);
            WordChange("H_SEARCHSIMILARITY", _similarity, ref changeLine);

            return changeLine;
        }

        /// <summary>
        /// HTML編集メソッド2
        /// 
        /// Function:変換
        /// 
        /// History:2016/8/26 created
        /// </summary>
        private string CreateResult(string line, SearchResult resultData) {
            // Builds one result row from the row template; WriteHTML calls it under the lock for
            // each result. Returns null, with the error fields set, when the image folder
            // disappears while this row's image is being saved.
            string changeLine = line;

            WordChange("H_SEARCHRESULTTIME", resultData.DateTime, ref changeLine);

            // Area and camera names are HTML-encoded and then passed through the CSV escaping in
            // WordChangeCSV.
            WordChangeCSV("H_SEARCHRESULTAREANAME", WebUtility.HtmlEncode(resultData.AreaName), ref changeLine);

            WordChangeCSV("H_SEARCHRESULTCAMERANAME", WebUtility.HtmlEncode(resultData.CameraName), ref changeLine);
            // With no URL, nothing is downloaded and a null path makes WordChange replace the
            // whole image cell with '-'. A URL whose image cannot be stored stops the report.
            string dctFaceImagePath = resultData.DCTFaceImagePath == null ? null : ImageDownLoad(resultData.DCTFaceImagePath);
            if (resultData.DCTFaceImagePath != null && dctFaceImagePath == null) {
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;
                return null;
            }
            WordChange("H_SEARCHFACEIMAGE", dctFaceImagePath == null ? null : dctFaceImagePath.Replace("\\", "/"), ref changeLine);
            WordChange("H_SEARCHRESULTSIMILARITY", resultData.Similarity, ref changeLine);

            return changeLine;
        }

        /// <summary>
        /// 日付、時刻のサマータイム追加処理
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        private string SummerTimeString(string dateTime) {
            // Marks a daylight-saving time by putting ' *' after the first space-separated token.
            // Example: 'A B C' becomes 'A *B C', and a single token 'A' becomes 'A *'.
            string[] dateTimeArray = dateTime.Split(' ');
            string dateTimeString = string.Empty;

            for (int count = 0; count < dateTimeArray.Length; count++) {
                dateTimeString += dateTimeArray[count];
                if (count == 0) {
                    dateTimeString += " *";
                } else if (count != dateTimeArray.Length - 1) {
                    dateTimeString += " ";
                }
            }

            return dateTimeString;
        }

        /// <summary>
        /// HTML編集メソッド3
        /// 
        /// Function:変換
        /// 
        /// History:2016/8/26 created
        /// </summary>
        /// <param name="line">一行のデータ</param>
        private void WordChange(string originWord, string changeWord, ref string line) {
            // When a value is given, every occurrence is replaced. With a null value, a
            // placeholder outside an img src becomes '-', while one inside an img src has its
            // whole cell replaced, so no broken image appears.
            if (line.Contains(originWord)) {
                if (changeWord != null) {
                    line = line.Replace(originWord, changeWord);
                } else if (!line.Contains("img src=\"" + originWord)) {
                    line = line.Replace(originWord, "-");
                } else {
                    // Only the text before the first occurrence and after the second is kept.
                    // Example: '<td><center><img src="X" ...></center></td>' with X null becomes
                    // '<td>-</td>'. The first part is cut just after its last <td>, and the second
                    // part is kept from its first </td>.
                    string[] changeWordBefore = line.Split(new string[] { originWord }, StringSplitOptions.None);
                    int index = changeWordBefore[0].LastIndexOf("<td>");
                    int index2 = changeWordBefore[1].IndexOf("</td>");
                    string changeWordAfter1 = changeWordBefore[0].Remove(index + 4);
                    string changeWordAfter2 = changeWordBefore[1].Remove(0, index2);
                    line = changeWordAfter1 + "-" + changeWordAfter2;
                }
            }
        }

        /// <summary> 
        /// HTML編集メソッド
        /// 
        /// image関係限定
        /// 
        /// History:2016/11/1 創建 
        /// </summary> 
        private void ImageWordChange(string originWord, string originWord1, string originWord2, string changeWord1, string changeWord2, ref string line) {
            // line must contain all four TARGET markers; without them the [1] index throws and
            // WriteHTML reports a general error. The result is the text before START1TARGET, then
            // the chosen cell, then the text after END2TARGET, so the markers and the unused cell
            // are dropped.
            string[] changeWord1After = null;
            string[] changeWord1After2 = null;
            // First fragment: the one-image cell between START1TARGET and END1TARGET.
            changeWord1After = line.Split(new string[] { "<!-- START1TARGET -->" }, StringSplitOptions.None);
            changeWord1After2 = changeWord1After[1].Split(new string[] { "<!-- END1TARGET -->" }, StringSplitOptions.None);
            string triggerStart1 = changeWord1After2[0];
            // Second fragment: the two-image cell between START2TARGET and END2TARGET.
            changeWord1After = line.Split(new string[] { "<!-- START2TARGET -->" }, StringSplitOptions.None);
            changeWord1After2 = changeWord1After[1].Split(new string[] { "<!-- END2TARGET -->" }, StringSplitOptions.None);
            string triggerStart2 = changeWord1After2[0];
            // Split again to get the prefix before START1TARGET and the suffix after END2TARGET,
            // which are used when reassembling.
            changeWord1After = line.Split(new string[] { "<!-- START1TARGET -->" }, StringSplitOptions.None);
            changeWord1After2 = changeWord1After[1].Split(new string[] { "<!-- END2TARGET -->" }, StringSplitOptions.None);
            string triggerStart3 = "";
            // With both images, the two-image cell gets both filled. With one, the one-image cell
            // gets that image, whichever slot it came from. With neither, the one-image cell goes
            // to WordChange with null and becomes '-'.
            if (changeWord1 != null && changeWord2 != null) {
                triggerStart3 = triggerStart2;
                WordChange(originWord1, changeWord1.Replace("\\", "/"), ref triggerStart3);
                WordChange(originWord2, changeWord2.Replace("\\", "/"), ref triggerStart3);
            } else {
                // Working on the separate fragment means H_TARGETFACEIMAGE cannot also match
                // inside H_TARGETFACEIMAGE1 or H_TARGETFACEIMAGE2.
                triggerStart3 = triggerStart1;
                if (changeWord1 != null) {
                    WordChange(originWord, changeWord1.Replace("\\", "/"), ref triggerStart3);
                } else if (changeWord2 != null) {
                    WordChange(originWord, changeWord2.Replace("\\", "/"), ref triggerStart3);
                } else {
                    WordChange(originWord, null, ref triggerStart3);
                }
            }
            line = changeWord1After[0] + triggerStart3 + changeWord1After2[1];
        }

        /// <summary>
        /// CSV作成時のHTML編集メソッド3
        /// 
        /// Function:変換
        /// 
        /// History:2016/9/5 created
        /// </summary>
        /// <param name="line">一行のデータ</param>
        private void WordChangeCSV(string originWord, string orgChangeWord, ref string line) {
            // Same replacement rules as WordChange, except that the value first goes through
            // CommonUtil.GetCSVEscapeString.
            string changeWord = CommonUtil.GetCSVEscapeString(orgChangeWord);
            if (line.Contains(originWord)) {
                if (changeWord != null) {
                    line = line.Replace(originWord, changeWord);
                } else if (!line.Contains("img src=\"" + originWord)) {
                    line = line.Replace(originWord, "-");
                } else {
                    string[] changeWordBefore = line.Split(new string[] { originWord }, StringSplitOptions.None);
                    int index = changeWordBefore[0].LastIndexOf("<td>");
                    int index2 = changeWordBefore[1].IndexOf("</td>");
                    string changeWordAfter1 = changeWordBefore[0].Remove(index + 4);
                    string changeWordAfter2 = changeWordBefore[1].Remove(0, index2);
                    line = changeWordAfter1 + "-" + changeWordAfter2;
                }
            }
        }

        /// <summary>
        /// HTML編集メソッド
        /// 
        /// Function:指定行削除
        /// 
        /// History:2016/11/24 created
        /// </summary>
        private void ListLineDelete(string originWord, ref string line) {
            // Removes the whole <td>...</td> cell that holds originWord. Remove(index) cuts from
            // the opening <td>, and index2 + 5 also drops the five characters of </td>. originWord
            // must appear inside a cell in line; otherwise an index is out of range.
            string[] changeWordBefore = line.Split(new string[] { originWord }, StringSplitOptions.None);
            int index = changeWordBefore[0].LastIndexOf("<td>");
            int index2 = changeWordBefore[1].IndexOf("</td>");
            string changeWordAfter1 = changeWordBefore[0].Remove(index);
            string changeWordAfter2 = changeWordBefore[1].Remove(0, index2 + 5);
            line = changeWordAfter1 + changeWordAfter2;
        }

        /// <summary>
        /// 時刻表記変換
        /// 
        /// Function:世界時刻表記を世界時刻表記に変換
        /// 
        /// History:2016/9/6 created
        /// </summary>
        private string DateTimeToString(DateTime dt, string format, string culture) {
            // new CultureInfo with the empty name used by every caller here gives the invariant
            // culture, so month and day names do not follow the user's locale.
            string dateTime = dt.ToString(format, new CultureInfo(culture));
            // IsDaylightSavingTime is judged in the local time zone, and such times get the ' *'
            // mark from SummerTimeString.
            if (dt.IsDaylightSavingTime()) {
                dateTime = SummerTimeString(dateTime);
            }
            return dateTime;
        }

        /// <summary>
        /// 画像ダウンロードするメソッド
        /// 
        /// Function:画像ダウンロードするメソッド
        /// 
        /// History:2016/9/6 created
        /// </summary>
        private string ImageDownLoad(string imagePath) {
            // 戻り用のサーバー側のファイル存在パス
            WebResponse fileResponse = null;
            Stream receiveStream = null;
            FileStream fileStream = null;
            HttpWebRequest imageRequest = null;

            // outputPath is the absolute file in the image folder. returnPath is the relative
            // Image\name link written into the HTML, which resolves because the report sits beside
            // the image folder.
            string outputPath = string.Empty, returnPath = string.Empty;

            // imagePath must be an absolute URI. This constructor runs outside the try block, so a
            // bad URL goes to WriteHTML's general handler instead of yielding the fallback image.
            Uri uri = new Uri(imagePath);
            string opKey = null;

            JsonUtil jsonUtil = new JsonUtil();
            // The URL host selects the decryption key. A server with an FM node list matches when
            // any node equals the host; otherwise its IP address must equal the host. The first
            // matching server wins, and with no match opKey stays null and the body is saved as
            // received.
            foreach (XmlConfig.ServerInfo server in XmlConfig.GetAllServer()) {
                if (server.FMNodeList != null && server.FMNodeList.Count > 0) {
                    foreach (string node in server.FMNodeList) {
                        if (node == uri.Host) {
                            opKey = jsonUtil.createEncryptKey(server.EncryptionKey);
                            break;
                        }
                    }
                    if (opKey != null) {
                        break;
                    }
                } else {
                    if (server.IpAddr == uri.Host) {
                        opKey = jsonUtil.createEncryptKey(server.EncryptionKey);
                        break;
                    }
                }
            }

            //画像ダウンロード失敗の場合
            try {
                // The query adds the UTC time as HHmmssfff plus a random number from 0 to 999, so
                // each request URL differs and no cached copy is served.
                Random r = new Random();// リクエスト毎に異なるURLにし、キャッシュが使用されないようにする
                imageRequest = (HttpWebRequest)WebRequest.Create(imagePath + "?thumb=" + DateTime.UtcNow.ToString("HHmmssfff") + r.Next(1000));
                // A 5000 ms timeout; hitting it throws and yields the fallback image.
                imageRequest.Timeout = 5000; // Timeout

                // Proxyを使用しない。使用するとローカルアドレス：192.168.0.106へのアクセスでエラーとなる
                imageRequest.Proxy = null;

                // もとのファイルと同名とする
                string[] imagepathArr = imagePath.Split(new char[] { '/' });
                // The saved file takes the last '/' segment of the URL as its name. Two results
                // whose URLs end in the same segment share one file, and the later download
                // overwrites the earlier.
                outputPath = _outputImageFolderPath + @"\" + imagepathArr[imagepathArr.Length - 1];
                returnPath = @"Image\" + imagepathArr[imagepathArr.Length - 1];

                fileResponse = imageRequest.GetResponse(); // リクエスト送信
                receiveStream = fileResponse.GetResponseStream(); // レスポンス(ファイル)を受け取りファイルをフォルダに保存
                // With a key, the whole body is buffered in memory and handed to
                // CryptgraphyAES.Decrypt. The returned stream is rewound and read in place of the
                // network stream.
                if (!string.IsNullOrEmpty(opKey)) {
                    using (MemoryStream msBefConv = new MemoryStream()) {
                        receiveStream.CopyTo(msBefConv);
                        receiveStream.Close();
                        receiveStream = CryptgraphyAES.Decrypt(msBefConv,opKey);
                        receiveStream.Seek(0, System.IO.SeekOrigin.Begin);
                    }
                }
                fileStream = new FileStream(outputPath, FileMode.Create, FileAccess.Write);
                // The path is recorded before any byte is written, so cleanup also removes a
                // partial file.
                _getImagePathList.Add(outputPath);

                byte[] readFileStreamByte = new byte[1024];
                while (true) {
                    // The folder is checked before each 1024-byte chunk, so a cancel that deleted
                    // it stops the copy. The null return then tells the caller the image folder is
                    // gone, and the finally block still closes everything.
                    if (Directory.Exists(_outputImageFolderPath)) {
                        int readFileStreamSize = receiveStream.Read(readFileStreamByte, 0, readFileStreamByte.Length); // ファイルを読み込む
                        if (readFileStreamSize == 0)
                            break;
                        fileStream.Write(readFileStreamByte, 0, readFileStreamSize);
                    } else {
                        return null;
                    }
                }
                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "画像ダウンロード成功");
                readFileStreamByte.Initialize();
            } catch (Exception ex) {
                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "画像ダウンロード失敗");
                // A request, decryption or write error does not stop the report. The fallback
                // image is saved instead and its relative path returned, which is null only when
                // the image folder no longer exists.
                _getImageFlag = false;
                returnPath = SaveBitmap(_bitmapFailse, _bitmapFailseFileName);
            } finally {
                // Runs on every path, including the early null return, and closes the request, the
                // response and both streams.
                if (imageRequest != null) {
                    imageRequest.Abort();
                    imageRequest = null;
                }
                if (fileResponse != null) {
                    fileResponse.Close();
                    fileResponse = null;
                }
                if (receiveStream != null) {
                    receiveStream.Close();
                    receiveStream.Dispose();
                    receiveStream = null;
                }
                if (fileStream != null) {
                    fileStream.Close();
                    fileStream.Dispose();
                    fileStream = null;
                }
            }
            return returnPath;
        }

        /// <summary>
        /// Turns a WPF BitmapImage into an independent GDI+ Bitmap. It encodes the image as BMP
        /// into memory and copies the decoded result, so the copy does not depend on the memory
        /// stream, which is closed afterwards. Returns null for null input.
        /// </summary>
        private Bitmap ConvertBitmapImageToBitmap(BitmapImage bitmapImage) {
            Bitmap bitmap = null;

            if (bitmapImage != null) {
                // Freezing makes the image read-only and usable from other threads before it is
                // encoded.
                if (bitmapImage.CanFreeze) {
                    CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "ConvertBitmapImageToBitmap() Frozen");
                    bitmapImage.Freeze();
                }

                MemoryStream ms = new MemoryStream();

                BitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                encoder.Save(ms);
                using (Bitmap streamBitmap = new Bitmap(ms)) {
                    bitmap = new Bitmap(streamBitmap);
                }

                ms.Close();
                if (ms != null) {
                    ms.Close();
                    ms.Dispose();
                    ms = null;
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Returns the text after the last '/'; for example, the pack URI ending in
        /// /Resources/picSmall.png gives picSmall.png.
        /// </summary>
        private string GetFileName(string filePath) {
            string fileName = null;

            string[] filePathArr = filePath.Split(new char[] { '/' });
            fileName = filePathArr[filePathArr.Length - 1];

            return fileName;
        }

        /// <summary>
        /// Writes a copy of bitmap into the image folder under FileName and returns the relative
        /// link Image\FileName. The format follows the extension: .bmp as BMP, .png as PNG, and
        /// .jpg or anything else as JPEG. Returns null when the image folder is missing; a null
        /// bitmap writes nothing but still returns the link.
        /// </summary>
        private string SaveBitmap(Bitmap bitmap, string FileName) {
            if (bitmap != null) {
                //Bitmapに描画
                Bitmap canvas = new Bitmap(bitmap);

                //画像保存フォルダチェック
                if (Directory.Exists(_outputImageFolderPath)) {
                    System.Drawing.Imaging.ImageFormat svaeFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
                    //拡張子取得
                    if (FileName.EndsWith(".jpg")) {
                        svaeFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
                    } else if (FileName.EndsWith(".bmp")) {
                        svaeFormat = System.Drawing.Imaging.ImageFormat.Bmp;
                    } else if (FileName.EndsWith(".png")) {
                        svaeFormat = System.Drawing.Imaging.ImageFormat.Png;
                    }

                    //指定のパスに、指定のフォーマットで保存する
                    canvas.Save(_outputImageFolderPath + @"\" + FileName, svaeFormat);
                    // Recorded so FileCloseAndDelete can tell these files apart from ones this run
                    // did not create.
                    _getImagePathList.Add(_outputImageFolderPath + @"\" + FileName);
                } else {
                    return null;
                }
                //Bitmapのゴミ捨て
                canvas.Dispose();
            }

            return @"Image\" + FileName;
        }

        /// <summary>
        /// True only when every listed placeholder appears somewhere in the text. The area
        /// placeholders and the TARGET and LOOP markers are not checked here, so a template without
        /// a marker passes and fails later when it is split.
        /// </summary>
        private Boolean HTMLFormatCheck(string checktxt) {
            if (checktxt.Contains("FACEREPORT_TITLE") &&
                checktxt.Contains("OUTPUTDATE_TITLE") &&
                checktxt.Contains("H_OUTPUTDATE") &&
                checktxt.Contains("SEARCHCONDITION_TITLE") &&
                checktxt.Contains("FACESERVERNAME_TITLE") &&
                checktxt.Contains("SEARCHSTARTDATE_TITLE") &&
                checktxt.Contains("SEARCHENDDATE_TITLE") &&
                checktxt.Contains("TARGETCAMERANAME_TITLE") &&
                checktxt.Contains("TARGETFACEIMAGE_TITLE") &&
                checktxt.Contains("SEARCHSIMILARITY_TITLE") &&
                checktxt.Contains("H_FACESERVERNAME") &&
                checktxt.Contains("H_SEARCHSTARTDATE") &&
                checktxt.Contains("H_SEARCHENDDATE") &&
                checktxt.Contains("H_TARGETCAMERANAME") &&
                checktxt.Contains("H_TARGETFACEIMAGE1") &&
                checktxt.Contains("H_TARGETFACEIMAGE2") &&
                checktxt.Contains("H_TARGETFACEIMAGE") &&
                checktxt.Contains("H_SEARCHSIMILARITY") &&
                checktxt.Contains("SEARCHRESULT_TITLE") &&
                checktxt.Contains("SEARCHRESULTTIME_TITLE") &&
                checktxt.Contains("SEARCHRESULTCAMERANAME_TITLE") &&
                checktxt.Contains("SEARCHFACEIMAGE_TITLE") &&
                checktxt.Contains("SEARCHRESULTSIMILARITY_TITLE") &&
                checktxt.Contains("H_SEARCHRESULTTIME") &&
                checktxt.Contains("H_SEARCHRESULTCAMERANAME") &&
                checktxt.Contains("H_SEARCHFACEIMAGE") &&
                checktxt.Contains("H_SEARCHRESULTSIMILARITY") &&
                checktxt.Contains("BTN_MIN") &&
                checktxt.Contains("BTN_MIDDLE") &&
                checktxt.Contains("BTN_MAX") &&
                checktxt.Contains("IMAGE_SIZE_TITLE")) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// ファイル作成
        /// 
        /// Function:検索結果
        /// 
        /// History:2016/9/5 created
        /// </summary>
        private DelegateEndOutputEvent endOutputEvent;
        /// <summary>
        /// Signature of CallbackMethod. It is stored in endOutputEvent so the worker can run it on
        /// the UI thread.
        /// </summary>
        private delegate void DelegateEndOutputEvent();
        /// <summary>
        /// Worker thread body. It chooses the template, opens the output file, fills the header,
        /// builds a row for each result and writes the whole report in one call at the end. Every
        /// exit, whether finished, cancelled, failed or returned early, passes through the finally
        /// block, which closes the streams and runs endOutputEvent on the UI thread.
        /// </summary>
        private void WriteHTML(object dtNow) {
            CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "HTML出力開始");
            try {
                // If the SDK has areas enabled, the area template and its external file are
                // chosen; otherwise the plain ones.
                if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK())) {
                    _HTML_DEFAULT = HTML_AREA;
                    _HTMLFilePath = _AreaHTMLFilePath;
                } else {
                    _HTML_DEFAULT = HTML_DEFAULT_15;
                    _HTMLFilePath = _defaultHTMLFilePath;
                }

                // The output file is created or truncated before the template is read, so a
                // failure after this point leaves a file that CallbackMethod's cleanup removes.
                _writeHTMLFile = new StreamWriter(_outputFilePath, false, Encoding.GetEncoding("UTF-8"));

                DateTime now = (DateTime)dtNow;
                string allLine = string.Empty;
                // An external template file, when present, replaces the built-in constant
                // entirely.
                if (!File.Exists(_HTMLFilePath)) {
                    allLine = _HTML_DEFAULT;
                } else {
                    _readHTMLFile = new StreamReader(_HTMLFilePath);
                    allLine = _readHTMLFile.ReadToEnd();
                }

                //書式フォーマットチェック
                if (!HTMLFormatCheck(allLine)) {
                    // A template without a required placeholder stops the run with the format
                    // error, which the finally block reports.
                    _outputFailureFlag = true;
                    _errorMessage = Properties.Resources.STR_HTMLFILE_FORMAT_ERROR;
                    return;
                }

                //見出し情報
                string html = null;
                // The header is filled under the lock, so buttonCancel_Click cannot delete the
                // image folder while icons and target images are being written into it.
                lock (_lockobj) {
                    html = WriteLine(allLine, now);
                }
                // null means WriteLine has already set the error fields.
                if (html == null) {
                    return;
                }
                // lineArray[0] is everything before STARTLOOP, loopArray[0] is the row template
                // and loopArray[1] is everything after STOPLOOP; the marker comments themselves
                // are dropped. Both markers are required, or the [1] index throws.
                string[] lineArray = html.Split(new string[] { "<!--STARTLOOP-->" }, StringSplitOptions.None);
                string[] loopArray = lineArray[1].Split(new string[] { "<!--STOPLOOP-->" }, StringSplitOptions.None);

                StringBuilder htmlDataResult = new StringBuilder();

                // Counting from 1 makes the value posted after row k of n equal k / n; with 4
                // results the bar gets 0.25, 0.5, 0.75 and 1. With no results, nothing is posted
                // and the report has an empty result table.
                double progress = 1;
                foreach (SearchResult result in _resultList) {
                    // キャンセルされたかどうか確認する
                    lock (_lockobj) {
                        // Cancel is checked before each row, under the same lock the Cancel button
                        // takes, so no row is built into a folder being deleted.
                        if (!_outputCancelFlag) {
                            string resultData = CreateResult(loopArray[0], result);
                            if (resultData == null) {
                                return;
                            }
                            htmlDataResult.Append(resultData);
                            // BeginInvoke posts the update without waiting, so the worker does not
                            // block on the UI thread.
                            progressBar.Dispatcher.BeginInvoke(new UpdateProgressBarDelegate(this.UpdateProgressBar), progress / _resultList.Count);
                        } else {
                            return;
                        }
                        progress++;
                    }
                }

                //書き込み
                lock (_lockobj) {
                    // A cancel that arrives after the last row prevents the write. Otherwise the
                    // header, all rows and the footer are written at once.
                    if (_outputCancelFlag) {
                        return;
                    }
                    _writeHTMLFile.WriteLine(lineArray[0] + htmlDataResult.ToString() + loopArray[1]);
                }

                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "HTML出力終了");
            } catch (UnauthorizedAccessException ex) {
                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                // Access and security errors both map to the write error and a missing folder to
                // the not-found error. Anything else gets FACE002 plus a type code from
                // GetErrorCode.
                _errorMessage = Properties.Resources.STR_FILE_WRITE_ERROR;
                _outputFailureFlag = true;
            } catch (System.Security.SecurityException ex) {
                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                _errorMessage = Properties.Resources.STR_FILE_WRITE_ERROR;
                _outputFailureFlag = true;
            } catch (DirectoryNotFoundException ex) {
                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;
            } catch (Exception ex) {
                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                string errorCode = GetErrorCode(ex.GetType().ToString());
                _errorMessage = Properties.Resources.STR_OTHER_ERROR + "(FACE002" + errorCode + ")";
                _outputFailureFlag = true;
            } finally {
                if (_writeHTMLFile != null) {
                    _writeHTMLFile.Close();
                    _writeHTMLFile.Dispose();
                    _writeHTMLFile = null;
                }
                if (_readHTMLFile != null) {
                    _readHTMLFile.Close();
                    _readHTMLFile.Dispose();
                    _readHTMLFile = null;
                }

                //メモリの開放
                GC.Collect();

                // Invoke waits until CallbackMethod has run on the UI thread. endOutputEvent was
                // set by OutputThread just before the thread started.
                this.Dispatcher.Invoke(new DelegateEndOutputEvent(endOutputEvent.Invoke));
            }
        }

        /// <summary>
        /// 出力処理後に実行された処理内容
        /// </summary>
        private void CallbackMethod() {
            // Runs on the UI thread, either from WriteHTML's finally block or directly from
            // OutputThread on an early failure.
            _outputFlag = false;
            // Success offers to open the report, with the browser icon. Failure or cancel first
            // removes what was written.
            if ((_outputFailureFlag == false) && (_outputCancelFlag == false)) {
                //処理成功でダイアログ出力
                AddMessage(Properties.Resources.STR_HTML_RESULT_TITLE, BTN_SET_SELECT, _outputFailureFlag);
            } else {
                //処理失敗でダイアログ出力後にファイル削除
                FileCloseAndDelete();

                // A failure without a cancel shows the error message with Yes and No, and Yes then
                // shows the stored error text. When no worker thread exists, the dialog is shown
                // modally from here.
                if (_outputCancelFlag == false) {
                    AddMessage(Properties.Resources.STR_OUTPUT_ERROR_TITLE, BTN_SET_SELECT, _outputFailureFlag);
                    if (_outputThread == null) {
                        ShowDialog();
                    }
                } else {
                    // A cancelled run closes the window without a message.
                    Close();
                }
            }
        }

        /// <summary>
        /// プログレスバーの設定をする
        /// </summary>
        /// <param name="val"></param>
        private void UpdateProgressBar(double val) {
            // Called through the dispatcher with the fraction k / n computed by WriteHTML.
            this.progressBar.Value = val;
        }

        /// <summary>
        /// ファイルクローズ、削除
        /// 
        /// Function:ファイルクローズ、削除
        /// 
        /// History:2016/9/5 created
        /// </summary>
        private void FileCloseAndDelete() {
            //StreamWriterクローズ処理
            if (_writeHTMLFile != null) {
                // The open streams are closed first, so the files they hold can be deleted.
                _writeHTMLFile.Close();
                _writeHTMLFile.Dispose();
                _writeHTMLFile = null;
            }
            if (_readHTMLFile != null) {
                _readHTMLFile.Close();
                _readHTMLFile.Dispose();
                _readHTMLFile = null;
            }

            //HTMLファイル、画像ファイル削除
            int count = 0;
            // count chooses how much to delete. 1 removes only the report and the files this run
            // recorded, because the image folder holds a subfolder or an unrecorded file. 2
            // removes the report and the whole image folder, because the main folder holds
            // something else. 3 removes the whole main folder, which held only this run's output.
            // Nothing is deleted when the main folder does not exist.
            if (Directory.Exists(_mainFolderPath)) {
                //画像作成フォルダあり
                if (Directory.Exists(_outputImageFolderPath)) {
                    //下位階層にフォルダがある場合
                    if (Directory.GetDirectories(_outputImageFolderPath).Length != 0) {
                        count = 1;
                    } else {
                        // A file not written by this run means the image folder holds other
                        // content, so the folder itself is kept.
                        foreach (string s in Directory.GetFiles(_outputImageFolderPath)) {
                            if (!_getImagePathList.Contains(s)) {
                                count = 1;
                                break;
                            }
                        }
                    }
                }
                // The main folder is examined only when the image folder can be removed as a
                // whole.
                if (count == 0) {

                    //下位階層にフォルダがある場合
                    foreach (string s in Directory.GetDirectories(_mainFolderPath)) {
                        if (!s.Equals(_outputImageFolderPath)) {
                            count = 2;
                            break;
                        }
                    }
                    // Paths are compared as exact strings with the run's own paths, so any other
                    // file or folder protects the main folder. Example: a main folder holding
                    // report.htm, Image and notes.txt gives count 2.
                    foreach (string s in Directory.GetFiles(_mainFolderPath)) {
                        if (!s.Equals(_outputFilePath)) {
                            count = 2;
                            break;
                        }
                    }

                    // Count 3 means the main folder holds nothing besides the report and the image
                    // folder.
                    if (count == 0) {
                        count = 3;
                    }
                }
                switch (count) {
                    case 1:
                        if (File.Exists(this._outputFilePath)) {
                            File.Delete(this._outputFilePath);
                        }
                        //画像ファイルの削除
                        if (_imageSaveDirectory != null) {
                            foreach (string s in _getImagePathList) {
                                if (File.Exists(s)) {
                                    File.Delete(s);
                                }
                            }
                        }
                        break;
                    case 2:
                        if (File.Exists(this._outputFilePath)) {
                            File.Delete(this._outputFilePath);
                        }
                        if (Directory.Exists(this._outputImageFolderPath)) {
                            Directory.Delete(this._outputImageFolderPath, true);
                        }
                        break;
                    case 3:
                        // When the first recursive delete throws an IOException, one more attempt
                        // is made, and a second failure propagates.
                        try {
                            Directory.Delete(this._mainFolderPath, true);
                        } catch (System.IO.IOException) {
                            // 再度実行
                            Directory.Delete(this._mainFolderPath, true);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// HTMLファイルを開く
        /// 
        /// Function:HTMLファイルを開く
        /// 
        /// History:2016/9/5 created
        /// </summary>
        private void FileOpen() {
            // Opens the report with the shell's associated program and closes the dialog. If that
            // fails, the error is shown with only a Close button.
            try {
                System.Diagnostics.Process.Start(this._outputFilePath);
                this.Close();
            } catch (Exception ex) {
                CommonUtil.Log("FaceOutputDialog", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                AddMessage(Properties.Resources.STR_HTMLFILE_OPEN_ERROR, BTN_SET_CLOSE, false);
            }
        }

        /// <summary>
        /// Releases the streams, the save dialog and the four bitmaps, and drops the list and lock
        /// references. The lists and _lockobj become null, so this must not run while the worker
        /// still uses them.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) {
            if (_writeHTMLFile != null) {
                _writeHTMLFile.Close();
                _writeHTMLFile.Dispose();
                _writeHTMLFile = null;
            }
            if (_readHTMLFile != null) {
                _readHTMLFile.Close();
                _readHTMLFile.Dispose();
                _readHTMLFile = null;
            }
            if (_sfd != null) {
                _sfd.Dispose();
                _sfd = null;
            }
            if (_bitmapFailse != null) {
                _bitmapFailse.Dispose();
                _bitmapFailse = null;
            }
            if (_smallIcon != null) {
                _smallIcon.Dispose();
                _smallIcon = null;
            }
            if (_middleIcon != null) {
                _middleIcon.Dispose();
                _middleIcon = null;
            }
            if (_largeIcon != null) {
                _largeIcon.Dispose();
                _largeIcon = null;
            }
            if (_imageSaveDirectory != null) {
                _imageSaveDirectory = null;
            }
            if (_resultList != null) {
                _resultList.Clear();
                _resultList = null;
            }
            if (_getImagePathList != null) {
                _getImagePathList.Clear();
                _getImagePathList = null;
            }
            if (_dialogMsg != null) {
                _dialogMsg.Clear();
                _dialogMsg = null;
            }
            if (_lockobj != null) {
                _lockobj = null;
            }
            if (_server != null) {
                _server = null;
            }
            if (_outputThread != null) {
                _outputThread = null;
            }
            if (_cameraList != null) {
                _cameraList = null;
            }
        }

        /// <summary>
        /// Maps an exception's full type name to the five-digit code appended after the FACE001 or
        /// FACE002 prefix. Matching is exact, so a type not listed gets 00018; for example, a
        /// FileNotFoundException gets 00014, not the IOException code 00008.
        /// </summary>
        private string GetErrorCode(string ex) {
            string errorCode = String.Empty;
            switch (ex) {
                case "System.ArgumentException":
                    errorCode = "00001";
                    break;
                case "System.PlatformNotSupportedException":
                    errorCode = "00002";
                    break;
                case "System.FormatException":
                    errorCode = "00003";
                    break;
                case "System.ComponentModel.InvalidEnumArgumentException":
                    errorCode = "00004";
                    break;
                case "System.InvalidOperationException":
                    errorCode = "00005";
                    break;
                case "System.ArgumentNullException":
                    errorCode = "00006";
                    break;
                case "System.UnauthorizedAccessException":
                    errorCode = "00007";
                    break;
                case "System.IO.IOException":
                    errorCode = "00008";
                    break;
                case "System.IO.PathTooLongException":
                    errorCode = "00009";
                    break;
                case "System.IO.DirectoryNotFoundException":
                    errorCode = "00010";
                    break;
                case "System.NotSupportedException":
                    errorCode = "00011";
                    break;
                case "System.Threading.ThreadStateException":
                    errorCode = "00012";
                    break;
                case "System.OutOfMemoryException":
                    errorCode = "00013";
                    break;
                case "System.IO.FileNotFoundException":
                    errorCode = "00014";
                    break;
                case "System.ArgumentOutOfRangeException":
                    errorCode = "00015";
                    break;
                case "System.Runtime.InteropServices.ExternalException":
                    errorCode = "00016";
                    break;
                case "System.ObjectDisposedException":
                    errorCode = "00017";
                    break;
                default:
                    errorCode = "00018";
                    break;
            }
            return errorCode;
        }

        /// <summary>
        /// 保存ボタン押下
        /// 
        /// History:2016/8/24 created
        /// </summary>
        ///--------------------------------------------------------------------------
        private void _sfd_FileOk(object sender, CancelEventArgs e) {
            // Runs while the save dialog is still open, after the user picks a file. For
            // C:\out\report.htm it sets the main folder to C:\out\report and the report path to
            // C:\out\report\report.htm.
            string fileName = Path.GetFileName(_sfd.FileName);
            string dirPath = Path.GetDirectoryName(_sfd.FileName);
            string fileNameNotExt = Path.GetFileNameWithoutExtension(_sfd.FileName);

            _mainFolderPath = dirPath + "\\" + fileNameNotExt;
            _outputFilePath = _mainFolderPath + "\\" + fileName;

            // The overwrite question is about that nested report path, not the path chosen in the
            // dialog.
            if (File.Exists(_outputFilePath)) {
                if (System.Windows.Forms.MessageBox.Show(string.Format(Properties.Resources.STR_OVERWRITE_SAVE_STRING, fileName),
                        Properties.Resources.STR_OVERWRITE_SAVE_TITLE,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) ==
                        System.Windows.Forms.DialogResult.Cancel) {
                    // Cancelling the event keeps the save dialog open so another name can be
                    // chosen.
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region UIイベント

        /// <summary>
        /// The lock keeps cleanup from running while the worker builds the header, a row or the
        /// final write. The worker sees the flag at the next row or before the final write, and
        /// its callback then deletes again and closes the window.
        /// </summary>
        public void buttonCancel_Click(object sender, RoutedEventArgs e) {
            lock (_lockobj) {
                _outputCancelFlag = true;
                FileCloseAndDelete();
            }
        }

        /// <summary>
        /// After success, Yes opens the report; after a failure, it switches to the stored error
        /// text with only a Close button.
        /// </summary>
        private void buttonYes_Click(object sender, RoutedEventArgs e) {
            if (!_outputFailureFlag) {
                FileOpen();
            } else {
                AddMessage(_errorMessage, BTN_SET_CLOSE, _outputFailureFlag);
            }
        }
        /// <summary>
        /// No dismisses the message without opening anything.
        /// </summary>
        private void buttonNo_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Closing the window also sets the cancel flag, so the worker stops at its next check.
        /// This handler takes no lock and deletes nothing.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) {
            _outputCancelFlag = true;
        }
        #endregion

        /// <summary>
        /// One report row, with each value already formatted as text by OutputThread.
        /// DCTFaceImagePath is the thumbnail URL, downloaded later by CreateResult, or null.
        /// </summary>
        private class SearchResult {
            public string DateTime;
            public string AreaName;
            public string CameraName;
            public string DCTFaceImagePath;
            public string Similarity;
        }
    }
}
