/*
 * Builds an HTML report of face-alarm search results, with the face images it references
 * downloaded into an "Image" folder beside it, and drives a WPF dialog that shows progress and
 * then the outcome. OutputThread runs on the UI thread: it asks for a save path, checks free
 * space, creates the folders and copies the results from the GetSearchResult delegate into plain
 * SearchResult rows. It then starts WriteHTML on a worker thread, which fills the template's
 * header tokens once and repeats its marked row block for each result before writing the file in
 * one step. The worker and the Cancel button share _lockobj and _outputCancelFlag, and every
 * failure path records _errorMessage and _outputFailureFlag. CallbackMethod, which the worker
 * invokes back on the dispatcher, removes partial output through FileCloseAndDelete and switches
 * the dialog into its closing mode through AddMessage.
 */
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows.Media.Animation;
using System.Net;
using System.Runtime.Serialization.Json;
using Lorvolin.FaceMatching.Utilitys;
using System.Collections;
using Lorvolin.FaceMatching.Properties;


namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// OutputDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class OutputDialog : Window, IDisposable
    {

        /// <summary>
        /// One report row, filled on the UI thread from an alarm record before the worker starts,
        /// so WriteHTML reads only these plain strings and flags.
        /// </summary>
        private class SearchResult
        {
            public string Category;
            public string DateTime;
            public string CameraName;          
            public string DCTFaceImagePath;
            public string REGFaceImagePath;
            public string Name;
            public string Remarks;
            public bool DeletedCheck;
            public string Score;
            public bool Unregist;
            /// <summary>
            /// Stays empty unless area support is enabled when the row is built, so the area column
            /// of such a row is filled from an empty string.
            /// </summary>
            public string AreaName = "";
        }

        /// <summary>
        /// Signature of CallbackMethod, used to marshal the end-of-output step from the worker
        /// thread back onto the window's dispatcher.
        /// </summary>
        private delegate void DelegateEndOutputEvent();

        /// <summary>
        /// Must be assigned before OutputThread is called; when it is null the report is still
        /// written, but with no result rows.
        /// </summary>
        public DelegateGetSearchResultEvent GetSearchResult;
        /// <summary>
        /// Assigned just before the worker starts; WriteHTML's finally block invokes it through the
        /// dispatcher, so it has to be set by then.
        /// </summary>
        private DelegateEndOutputEvent endOutputEvent;

        /// <summary>
        /// Opened by WriteHTML and closed by whichever of WriteHTML's finally, FileCloseAndDelete
        /// or Dispose runs first; each nulls it after closing, so the later ones skip it.
        /// </summary>
        private StreamWriter _writeHTMLFile;
        private StreamReader _readHTMLFile;

        /// <summary>
        /// Set from Directory.CreateDirectory in OutputThread; FileCloseAndDelete only deletes the
        /// listed images individually when it is non-null.
        /// </summary>
        private DirectoryInfo _imageSaveDirectory;
        /// <summary>
        /// A new dialog is built on every OutputThread call; its FileOk handler computes the real
        /// output paths.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog _sfd;

        /// <summary>
        /// Decoded once in the constructor; SaveBitmap writes it into the image folder whenever a
        /// face download fails, so the report cell shows it instead of the face.
        /// </summary>
        private System.Drawing.Bitmap _bitmapFailse;
        private string _bitmapFailseFileName;
        /// <summary>
        /// The three icons back the BTN_MIN, BTN_MIDDLE and BTN_MAX buttons that call the
        /// template's scale() function; each file name is the last segment of its resource URI.
        /// </summary>
        private System.Drawing.Bitmap _smallIcon;
        private string _smallFileName;
        private System.Drawing.Bitmap _middleIcon;
        private string _middleFileName;
        private System.Drawing.Bitmap _largeIcon;
        private string _largeFileName;

        /// <summary>
        /// Search conditions copied in OutputThread so WriteLine can render them on the worker
        /// thread; WriteLine rewrites _cameraName, _startDate and _endDate in place while doing so.
        /// </summary>
        private FMUnit _server;
        private ArrayList _cameraList;
        private string _areaName;
        private IEngine _sdk;
        private string _categoryName;
        private string _cameraName;
        private string _startDate;
        private string _endDate;
        private string _targetFaceImagePath;

        /// <summary>
        /// Dialog layouts passed to AddMessage: 1 shows Yes/No with a message, 2 shows only Close;
        /// 0, the default, is the progress layout.
        /// </summary>
        int BTN_SET_SELECT = 1;
        int BTN_SET_CLOSE = 2;


        /// <summary>
        /// Built-in template used when no external file exists. Tokens ending in _TITLE become
        /// localized labels, H_ tokens become escaped values, BTN_ tokens become icon paths, and
        /// the row between STARTLOOP and STOPLOOP is copied once per result; scale() resizes every
        /// image named "Image" to the clicked size.
        /// </summary>
        private const string HTML_DEFAULT = @"
<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01//EN""
 ""http://www.w3.org/TR/html4/strict.dtd"">
  <head>
    <meta http-equiv=""content-type""
        content=""text/html; charset=UTF_8"" />
    <title>FACEALARMREPORT_TITLE</title>
    <script language=""JavaScript"">
    
    function scale(size) {

        width = size;
        height = size;

        var elements = document.getElementsByName(""Image"");
       
        for(var i = 0; i<elements.length;i++){
        
            elements.item(i).width = width;
            elements.item(i).height = height;
            
        }
    }
    </script>
  </head>
  <body>
    <dd>
     <p>FACEALARMREPORT_TITLE<br>
     OUTPUTDATE_TITLE H_OUTPUTDATE</p>
     
     <p>SEARCHCONDITION_TITLE
      <table border=""1"">
       <tr align=""left"">
        <td>FACESERVERNAME_TITLE</td>
        <td>H_FACESERVERNAME</td>
       </tr>
       <tr align=""left"">
        <td>SEARCHSTARTDATE_TITLE</td>
        <td>H_SEARCHSTARTDATE</td>
       </tr>
       <tr align=""left"">
        <td>SEARCHENDDATE_TITLE</td>
        <td>H_SEARCHENDDATE</td>
       </tr>
       <tr align=""left"">
        <td>TARGETCAMERANAME_TITLE</td>
        <td>H_TARGETCAMERANAME</td>
       </tr>
       <tr align=""left"">
        <td>CATEGORYNAME_TITLE</td>
        <td>H_CATEGORYNAME</td>
       </tr>
       <tr align=""left"">
        <td>DELETEDALARM_TITLE</td>
        <td>H_DELETEDALARM</td>
       </tr>
       <tr align=""left"">
        <td>TARGETFACEIMAGE_TITLE</td>
        <td><center><img src=""H_TARGETFACEIMAGE""width=""120"" height=""120""></center></td>
       </tr>
      </table>
     </p>

     <p align=""right"">IMAGE_SIZE_TITLE
      <button onClick=""scale(120)""><img src=""BTN_MIN"" width=""30"" height=""30""></button>
      <button onClick=""scale(160)""><img src=""BTN_MIDDLE"" width=""30"" height=""30""></button>
      <button onClick=""scale(200)""><img src=""BTN_MAX"" width=""30"" height=""30""></button>
     </p>
     
     <p>SEARCHRESULT_TITLE
      <table border=""1"" id=""tableNo"">
       <tr align=""left"">
        <td>CATEGORYTYPE_TITLE</td>
        <td>SEARCHRESULTTIME_TITLE</td>
        <td>SEARCHRESULTCAMERANAME_TITLE</td>
        <td>SEARCHFACEIMAGE_TITLE</td>
        <td>ENTRYFACEIMAGE_TITLE</td>
        <td>DELETED_TITLE</td>
        <td>SEARCHRESULTSCORE_TITLE</td>
       </tr>
       <!--STARTLOOP-->
       <tr align=""left"">
        <td>H_CATEGORYTYPE</td>
        <td>H_SEARCHRESULTTIME</td>
        <td>H_SEARCHRESULTCAMERANAME</td>
        <td><center><img src=""H_SEARCHFACEIMAGE""width=""120"" height=""120"" name=""Image""></center></td>
        <td><center><img src=""H_ENTRYFACEIMAGE""width=""120"" height=""120"" name=""Image""></center></td>
        <td>H_DELETED</td>
        <td>H_SEARCHRESULTSCORE</td>
       </tr>
       <!--STOPLOOP-->
      </table>
     </p>
    </dd>
  </body>
</html>
";

        /// <summary>
        /// Template used when area support is enabled; compared with HTML_DEFAULT it adds the area,
        /// blacklist and unregistered rows to the search conditions and area, name and remarks
        /// columns to each result row.
        /// </summary>
        private const string HTML_AREA = @"
<!DOCTYPE HTML PUBLIC "" -//W3C//DTD HTML 4.01//EN""
 ""http://www.w3.org/TR/html4/strict.dtd"">
  <head>
    <meta http-equiv=""content-type""
        content=""text/html; charset=UTF_8"" />
    <title>FACEALARMREPORT_TITLE</title>
    <script language = ""JavaScript"" >

    function scale(size) {

            width = size;
            height = size;

            var elements = document.getElementsByName(""Image"");

            for (var i = 0; i < elements.length; i++)
            {

                elements.item(i).width = width;
                elements.item(i).height = height;

            }
        }
    </script>
  </head>
  <body>
    <dd>
     <p>FACEALARMREPORT_TITLE<br>
     OUTPUTDATE_TITLE H_OUTPUTDATE</p>
     
     <p>SEARCHCONDITION_TITLE
      <table border=""1"">
       <tr align = ""left"">
        <td> FACESERVERNAME_TITLE </td>
        <td> H_FACESERVERNAME </td>
       </tr>
       <tr align=""left"">
        <td>SEARCHSTARTDATE_TITLE</td>
        <td>H_SEARCHSTARTDATE</td>
       </tr>
       <tr align = ""left"">
        <td> SEARCHENDDATE_TITLE </td>
        <td> H_SEARCHENDDATE </td>
       </tr>
       <tr align = ""left"">
        <td> TARGETAREANAME_TITLE </td>
        <td> H_TARGETAREANAME </td>
       </tr>
       <tr align = ""left"">
        <td> TARGETCAMERANAME_TITLE </td>
        <td> H_TARGETCAMERANAME </td>
       </tr>
       <tr align=""left"">
        <td>CATEGORYNAME_TITLE</td>
        <td>H_CATEGORYNAME</td>
       </tr>
       <tr align=""left"">
        <td>DELETEDALARM_TITLE</td>
        <td>H_DELETEDALARM</td>
       </tr>
       <tr align=""left"">
        <td>INCLUDE_BLACKLIST_ALARM_TITLE</td>
        <td>H_INCLUDE_BLACKLIST_ALARM</td>
       </tr>
       <tr align=""left"">
        <td>INCLUDE_UNREGIST_ALARM_TITLE</td>
        <td>H_INCLUDE_UNREGIST_ALARM</td>
       </tr>
       <tr align = ""left"">
        <td> TARGETFACEIMAGE_TITLE </td>
        <td><center><img src=""H_TARGETFACEIMAGE""width=""120"" height=""120""></center></td>
       </tr>
      </table>
     </p>

     <p align=""right"">IMAGE_SIZE_TITLE
      <button onClick=""scale(120)""><img src=""BTN_MIN"" width=""30"" height=""30""></button>
      <button onClick=""scale(160)""><img src=""BTN_MIDDLE"" width=""30"" height=""30""></button>
      <button onClick=""scale(200)""><img src=""BTN_MAX"" width=""30"" height=""30""></button>
     </p>
     
     <p>SEARCHRESULT_TITLE
      <table border=""1"" id=""tableNo"">
       <tr align=""left"">
        <td>CATEGORYTYPE_TITLE</td>
        <td>SEARCHRESULTTIME_TITLE</td>
        <td>SEARCHRESULTAREANAME_TITLE</td>
        <td>SEARCHRESULTCAMERANAME_TITLE</td>
        <td>SEARCHFACEIMAGE_TITLE</td>
        <td>ENTRYFACEIMAGE_TITLE</td>
        <td>SEARCHRESULTNAME_TITLE</td>
        <td>SEARCHRESULTREMARKS_TITLE</td>
        <td>DELETED_TITLE</td>
        <td>SEARCHRESULTSCORE_TITLE</td>
       </tr>
       <!--STARTLOOP-->
       <tr align=""left"">
        <td>H_CATEGORYTYPE</td>
        <td>H_SEARCHRESULTTIME</td>
        <td>H_SEARCHRESULTAREANAME</td>
        <td>H_SEARCHRESULTCAMERANAME</td>
        <td><center><img src=""H_SEARCHFACEIMAGE""width=""120"" height=""120"" name=""Image""></center></td>
        <td><center><img src=""H_ENTRYFACEIMAGE""width=""120"" height=""120"" name=""Image""></center></td>
        <td>H_SEARCHRESULTNAME</td>
        <td style = ""word-break: break-all;"" > H_SEARCHRESULTREMARKS </ td >
        <td>H_DELETED</td>
        <td>H_SEARCHRESULTSCORE</td>
       </tr>
       <!--STOPLOOP-->
      </table>
     </p>
    </dd>
  </body>
</html>
";
        /// <summary>
        /// An editable template in an "html" folder next to the assembly takes precedence over the
        /// built-in constant, but it must still pass HTMLFormatCheck.
        /// </summary>
        private string _defaultHTMLFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\html\\FormatFaceAlarmHistory.html";
        private string _AreaHTMLFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\html\\FormatFaceAlarmHistoryArea.html";
        /// <summary>
        /// Both are chosen at the start of each WriteHTML run, depending on whether area support is
        /// enabled.
        /// </summary>
        private string _HTMLFilePath = "";
        private string _HTML_DEFAULT = "";

        /// <summary>
        /// Filled by _sfd_FileOk. For a chosen path C:\out\alm_1.htm they become C:\out\alm_1,
        /// C:\out\alm_1\alm_1.htm and, in OutputThread, C:\out\alm_1\Image.
        /// </summary>
        private string _mainFolderPath = "";
        private string _outputFilePath = "";
        private string _outputImageFolderPath = "";
        /// <summary>
        /// Cancel is set by the Cancel button or by closing the window; failure is set by any error
        /// path, together with _errorMessage, which the Yes button later displays.
        /// </summary>
        private bool _outputCancelFlag = false;
        private bool _outputFailureFlag = false;
        private string _errorMessage = null;


        /// <summary>
        /// Every file this run writes into the image folder is recorded here, so FileCloseAndDelete
        /// can tell its own files from files that were already there.
        /// </summary>
        private List<SearchResult> _resultList = new List<SearchResult>();
        private List<string> _getImagePathList = new List<string>();
        private bool _getImageFlag = true;

        /// <summary>
        /// Invariant-culture format shared by the output date and the search range dates, which
        /// SummerTimeString may then mark.
        /// </summary>
        private string _strDayFormat = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// Cleared on every AddMessage call, so it only ever holds the latest message.
        /// </summary>
        private StringBuilder _dialogMsg = new StringBuilder();
        /// <summary>
        /// Held by the worker around the header and each row, and by the Cancel button, so a cancel
        /// never deletes files in the middle of a row.
        /// </summary>
        private object _lockobj = new object();

        /// <summary>
        /// 出力中から終了時にfalseにしている
        /// </summary>
        private bool _outputFlag = false;
        /// <summary>
        /// True from the start of OutputThread until CallbackMethod runs, including when output
        /// fails before the worker is started.
        /// </summary>
        public bool OutputFlag
        {
            get
            {
                return _outputFlag;
            }
        }

        /// <summary>
        /// Null until the first worker is created; CallbackMethod uses null to tell that the dialog
        /// has not been shown yet and must be opened to display an error.
        /// </summary>
        private Thread _outputThread = null;

        //プロパティのパラメータは残しておく
        public bool _deleteAlarm = true;
        /// <summary>
        /// Overwritten by each OutputThread call and read by WriteLine for the blacklist and
        /// unregistered rows of the area template.
        /// </summary>
        public bool _blackListAlarm = true;
        public bool _unregisteredAlarm = true;


        #region コンストラクタ

        /// <summary>
        /// Resources are loaded through pack URIs and converted to System.Drawing bitmaps here, so
        /// the worker thread can save them later without touching WPF image objects.
        /// </summary>
        public OutputDialog()
        {
            InitializeComponent();

            string bmpFailsePath = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/downloadFalse.png";
            string bmpSmallPath = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/picSmall.png";
            string bmpMiddlePath = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/picMiddle.png";
            string bmpLargePath = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/picLarge.png";

            // GetFileName keeps the text after the last '/', e.g. "downloadFalse.png", and
            // SaveBitmap later picks the PNG encoder from that extension.
            _bitmapFailse = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(bmpFailsePath, UriKind.RelativeOrAbsolute)));
            _bitmapFailseFileName = GetFileName(bmpFailsePath);
            _smallIcon = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(bmpSmallPath, UriKind.RelativeOrAbsolute)));
            _smallFileName = GetFileName(bmpSmallPath);
            _middleIcon = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(bmpMiddlePath, UriKind.RelativeOrAbsolute)));
            _middleFileName = GetFileName(bmpMiddlePath);
            _largeIcon = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(bmpLargePath, UriKind.RelativeOrAbsolute)));
            _largeFileName = GetFileName(bmpLargePath);

        }

        #endregion

        #region 透過画像出力

        /// <summary>
        /// Switches the dialog among its layouts: 0 shows the progress grid with Cancel, 1 shows
        /// the message with Yes/No, 2 shows the message with Close only. Any other value updates
        /// the message buffer and nothing else. Errors are rethrown wrapped in
        /// FaceMatchingException.
        /// </summary>
        public void AddMessage(string msg, int checkBtnSelect = 0, bool errorFlag = false)
        {
            try
            {
                _dialogMsg.Clear();

                if (string.Empty.Equals(_dialogMsg.ToString()))
                {
                    _dialogMsg.Append(msg);
                }
                else
                {
                    _dialogMsg.Append(Environment.NewLine);
                    _dialogMsg.Append(msg);
                }

                switch (checkBtnSelect)
                {
                    case 0:
                        buttonCancel.Visibility = Visibility.Visible;
                        progressGrid.Visibility = Visibility.Visible;

                        buttonYes.Visibility = Visibility.Collapsed;
                        buttonNo.Visibility = Visibility.Collapsed;
                        buttonClose.Visibility = Visibility.Collapsed;
                        massageGrid.Visibility = Visibility.Hidden;

                        progressmessage.Text = _dialogMsg.ToString();
                        break;
                    case 1:
                        buttonYes.Visibility = Visibility.Visible;
                        buttonNo.Visibility = Visibility.Visible;
                        massageGrid.Visibility = Visibility.Visible;

                        buttonCancel.Visibility = Visibility.Collapsed;
                        buttonClose.Visibility = Visibility.Collapsed;
                        progressGrid.Visibility = Visibility.Hidden;
                        dialogmessage.Text = _dialogMsg.ToString();
                        // Only layout 1 chooses its icon: alert when errorFlag is set, browser
                        // otherwise; layout 2 always shows the alert icon.
                        if (errorFlag)
                        {
                            image.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/alert.png", UriKind.Relative));
                        }
                        else
                        {
                            image.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/browser.png", UriKind.Relative));
                        }

                        break;
                    case 2:
                        massageGrid.Visibility = Visibility.Visible;
                        buttonClose.Visibility = Visibility.Visible;
                        buttonYes.Visibility = Visibility.Collapsed;
                        buttonNo.Visibility = Visibility.Collapsed;
                        buttonCancel.Visibility = Visibility.Collapsed;
                        progressGrid.Visibility = Visibility.Hidden;

                        dialogmessage.Text = _dialogMsg.ToString();
                        image.Source = new BitmapImage(new Uri("/Lorvolin.FaceMatching;component/Resources/alert.png", UriKind.Relative));
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }

        }

        #region 出力スレッド呼び出し
        /// <summary>
        /// Returns true only when the worker has been started; the final result arrives later
        /// through CallbackMethod. The caller keeps sfdInitSetFlag between calls, so the desktop is
        /// set as the starting folder only on the first call and later dialogs leave
        /// InitialDirectory unset.
        /// </summary>
        public bool OutputThread(FMUnit server, ArrayList cameraList, string cameraName, string startDate, string endDate, bool deleteAlarm, string targetFaceImagePath, string areaName, IEngine sdk, bool blacklistAlarm, bool unregistAlarm, ref bool sfdInitSetFlag, string categoryName)
        {
            try
            {
                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "OutputThread() ： 出力スレッド構築");
                _mainFolderPath = "";
                _outputFilePath = "";
                _outputImageFolderPath = "";
                // Every per-run flag and list is reset here, because the same window object can
                // run several exports.
                _outputCancelFlag = false;
                _outputFailureFlag = false;
                _getImageFlag = true;

                _outputFlag = true;

                _resultList.Clear();
                _getImagePathList.Clear();

                // Progress runs from 0 to 1 as a fraction of rows done; the worker sets it through
                // UpdateProgressBar.
                progressBar.Value = 0;

                // One timestamp serves both the default file name here and the report's output
                // date, since it is passed to the worker as the thread argument.
                DateTime dtNow = DateTime.Now;


                _server = server;
                _cameraList = cameraList;
                _cameraName = cameraName;
                _startDate = startDate;
                _endDate = endDate;

                _deleteAlarm = deleteAlarm;

                _targetFaceImagePath = targetFaceImagePath;
                _areaName = areaName;
                _sdk = sdk;

                _blackListAlarm = blacklistAlarm;
                _unregisteredAlarm = unregistAlarm;
                _categoryName = categoryName;

                _sfd = new System.Windows.Forms.SaveFileDialog();

                //init設定は一回のみ実行
                if (!sfdInitSetFlag)
                {
                    _sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    sfdInitSetFlag = true;
                }

                // Gives, for example, "alm_" followed by the 14 digits of yyyyMMddHHmmss, then
                // ".htm".
                _sfd.FileName = "alm_" + dtNow.ToString("yyyyMMddHHmmss") + ".htm";

                _sfd.Filter = "(*.htm;*.html)|*.htm;*.html";
                // The standard overwrite prompt would check the chosen path, but the file is
                // actually written into a subfolder, so _sfd_FileOk runs its own check against
                // that path instead.
                _sfd.OverwritePrompt = false;
                // FileOk fires before ShowDialog returns OK, so _mainFolderPath and
                // _outputFilePath are already set when the lines below read them.
                _sfd.FileOk += new System.ComponentModel.CancelEventHandler(_sfd_FileOk);
                var showDialogRet = _sfd.ShowDialog();
                if (showDialogRet == System.Windows.Forms.DialogResult.OK)
                {
                    string fileName = Path.GetFileName(_sfd.FileName);

                    var drive = _outputFilePath.StartsWith(@"\\") ? null : new DriveInfo(_outputFilePath);
                    // This converts bytes to megabytes: 52,428,800 bytes / 1024 / 1024 = 50, which
                    // is already refused below. A network path has no drive and is not checked.
                    var megabyte = drive == null ? float.MaxValue : drive.AvailableFreeSpace / 1024f / 1024f;

                    // This failure occurs before any worker exists, so CallbackMethod reports it
                    // on the calling thread right away.
                    if (megabyte <= 50)
                    {
                        _errorMessage = Properties.Resources.STR_FILE_WRITE_ERROR;
                        _outputFailureFlag = true;

                        CallbackMethod();

                        return false;
                    }

                    // Swaps the file name at the end of the output path for "Image", e.g.
                    // C:\out\alm_1\alm_1.htm becomes C:\out\alm_1\Image.
                    _outputImageFolderPath = _outputFilePath.Replace(fileName, "Image");
                    // Creates the main folder as well as the image folder, since CreateDirectory
                    // builds every missing level of the path.
                    _imageSaveDirectory = Directory.CreateDirectory(_outputImageFolderPath);//最後のファイルまで作る

                    if (GetSearchResult != null)
                    {
                        // The results are read once, on the UI thread; the worker never calls back
                        // into the caller for data.
                        RTAlarmDataList[] resultlist = GetSearchResult();

                        foreach (RTAlarmDataList item in resultlist)
                        {
                            SearchResult resultItem = new SearchResult();
                            resultItem.Category = item.categoryText;
                            resultItem.DateTime = item.timestamp;
                            resultItem.CameraName = item.place;
                            //エリア情報を登録する
                            if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
                            {
                                resultItem.AreaName = item.area;
                            }

                            //検知顔画像のパス
                            if (item.matchingFace != null && item.matchingFace.UriSource != null && !string.IsNullOrEmpty(item.matchingFace.UriSource.AbsoluteUri))
                            {
                                resultItem.DCTFaceImagePath = item.matchingFace.UriSource.AbsoluteUri;
                            }
                            else
                            {
                                resultItem.DCTFaceImagePath = item.matchingFaceUri;
                            }

                            //登録顔画像のパス
                            if (item.registeredFace != null && item.registeredFace.UriSource != null && !string.IsNullOrEmpty(item.registeredFace.UriSource.AbsoluteUri))
                            {
                                resultItem.REGFaceImagePath = item.registeredFace.UriSource.AbsoluteUri;
                            }
                            else
                            {
                                resultItem.REGFaceImagePath = item.registeredFaceUri;
                            }

                            //名称・備考は最大文字数で切り詰める
                            int maxLength = 100;
                            string nameStr = string.IsNullOrEmpty(item.firstName) ? "" : item.firstName;
                            if (nameStr.Length > maxLength)
                            {
                                resultItem.Name = nameStr.Substring(0, maxLength) + " ...";
                            }
                            else
                            {
                                resultItem.Name = nameStr;
                            }

                            string remarksStr = string.IsNullOrEmpty(item.remarks) ? "" : item.remarks;
                            if (remarksStr.Length > maxLength)
                            {
                                resultItem.Remarks = remarksStr.Substring(0, maxLength) + "...";
                            }
                            else
                            {
                                resultItem.Remarks = remarksStr;
                            }

                            // A record counts as deleted when its deleted marker is visible; the
                            // report shows a check mark for it.
                            if (item.DeletedAlarmVisibility == Visibility.Visible)
                            {
                                resultItem.DeletedCheck = true;
                            }
                            else
                            {
                                resultItem.DeletedCheck = false;
                            }
                            resultItem.Score = item.similarity;
                            // Only a detect_status of exactly "1" marks a row as unregistered;
                            // CreateResult then shows "-" in place of its category, name, remarks
                            // and score.
                            resultItem.Unregist = !string.IsNullOrEmpty(item.detect_status) && item.detect_status == "1";

                            _resultList.Add(resultItem);
                        }
                    }

                    // The thread takes its argument as an object; WriteHTML casts it back to
                    // DateTime.
                    _outputThread = new System.Threading.Thread(this.WriteHTML);

                    endOutputEvent = new DelegateEndOutputEvent(CallbackMethod);

                    _outputThread.Start(dtNow);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including one from the save dialog or the folder creation,
                // is reported the same way. For example an IOException maps through GetErrorCode
                // to "(FACE00100008)".
                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);

                string exCode = GetErrorCode(ex.GetType().ToString());
                _errorMessage = Properties.Resources.STR_OTHER_ERROR + "(FACE001" + exCode + ")";
                _outputFailureFlag = true;
                CallbackMethod();
                return false;
            }
        }
        #endregion

        #endregion

        #region HTMLファイル記入

        #region LINE WRITE

        /// <summary>
        /// Fills every header token across the whole template and returns the result, leaving the
        /// H_ tokens of the row block for CreateResult. It returns null after setting the error
        /// fields when an icon or the target face cannot be saved, which only happens when the
        /// image folder has disappeared.
        /// </summary>
        private string WriteLine(string line, DateTime date)
        {
            string target = line;

            //report
            WordChange("FACEALARMREPORT_TITLE", Properties.Resources.STR_HTML_TITLE, ref target);
            WordChange("OUTPUTDATE_TITLE", Properties.Resources.STR_OUTPUTDATE_TITLE, ref target);
            WordChange("SEARCHCONDITION_TITLE", Properties.Resources.STR_SEARCHCONDITION_TITLE, ref target);
            WordChange("FACESERVERNAME_TITLE", Properties.Resources.STR_FACESERVERNAME_TITLE, ref target);
            WordChange("SEARCHSTARTDATE_TITLE", Properties.Resources.STR_SEARCHSTARTDATE_TITLE, ref target);
            WordChange("SEARCHENDDATE_TITLE", Properties.Resources.STR_SEARCHENDDATE_TITLE, ref target);
            WordChange("TARGETAREANAME_TITLE", Properties.Resources.STR_TARGETAREANAME_TITLE, ref target);
            WordChange("TARGETCAMERANAME_TITLE", Properties.Resources.STR_TARGETCAMERANAME_TITLE, ref target);
            WordChange("CATEGORYNAME_TITLE", Properties.Resources.STR_03_026, ref target);
            WordChange("DELETEDALARM_TITLE", Properties.Resources.STR_DELETEDALARM_TITLE, ref target);
            WordChange("INCLUDE_BLACKLIST_ALARM_TITLE", Properties.Resources.STR_INCLUDE_BLACKLIST_ALARM_TITLE, ref target);
            WordChange("INCLUDE_UNREGIST_ALARM_TITLE", Properties.Resources.STR_INCLUDE_UNREGIST_ALARM_TITLE, ref target);
            WordChange("TARGETFACEIMAGE_TITLE", Properties.Resources.STR_TARGETFACEIMAGE_TITLE, ref target);
            WordChange("SEARCHRESULT_TITLE", Properties.Resources.STR_SEARCHRESULT_TITLE, ref target);
            WordChange("CATEGORYTYPE_TITLE", Properties.Resources.STR_03_026, ref target);
            WordChange("SEARCHRESULTTIME_TITLE", Properties.Resources.STR_SEARCHRESULTTIME_TITLE, ref target);
            WordChange("SEARCHRESULTAREANAME_TITLE", Properties.Resources.STR_SEARCHRESULTAREANAME_TITLE, ref target);
            WordChange("SEARCHRESULTCAMERANAME_TITLE", Properties.Resources.STR_SEARCHRESULTCAMERANAME_TITLE, ref target);
            WordChange("SEARCHFACEIMAGE_TITLE", Properties.Resources.STR_SEARCHFACEIMAGE_TITLE, ref target);
            WordChange("ENTRYFACEIMAGE_TITLE", Properties.Resources.STR_ENTRYFACEIMAGE_TITLE, ref target);
            WordChange("SEARCHRESULTNAME_TITLE", Properties.Resources.STR_SEARCHRESULTNAME_TITLE, ref target);
            WordChange("SEARCHRESULTREMARKS_TITLE", Properties.Resources.STR_SEARCHRESULTREMARKS_TITLE, ref target);
            WordChange("DELETED_TITLE", Properties.Resources.STR_DELETED_TITLE, ref target);

            // The setting is compared with "True". When similarity is hidden, the whole score
            // header cell is removed, and CreateResult removes the matching row cell so the
            // columns stay aligned.
            if (XmlConfig.GetConstantXmlInfo(XmlConfig.ConstantsXmlConst.SETTING_SIMILARITYVISIBLE) == true.ToString())
            {
                WordChange("SEARCHRESULTSCORE_TITLE", Properties.Resources.STR_SEARCHRESULTSCORE_TITLE, ref target);
            }
            else
            {
                ListLineDelete("SEARCHRESULTSCORE_TITLE", ref target);
            }

            //image size
            WordChange("IMAGE_SIZE_TITLE", Properties.Resources.STR_IMAGE_SIZE, ref target);

            // The icons are written into the image folder on every run, so the finished report
            // does not depend on the application's resources.
            string savedSmallPath = SaveBitmap(_smallIcon, _smallFileName);
            if (savedSmallPath == null)
            {
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;

                return null;
            }
            //スモールアイコン描画
            WordChange("BTN_MIN", savedSmallPath.Replace(@"\", "/"), ref target);
            string savedMiddlePath = SaveBitmap(_middleIcon, _middleFileName);
            if (savedMiddlePath == null)
            {
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;

                return null;
            }
            //ミドルアイコン描画
            WordChange("BTN_MIDDLE", savedMiddlePath.Replace(@"\", "/"), ref target);
            string saveLargePath = SaveBitmap(_largeIcon, _largeFileName);
            if (saveLargePath == null)
            {
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;

                return null;
            }
            //ラージアイコン描画
            WordChange("BTN_MAX", saveLargePath.Replace(@"\", "/"), ref target);

            string dateTimeStringOriginal = date.ToString(_strDayFormat, CultureInfo.InvariantCulture);
            string dateTimeStringDayLight = dateTimeStringOriginal;

            //日付 サマータイム表示
            if (date.IsDaylightSavingTime())
            {
                dateTimeStringDayLight = SummerTimeString(dateTimeStringOriginal);
            }
            WordChange("H_OUTPUTDATE", dateTimeStringDayLight , ref target);
            WordChange("H_FACESERVERNAME", System.Net.WebUtility.HtmlEncode(_server.Name), ref target);

            if (_startDate != null)
            {
                // Parsed and reformatted with the invariant culture; a null start date instead
                // leaves the cell as "-" through WordChange's null branch.
                DateTime dateStart = DateTime.Parse(_startDate, CultureInfo.InvariantCulture);
                _startDate = dateStart.ToString(_strDayFormat, CultureInfo.InvariantCulture);
                //サマータイム
                if (dateStart.IsDaylightSavingTime())
                {
                    _startDate = SummerTimeString(_startDate);
                }

                WordChange("H_SEARCHSTARTDATE", _startDate, ref target);
            }
            else { WordChange("H_SEARCHSTARTDATE", _startDate, ref target); }

            if (_endDate != null)
            {
                DateTime dateEnd = DateTime.Parse(_endDate, CultureInfo.InvariantCulture);
                _endDate = dateEnd.ToString(_strDayFormat, CultureInfo.InvariantCulture);
                //サマータイム
                if (dateEnd.IsDaylightSavingTime())
                {
                    _endDate = SummerTimeString(_endDate);
                }

                WordChange("H_SEARCHENDDATE", _endDate, ref target);
            }
            else { WordChange("H_SEARCHENDDATE", _endDate, ref target); }

            // The default template has no H_TARGETAREANAME token, in which case WordChange leaves
            // the text unchanged.
            WordChange("H_TARGETAREANAME", System.Net.WebUtility.HtmlEncode(_areaName), ref target);

            _cameraName = null;
            var cameraIdList = new List<Guid>();
            CameraInfo.GetServerCameraInfo(_server, out cameraIdList);
            // The cameras are listed one per line only when the selection differs in size from the
            // server's full camera list; an equal count prints the "all cameras" label. An empty
            // selection on a server that has cameras leaves _cameraName null, and the cell shows
            // "-".
            if (cameraIdList.Count != _cameraList.Count)
            {
                foreach (var camera in _cameraList)
                {
                    _cameraName += System.Net.WebUtility.HtmlEncode(((TreeInfo)camera).dispName) + "<br>";
                }
            }
            else
            {
                _cameraName = Properties.Resources.STR_CAMERA_ALL_SELECT;
            }

            WordChange("H_TARGETCAMERANAME", _cameraName, ref target);
            // With no category, the whole search-condition table row is removed rather than shown
            // with "-".
            if (string.IsNullOrEmpty(_categoryName))
            {
                SearchCondLineDelete("H_CATEGORYNAME", ref target);
            }
            else
            {
                WordChange("H_CATEGORYNAME", System.Net.WebUtility.HtmlEncode(_categoryName), ref target);
            }
            if (_deleteAlarm)
            {
                WordChange("H_DELETEDALARM", Properties.Resources.H_DELETEDALARM_TRUE, ref target);
            }
            else
            {
                WordChange("H_DELETEDALARM", Properties.Resources.H_DELETEDALARM_FALSE, ref target);
            }
            if (_blackListAlarm)
            {
                WordChange("H_INCLUDE_BLACKLIST_ALARM", Properties.Resources.H_INCLUDE_UNREGIST_ALARM_TRUE, ref target);                
            }
            else
            {
                WordChange("H_INCLUDE_BLACKLIST_ALARM", Properties.Resources.H_INCLUDE_BLACKLIST_ALARM_FALSE, ref target);
            }
            if (_unregisteredAlarm)
            {
                WordChange("H_INCLUDE_UNREGIST_ALARM", Properties.Resources.H_INCLUDE_UNREGIST_ALARM_TRUE, ref target);
            }
            else
            {
                WordChange("H_INCLUDE_UNREGIST_ALARM", Properties.Resources.H_INCLUDE_UNREGIST_ALARM_FALSE, ref target);
            }

            // The target face is downloaded into the image folder like the result faces; without a
            // target, WordChange's img branch replaces the entire image cell with "-".
            if (_targetFaceImagePath != null)
            {
                string getTargetFacePath = ImageDownLoad(_targetFaceImagePath);

                if (getTargetFacePath == null)
                {
                    _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                    _outputFailureFlag = true;

                    return null;
                }

                WordChange("H_TARGETFACEIMAGE", getTargetFacePath.Replace(@"\", "/"), ref target);
            }
            else
            {
                WordChange("H_TARGETFACEIMAGE", null, ref target);
            }
            return target;
        }

        #endregion

        #region RESULT WRITE

        /// <summary>
        /// Fills one copy of the row block for one result. Text values are HTML-encoded, and the
        /// name, remarks, area, camera and category columns also pass through the CSV escape. It
        /// returns null only when a download finds the image folder gone, after setting the error
        /// fields.
        /// </summary>
        private string CreateResult(string line, SearchResult resultData)
        {
            String target = line;

            //媒体
            if (resultData.Unregist)
            {
                WordChange("H_CATEGORYTYPE", null, ref target);
            }
            else
            {
                WordChangeCSV("H_CATEGORYTYPE", System.Net.WebUtility.HtmlEncode(resultData.Category), ref target);
            }

            //記録時間
            WordChange("H_SEARCHRESULTTIME", System.Net.WebUtility.HtmlEncode(resultData.DateTime), ref target);

            //エリア情報を登録する
            WordChangeCSV("H_SEARCHRESULTAREANAME", System.Net.WebUtility.HtmlEncode(resultData.AreaName), ref target);

            //記録カメラ
            WordChangeCSV("H_SEARCHRESULTCAMERANAME", System.Net.WebUtility.HtmlEncode(resultData.CameraName), ref target);

            //顔画像1
            // A row without an image URL shows "-"; otherwise null means the image folder is
            // missing, since a failed download returns the fallback path.
            string getDCTFacePath = string.IsNullOrEmpty(resultData.DCTFaceImagePath) ? null : ImageDownLoad(resultData.DCTFaceImagePath);
            if (!string.IsNullOrEmpty(resultData.DCTFaceImagePath) && getDCTFacePath == null)
            {
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;

                return null;
            }

            // A missing URL leaves a null path, which turns the image cell into "-"; otherwise
            // backslashes become '/' to form a relative link.
            WordChange("H_SEARCHFACEIMAGE", getDCTFacePath == null ? null : getDCTFacePath.Replace(@"\", "/"), ref target);

            //顔画像2
            string getREGFacePath = string.IsNullOrEmpty(resultData.REGFaceImagePath) ? null : ImageDownLoad(resultData.REGFaceImagePath);
            // Same rule as the detected face: a URL that yields no file means the image folder is
            // gone.
            if (!string.IsNullOrEmpty(resultData.REGFaceImagePath) && getREGFacePath == null)
            {
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
                _outputFailureFlag = true;

                return null;
            }
            WordChange("H_ENTRYFACEIMAGE", getREGFacePath == null ? null : getREGFacePath.Replace(@"\", "/"), ref target);

            // Unregistered rows have no registered person, so their name and remarks cells show
            // "-".
            if (resultData.Unregist)
            {
                //名称
                WordChange("H_SEARCHRESULTNAME", null, ref target);
                //備考
                WordChange("H_SEARCHRESULTREMARKS", null, ref target);
            }
            else
            {
                //名称
                WordChangeCSV("H_SEARCHRESULTNAME", System.Net.WebUtility.HtmlEncode(resultData.Name), ref target);

                //備考
                WordChangeCSV("H_SEARCHRESULTREMARKS", System.Net.WebUtility.HtmlEncode(resultData.Remarks), ref target);
            }
            //削除対象
            if (resultData.DeletedCheck)
            {
                // HTML character reference for a check mark; cells for rows that are not deleted
                // show "-".
                WordChange("H_DELETED", @"&#10003;", ref target);
            }
            else
            {
                WordChange("H_DELETED", null, ref target);
            }

            // Must match the header decision in WriteLine, so the row gains or loses its score
            // cell exactly as the header did.
            if (XmlConfig.GetConstantXmlInfo(XmlConfig.ConstantsXmlConst.SETTING_SIMILARITYVISIBLE) == true.ToString())
            {
                if (resultData.Unregist)
                {
                    WordChange("H_SEARCHRESULTSCORE", null, ref target);
                }
                else
                {
                    WordChange("H_SEARCHRESULTSCORE", System.Net.WebUtility.HtmlEncode(resultData.Score), ref target);
                }
            }
            else
            {
                ListLineDelete("H_SEARCHRESULTSCORE", ref target);
            }

            return target;

        }
        #endregion



        #endregion

        #region 共通処理

        //サマータイム文字列置き換え
        private string SummerTimeString(string dateTime)
        {
            //スペースで分割
            string[] dateTimeSplit = dateTime.Split(' ');
            // For "yyyy/MM/dd HH:mm:ss" the parts are the date and the time, and the result is
            // "yyyy/MM/dd *HH:mm:ss". With three parts "a b c" it gives "a *b c", and with one
            // part "a" it gives "a *".
            string dateTimeRecombination = "";
            for (int i = 0; i < dateTimeSplit.Length; i++)
            {
                dateTimeRecombination += dateTimeSplit[i];
                //配列が0つ目なら'*'を追加
                if (i == 0)
                {
                    dateTimeRecombination += " *";

                }
                //配列の最後尾出なければ空白を追加
                else if (i != dateTimeSplit.Length - 1)
                {
                    dateTimeRecombination += " ";
                }
            }

            return dateTimeRecombination;
        }

        //文字の置き換え
        //imgタグがある場合の置き換え、置き換える元の文字がなくてもnullではなく空の文字を返す共通処理
        private void WordChange(string originWord, string changeWord, ref string line)
        {
            // Does nothing when the token is absent, which lets one method serve both templates. A
            // non-null value replaces every occurrence of the token.
            if (line.Contains(originWord))
            {
                if (changeWord != null)
                {
                    line = line.Replace(originWord, changeWord);
                }
                else
                {
                    // For an image token, the content of the whole cell, from the nearest
                    // preceding "<td>" to the next "</td>", becomes "-". For example
                    // <td><center><img src="H_X" ...></center></td> becomes <td>-</td>. This
                    // relies on the token appearing once, since only the text around its first
                    // occurrence is kept.
                    if (line.Contains("img src=\"" + originWord))
                    {
                        string[] temp = line.Split(new string[] { originWord }, StringSplitOptions.None);
                        int start1 = temp[0].LastIndexOf("<td>");
                        int end1 = temp[1].IndexOf("</td>");
                        string firstHalf = temp[0].Remove(start1 + 4);
                        string latterHalf = temp[1].Remove(0, end1);

                        line = firstHalf + "-" + latterHalf;
                    }
                    else
                    {
                        // A plain text token becomes "-" directly.
                        line = line.Replace(originWord, "-");
                    }
                }
            }
        }

        //CSV用のエスケープシーケンス処理を施したものを置換する。文字の置き換え
        //imgタグがある場合の置き換え、置き換える元の文字がなくてもnullではなく空の文字を返す共通処理
        private void WordChangeCSV(string originWord, string orgChangeWord, ref string line)
        {
            //CSVエスケープシーケンス処理を実施する
            string changeWord = CommonUtil.GetCSVEscapeString(orgChangeWord);

            // Identical to WordChange apart from the escaping above; a null after escaping takes
            // the same "-" branches.
            if (line.Contains(originWord))
            {
                if (changeWord != null)
                {
                    line = line.Replace(originWord, changeWord);
                }
                else
                {
                    if (line.Contains("img src=\"" + originWord))
                    {
                        string[] temp = line.Split(new string[] { originWord }, StringSplitOptions.None);
                        int start1 = temp[0].LastIndexOf("<td>");
                        int end1 = temp[1].IndexOf("</td>");
                        string firstHalf = temp[0].Remove(start1 + 4);
                        string latterHalf = temp[1].Remove(0, end1);

                        line = firstHalf + "-" + latterHalf;
                    }
                    else
                    {                        
                        line = line.Replace(originWord, "-");
                    }
                }
            }
        }

        /// <summary>
        /// Removes the entire cell that holds the token, including both tags ("&lt;/td&gt;" is 5
        /// characters), e.g. &lt;td&gt;A&lt;/td&gt;&lt;td&gt;X&lt;/td&gt; becomes
        /// &lt;td&gt;A&lt;/td&gt;. The token must be present; HTMLFormatCheck guarantees this for
        /// both score tokens.
        /// </summary>
        private void ListLineDelete(string originWord, ref string line)
        {
            string[] temp = line.Split(new string[] { originWord }, StringSplitOptions.None);
            int start = temp[0].LastIndexOf("<td>");
            int end = temp[1].IndexOf("</td>");

            string firstHalf = temp[0].Remove(start);
            string latterHalf = temp[1].Remove(0, end + 5);

            line = firstHalf + latterHalf;
        }


        //検索結果がなかった場合、検索条件を削除する
        private void SearchCondLineDelete(string originWord, ref string html)
        {
            // Removes the whole table row, from the "<tr" before the token to the "</tr>" after
            // it. A missing token or tag, or any exception, leaves the text unchanged.
            try
            {
                if (html.IndexOf(originWord) < 0)
                {
                    return;
                }

                string[] temp = html.Split(new string[] { originWord }, StringSplitOptions.None);
                int start = temp[0].LastIndexOf("<tr");
                if (start < 0)
                {
                    return;
                }
                int end = temp[1].IndexOf("</tr>");
                if (end < 0)
                {
                    return;
                }

                string firstHalf = temp[0].Remove(start);
                string latterHalf = temp[1].Remove(0, end + "</tr>".Length);

                html = firstHalf + latterHalf;
            }
            catch
            {
                //処理を行わない
            }
        }
        #endregion

        #region 画像DL
        /// <summary>
        /// Downloads one image into the image folder and returns its report-relative path. A failed
        /// request still returns a path, that of the saved fallback bitmap, so null only means the
        /// image folder vanished, for instance because Cancel deleted it. The Uri is built before
        /// the try block, so a malformed URL escapes to the caller.
        /// </summary>
        private string ImageDownLoad(string imagePath)
        {
            WebResponse myRes = null;
            Stream myResStream = null;
            FileStream fileOut = null;
            HttpWebRequest myReq = null;
            string filePathHtml = "";
            string filePathFull = "";
            Uri pathUri = new Uri(imagePath);
            string encKey = null;

            JsonUtil jsonHelper = new JsonUtil();

            // The key comes from the first configured server whose node list, or its own IP when
            // it has no nodes, matches the URL's host; no match leaves the download unencrypted.
            foreach (XmlConfig.ServerInfo serverInfo in XmlConfig.GetAllServer())
            {
                if (serverInfo.FMNodeList != null && serverInfo.FMNodeList.Count > 0)
                {
                    foreach (String nodeIp in serverInfo.FMNodeList)
                    {
                        if (nodeIp == pathUri.Host)
                        {
                            encKey = jsonHelper.createEncryptKey(serverInfo.EncryptionKey);
                            break;
                        }
                    }
                    if (encKey != null)
                    {
                        break;
                    }
                }
                else
                {
                    if (serverInfo.IpAddr == pathUri.Host)
                    {
                        encKey = jsonHelper.createEncryptKey(serverInfo.EncryptionKey);
                        break;
                    }
                }
            }

            try
            {
                Random check = new Random();
                // The time and random suffix make each request URL distinct.
                myReq = (HttpWebRequest)WebRequest.Create(imagePath + "?thumb=" + DateTime.UtcNow.ToString("HHmmssfff") + check.Next(1000));
                //요청 결과 타임 5초로 설정
                myReq.Timeout = 5000;
                // Each request waits at most 5000 ms, with no proxy.
                myReq.Proxy = null;

                //保存するファイルのフルパス
                string[] getFilename = imagePath.Split('/');
                // The local file takes the last '/' segment of the URL as its name.
                filePathFull = _outputImageFolderPath + "\\" + getFilename[getFilename.Length - 1];
                filePathHtml = "Image\\" + getFilename[getFilename.Length - 1];

                myRes = myReq.GetResponse();
                myResStream = myRes.GetResponseStream();

                // An encrypted response is buffered whole in memory, decrypted into a new stream,
                // and rewound before the copy loop reads it.
                if (!String.IsNullOrEmpty(encKey))
                {
                    using (MemoryStream cryptStream = new MemoryStream())
                    {
                        myResStream.CopyTo(cryptStream);
                        myResStream.Close();
                        myResStream = CryptgraphyAES.Decrypt(cryptStream, encKey);
                        myResStream.Seek(0, SeekOrigin.Begin);
                    }
                }

                fileOut = new FileStream(filePathFull, FileMode.Create, FileAccess.Write);
                // Recorded as soon as the file is created, so cleanup removes even a partly
                // written image.
                _getImagePathList.Add(filePathFull);

                //ダウンロードしたデータを保存するバイト型配列
                byte[] downloadBuffer = new byte[1024];

                while (true)
                {
                    //ダウンロード先までのディレクトリが存在しているのか確認
                    if (Directory.Exists(_outputImageFolderPath))
                    {
                        //ストリームからバイト型配列にデータをダウンロード
                        int bytesSize = myResStream.Read(downloadBuffer, 0, downloadBuffer.Length);

                        //ダウンロードが終わったらwhileから抜け出す
                        if (bytesSize == 0)
                        {
                            break;
                        }

                        //ダウンロードしたデータをファイルに保存
                        fileOut.Write(downloadBuffer, 0, bytesSize);
                    }
                    else
                    {
                        //ディレクトリが存在していない場合、ダウンロードを終了する
                        return null;
                    }
                }

                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "画像ダウンロード成功");
                downloadBuffer.Initialize();

                //ダウンロードしたデータを返す フォルダー名も加える 
                return filePathHtml;
            }
            catch (Exception)
            {
                // Any failure, such as a timeout, an HTTP error or a decryption error, is replaced
                // by the fallback bitmap so the row still renders.
                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "画像ダウンロード失敗");
                _getImageFlag = false;
                filePathHtml = SaveBitmap(_bitmapFailse, _bitmapFailseFileName);
                return filePathHtml;
            }
            finally
            {
                // Everything is released whether the download succeeded, failed or returned null
                // from inside the loop.
                if (myReq != null)
                {
                    myReq.Abort();
                    myReq = null;
                }
                if (myRes != null)
                {
                    myRes.Close();
                    myRes = null;
                }
                if (myResStream != null)
                {
                    myResStream.Close();
                    myResStream.Dispose();
                    myResStream = null;
                }
                if (fileOut != null)
                {
                    fileOut.Close();
                    fileOut.Dispose();
                    fileOut = null;
                }
            }
        }
        #endregion

        #region ビットマップのみの処理

        //CMのBITMAPをSystem.Drawing.Bitmapに変換
        private System.Drawing.Bitmap ConvertBitmapImageToBitmap(BitmapImage bitmapImage)
        {
            // Null input gives a null result. The image is frozen, encoded to BMP in memory and
            // decoded by System.Drawing; the copy at the end is needed because a Bitmap built from
            // a stream depends on that stream, which is closed afterwards.
            System.Drawing.Bitmap returnBitmap = null;
            if (bitmapImage != null)
            {
                //Freeze追加
                if (bitmapImage.CanFreeze)
                {
                    CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "ConvertBitmapImageToBitmap() Frozen");
                    bitmapImage.Freeze();
                }

                MemoryStream stream = new MemoryStream();
                BitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));

                encoder.Save(stream);
                using (System.Drawing.Bitmap streamBitmap = new System.Drawing.Bitmap(stream))
                {
                    returnBitmap = new System.Drawing.Bitmap(streamBitmap);
                }

                stream.Close();

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                    stream = null;
                }
            }
            return returnBitmap;
        }

        //パスからファイル名を取得
        private string GetFileName(string filePath)
        {
            // Returns the text after the last '/', or the whole string when there is none.
            string returnName = null;
            string[] tempName = filePath.Split('/');
            returnName = tempName[tempName.Length - 1];
            return returnName;
        }

        //パスからBitmapを保存
        private string SaveBitmap(System.Drawing.Bitmap bitmap, string FileName)
        {

            // Saves a copy into the image folder, choosing the encoder from the extension (JPEG
            // when it is none of .jpg, .bmp or .png), and records the path. It returns null only
            // when the folder is missing; a null bitmap skips the save but still returns the
            // relative path.
            if (bitmap != null)
            {
                //Clone追加
                var cloneBitmap = new System.Drawing.Bitmap(bitmap);

                //フォルダが存在しているかを確認
                if (Directory.Exists(_outputImageFolderPath))
                {
                    System.Drawing.Imaging.ImageFormat encoder = System.Drawing.Imaging.ImageFormat.Jpeg;
                    if (FileName.EndsWith(".jpg"))
                        encoder = System.Drawing.Imaging.ImageFormat.Jpeg;
                    else if (FileName.EndsWith(".bmp"))
                        encoder = System.Drawing.Imaging.ImageFormat.Bmp;
                    else if (FileName.EndsWith(".png"))
                        encoder = System.Drawing.Imaging.ImageFormat.Png;

                    cloneBitmap.Save(_outputImageFolderPath + "\\" + FileName, encoder);
                    _getImagePathList.Add(_outputImageFolderPath + "\\" + FileName);
                }
                else
                {
                    //ディレクトリが存在しない場合、処理を終了する
                    return null;
                }
                cloneBitmap.Dispose();
            }
            return "Image\\" + FileName;
        }
        #endregion

        #region フォーマットチェック
        /// <summary>
        /// 指定のhtmlにhistory出力用のマーク(特定文字列)が存在するか？
        /// </summary>
        /// <param name="checktxt"></param>
        /// <returns></returns>
        private bool HTMLFormatCheck(string checktxt)
        {
            // Requires the tokens both templates share, including the two score tokens that
            // ListLineDelete must find. Tokens used only by the area template are optional, since
            // WordChange skips absent tokens.
            if (checktxt.Contains("FACEALARMREPORT_TITLE") && checktxt.Contains("OUTPUTDATE_TITLE")
                && checktxt.Contains("SEARCHCONDITION_TITLE") && checktxt.Contains("FACESERVERNAME_TITLE")
                && checktxt.Contains("SEARCHSTARTDATE_TITLE") && checktxt.Contains("SEARCHENDDATE_TITLE")
                && checktxt.Contains("TARGETCAMERANAME_TITLE") && checktxt.Contains("DELETEDALARM_TITLE")
                && checktxt.Contains("TARGETFACEIMAGE_TITLE")
                && checktxt.Contains("SEARCHRESULT_TITLE") && checktxt.Contains("CATEGORYTYPE_TITLE")
                && checktxt.Contains("SEARCHRESULTTIME_TITLE") && checktxt.Contains("SEARCHRESULTCAMERANAME_TITLE")
                && checktxt.Contains("SEARCHFACEIMAGE_TITLE")
                && checktxt.Contains("ENTRYFACEIMAGE_TITLE") && checktxt.Contains("DELETED_TITLE")
                && checktxt.Contains("SEARCHRESULTSCORE_TITLE")
                && checktxt.Contains("H_OUTPUTDATE") && checktxt.Contains("H_FACESERVERNAME")
                && checktxt.Contains("H_SEARCHSTARTDATE") && checktxt.Contains("H_SEARCHENDDATE")
                && checktxt.Contains("H_TARGETCAMERANAME") && checktxt.Contains("H_DELETEDALARM")
                && checktxt.Contains("H_TARGETFACEIMAGE")
                && checktxt.Contains("H_CATEGORYTYPE") && checktxt.Contains("H_SEARCHRESULTTIME")
                && checktxt.Contains("H_SEARCHRESULTCAMERANAME") && checktxt.Contains("H_SEARCHFACEIMAGE")
                && checktxt.Contains("H_ENTRYFACEIMAGE") && checktxt.Contains("H_DELETED")
                && checktxt.Contains("H_SEARCHRESULTSCORE") && checktxt.Contains("BTN_MIN")
                && checktxt.Contains("BTN_MIDDLE") && checktxt.Contains("BTN_MAX")
                && checktxt.Contains("IMAGE_SIZE_TITLE"))
            {
                return true;
            }
            else
                return false;
        }

        #endregion

        #region 出力

        /// <summary>
        /// Carries the completed fraction, e.g. 0.75 after the 3rd of 4 rows.
        /// </summary>
        private delegate void UpdateProgressBarDelegate(double val);

        /// <summary>
        /// Runs on the worker thread. Every exit, whether success, format error, null from
        /// WriteLine or CreateResult, cancel or exception, passes through the finally block, which
        /// closes the files and hands control to CallbackMethod on the UI thread.
        /// </summary>
        private void WriteHTML(object dtNow)
        {
            CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "HTML出力開始");

            try
            {
                if (CommonUtil.IsEnableArea(CommonUtil.GetAsmSDK()))
                {
                    _HTML_DEFAULT = HTML_AREA;
                    _HTMLFilePath = _AreaHTMLFilePath;
                }
                else
                {
                    _HTML_DEFAULT = HTML_DEFAULT;
                    _HTMLFilePath = _defaultHTMLFilePath;
                }

                // Opening the writer creates or truncates the report file first, so an early exit
                // still leaves an empty file for cleanup to find.
                _writeHTMLFile = new StreamWriter(_outputFilePath, false, Encoding.GetEncoding("UTF-8"));

                var date = (DateTime)dtNow;

                string html = "";

                // A missing external template falls back to the built-in one, which passes
                // HTMLFormatCheck.
                if (!File.Exists(_HTMLFilePath))
                {
                    html = _HTML_DEFAULT;
                }
                else
                {
                    _readHTMLFile = new StreamReader(_HTMLFilePath);
                    html = _readHTMLFile.ReadToEnd();

                }

                if (!HTMLFormatCheck(html))
                {
                    _outputFailureFlag = true;
                    _errorMessage = Properties.Resources.STR_HTMLFILE_FORMAT_ERROR;

                    return;//CallBackMethodへ
                }

                // WriteLine runs inside _lockobj, like each row, so a cancel waits for the header.
                // A null here means the error fields are already set.
                string firsthalf = null;
                lock (_lockobj)
                {
                    firsthalf = WriteLine(html, date);//置き換えるべきところを置き換えた文章line
                }
                if (firsthalf == null)
                {
                    return;
                }

                // tempfirst[0] is everything before the row block; templast[0] is the block itself
                // and templast[1] is everything after it.
                string[] tempfirst = firsthalf.Split(new string[] { "<!--STARTLOOP-->" }, StringSplitOptions.None);
                string[] templast = tempfirst[1].Split(new string[] { "<!--STOPLOOP-->" }, StringSplitOptions.None);
                StringBuilder linenew = new StringBuilder();

                int resultCnt = 1;
                // Each row is built under the lock and after a cancel check, so a cancel lands
                // between rows and the next pass returns.
                foreach (var resultData in _resultList)
                {
                    lock (_lockobj)
                    {
                        if (!_outputCancelFlag)
                        {
                            //置き換えるべきではない部分の結果の情報を検索結果から抽出してくる
                            var resultLine = CreateResult(templast[0], resultData);
                            if (resultLine == null)
                            {
                                return;
                            }
                            //置き換える文章line=新しいリストのライン
                            linenew.Append(resultLine);
                            // Queued asynchronously so the worker does not wait for the UI; the
                            // fraction passes through UpdateProgressBar.
                            progressBar.Dispatcher.BeginInvoke(new UpdateProgressBarDelegate(UpdateProgressBar), (double)resultCnt / (double)_resultList.Count);
                        }
                        else
                        {
                            return;
                        }
                        resultCnt++;
                    }
                }

                // The document reaches disk only here, in one write, under the lock and only if no
                // cancel has closed the writer. Every earlier return leaves an empty file, which
                // the cleanup in CallbackMethod removes.
                lock (_lockobj)
                {
                    if (_outputCancelFlag)
                    {
                        return;
                    }
                    _writeHTMLFile.WriteLine(tempfirst[0] + linenew.ToString() + templast[1]);
                }

                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "HTML出力終了");

            }
            catch (UnauthorizedAccessException ex)
            {
                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);

                _errorMessage = Properties.Resources.STR_FILE_WRITE_ERROR;

                _outputFailureFlag = true;
            }
            catch (System.Security.SecurityException ex)
            {
                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);

                _errorMessage = Properties.Resources.STR_FILE_WRITE_ERROR;

                _outputFailureFlag = true;
            }
            catch (DirectoryNotFoundException ex)
            {
                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
         
                _errorMessage = Properties.Resources.STR_FILE_NOT_FOUND_ERROR;

                _outputFailureFlag = true;
            }
            catch (Exception ex)
            {
                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
                string exCode = GetErrorCode(ex.GetType().ToString());
                _errorMessage = Properties.Resources.STR_OTHER_ERROR + "(FACE002" + exCode + ")";

                _outputFailureFlag = true;
            }
            finally
            {
                if (_writeHTMLFile != null)
                {
                    _writeHTMLFile.Close();
                    _writeHTMLFile.Dispose();
                    _writeHTMLFile = null;
                }
                if (_readHTMLFile != null)
                {
                    _readHTMLFile.Close();
                    _readHTMLFile.Dispose();
                    _readHTMLFile = null;
                }
                // Forces a collection after the downloaded images and large strings of the run are
                // released.
                GC.Collect();

                // Invoke blocks until CallbackMethod finishes on the UI thread, so the worker ends
                // only after the outcome is shown.
                this.Dispatcher.Invoke(new DelegateEndOutputEvent(endOutputEvent.Invoke));
            }
        }
        /// <summary>
        /// 出力完了後メソッド
        /// </summary>
        private void CallbackMethod()
        {
            // Three outcomes follow: success asks whether to open the report; failure deletes the
            // partial output and offers the error; cancel deletes the partial output and closes
            // the window.
            _outputFlag = false;

            if (!_outputFailureFlag && !_outputCancelFlag)
            {
                AddMessage(Properties.Resources.STR_HTML_RESULT_TITLE, BTN_SET_SELECT, _outputFailureFlag);
            }
            else
            {
                FileCloseAndDelete();

                if (!_outputCancelFlag)
                {
                    AddMessage(Properties.Resources.STR_OUTPUT_ERROR_TITLE, BTN_SET_SELECT, _outputFailureFlag);
                    // A null worker means the failure happened in OutputThread before the dialog
                    // was ever shown, so it is opened modally here to display the error.
                    if (_outputThread == null)
                    {
                        this.ShowDialog();
                    }
                }
                else
                {
                    Close();
                }
            }

        }

        private void UpdateProgressBar(double val)
        {
            progressBar.Value = val;
        }

        #endregion

        #region キャンセル時（出力中以外）と失敗時に動く出力ファイル削除処理
        /// <summary>
        /// Deletes this run's output while sparing anything else the user keeps there. The main
        /// folder's contents decide the scope: 1 deletes only the HTML and this run's images, 2
        /// deletes the HTML and the whole image folder, 3 deletes the whole main folder.
        /// </summary>
        private void FileCloseAndDelete()
        {
            //生成ファイル削除
            if (_writeHTMLFile != null)
            {
                _writeHTMLFile.Close();
                _writeHTMLFile.Dispose();
                _writeHTMLFile = null;
            }
            if (_readHTMLFile != null)
            {
                _readHTMLFile.Close();
                _readHTMLFile.Dispose();
                _readHTMLFile = null;
            }

            int ngFlug = 0; //ngFlagと旧コードの表記によって表記を統一

            if (Directory.Exists(_mainFolderPath))
            {
                //中が空ならディレクトリそのものの削除
                if (Directory.Exists(_outputImageFolderPath))
                {

                    // A subfolder, or any file not written by this run, inside the image folder
                    // means it held earlier content, so only this run's files are removed (case
                    // 1).
                    if (Directory.GetDirectories(_outputImageFolderPath).Length != 0)
                    {
                        ngFlug = 1;
                    }
                    else
                    {
                        foreach (var file in Directory.GetFiles(_outputImageFolderPath))
                        {
                            if (!_getImagePathList.Contains(file))
                            {
                                ngFlug = 1;
                                break;
                            }
                        }
                    }

                }

                if (ngFlug == 0)
                {

                    // Otherwise, any entry in the main folder other than the report and the image
                    // folder selects case 2. For example, a chosen folder that already held
                    // notes.txt keeps that file.
                    foreach (var directory in Directory.GetDirectories(_mainFolderPath))
                    {
                        if (!directory.Equals(_outputImageFolderPath))
                        {
                            ngFlug = 2;
                            break;
                        }
                    }
                    foreach (var file in Directory.GetFiles(_mainFolderPath))
                    {
                        if (!file.Equals(_outputFilePath))
                        {
                            ngFlug = 2;
                            break;
                        }
                    }
                    // The main folder holds only this run's output, so all of it can go.
                    if (ngFlug == 0)
                    {
                        ngFlug = 3;
                    }

                }

                switch (ngFlug)
                {
                    case 1:
                        //HTMLファイルと生成画像全て削除
                        if (File.Exists(_outputFilePath))
                        {
                            File.Delete(_outputFilePath);
                        }
                        if (_imageSaveDirectory != null)
                        {
                            foreach (string tempdirectry in _getImagePathList)
                            {
                                if (File.Exists(tempdirectry))
                                {
                                    File.Delete(tempdirectry);
                                }
                            }
                        }
                        break;
                    case 2:
                        //HTMLファイルと画像フォルダ削除
                        //HTMLファイル削除
                        if (File.Exists(_outputFilePath))
                        {
                            File.Delete(_outputFilePath);
                        }
                        //画像フォルダ削除
                        if (Directory.Exists(_outputImageFolderPath))
                        {
                            Directory.Delete(_outputImageFolderPath, true);
                        }
                        break;
                    case 3:

                        //ディレクトリ自体削除

                        try
                        {
                            // A second attempt follows an IOException; a second failure propagates
                            // to the caller.
                            Directory.Delete(_mainFolderPath, true);//ファイル~ほぼ同時にアクセスのため競合不具合?
                        }
                        catch (System.IO.IOException)
                        {
                            //retry
                            Directory.Delete(_mainFolderPath, true);
                        }
                        break;
                }

            }

        }
        #endregion

        #region 生成したファイルを開く処理
        /// <summary>
        /// Opens the report with the application associated with its type; the window closes only
        /// if that succeeds, otherwise an error is shown with only a Close button.
        /// </summary>
        private void FileOpen()
        {
            try
            {
                System.Diagnostics.Process.Start(_outputFilePath);//ファイルが無い/開けない際は例外
                Close();
            }
            catch (Exception e)
            {
                CommonUtil.Log("FaceMatching", CommonUtil.Level.Debug, "FaceMatchingException() : Message = " + e.Message + ", StackTrace = " + e.StackTrace);

                AddMessage(Properties.Resources.STR_HTMLFILE_OPEN_ERROR, BTN_SET_CLOSE, false);
            }
        }
        #endregion

        #region DISPOSEの制作

        /// <summary>
        /// Releases the streams, the save dialog and the four bitmaps, and drops references to the
        /// remaining state.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_writeHTMLFile != null)
            {
                _writeHTMLFile.Close();
                _writeHTMLFile.Dispose();
                _writeHTMLFile = null;
            }
            if (_readHTMLFile != null)
            {
                _readHTMLFile.Close();
                _readHTMLFile.Dispose();
                _readHTMLFile = null;
            }
            if (_sfd != null)
            {
                _sfd.Dispose();
                _sfd = null;
            }
            if (_bitmapFailse != null)
            {
                _bitmapFailse.Dispose();
                _bitmapFailse = null;
            }
            if (_smallIcon != null)
            {
                _smallIcon.Dispose();
                _smallIcon = null;
            }
            if (_middleIcon != null)
            {
                _middleIcon.Dispose();
                _middleIcon = null;
            }
            if (_largeIcon != null)
            {
                _largeIcon.Dispose();
                _largeIcon = null;
            }
            if (_imageSaveDirectory != null)
            {
                _imageSaveDirectory = null;
            }
            if (_resultList != null)
            {
                _resultList.Clear();
                _resultList = null;
            }
            if (_getImagePathList != null)
            {
                _getImagePathList.Clear();
                _getImagePathList = null;
            }
            if (_dialogMsg != null)
            {
                _dialogMsg.Clear();
                _dialogMsg = null;
            }
            if (_lockobj != null)
            {
                _lockobj = null;
            }
            if (_server != null)
            {
                _server = null;
            }
            if (_outputThread != null)
            {
                _outputThread = null;
            }
            if (_cameraList != null)
            {
                _cameraList = null;
            }
            
        }
        #endregion


        /// <summary>
        /// 例外発生箇所を識別する為のエラーコード化メソッド
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private string GetErrorCode(string ex)
        {
            string exCode = "";
            switch (ex)
            {
                case "System.ArgumentException":
                    exCode = "00001";
                    break;

                case "System.PlatformNotSupportedException":
                    exCode = "00002";
                    break;

                case "System.FormatException":
                    exCode = "00003";
                    break;

                case "System.ComponentModel.InvalidEnumArgumentException":
                    exCode = "00004";
                    break;

                case "System.InvalidOperationException":
                    exCode = "00005";
                    break;

                case "System.ArgumentNullException":
                    exCode = "00006";
                    break;

                case "System.UnauthorizedAccessException":
                    exCode = "00007";
                    break;

                case "System.IO.IOException":
                    exCode = "00008";
                    break;

                case "System.IO.PathTooLongException":
                    exCode = "00009";
                    break;

                case "System.IO.DirectoryNotFoundException":
                    exCode = "00010";
                    break;

                case "System.NotSupportedException":
                    exCode = "00011";
                    break;

                case "System.Threading.ThreadStateException":
                    exCode = "00012";
                    break;

                case "System.OutOfMemoryException":
                    exCode = "00013";
                    break;

                case "System.IO.FileNotFoundException":
                    exCode = "00014";
                    break;

                case "System.ArgumentOutOfRangeException":
                    exCode = "00015";
                    break;

                case "System.Runtime.InteropServices.ExternalException":
                    exCode = "00016";
                    break;

                case "System.ObjectDisposedException":
                    //ネストなしのObjectDisposedException用
                    exCode = "00017";
                    break;

                default:
                    exCode = "00018"; //その他  
                    //ネストありのObjectDisposedException用
                    break;
            }
            return exCode;
        }

        #region ファイルへ書き込みイベント

        //ファイルを上書き保存するかの確認メッセージ
        private void _sfd_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs while the save dialog is still open. The report goes into a subfolder named
            // after the file without its extension, e.g. picking C:\out\alm_1.htm targets
            // C:\out\alm_1\alm_1.htm.
            string fileName = Path.GetFileName(_sfd.FileName);
            string tempFolder = Path.GetDirectoryName(_sfd.FileName);
            string folderName = Path.GetFileNameWithoutExtension(_sfd.FileName);

            _mainFolderPath = tempFolder + "\\" + folderName;
            _outputFilePath = _mainFolderPath + "\\" + fileName;
            if (File.Exists(_outputFilePath))
            {
                if (System.Windows.Forms.MessageBox.Show(string.Format(Properties.Resources.STR_OVERWRITE_SAVE_STRING, fileName), Properties.Resources.STR_OVERWRITE_SAVE_TITLE,
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1, 0) == System.Windows.Forms.DialogResult.Cancel)
                {
                    // Cancelling FileOk keeps the save dialog open, so the user can choose another
                    // name.
                    e.Cancel = true;
                }
            }
        }

        public void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Takes the worker's lock, so the deletion waits for the row in progress. The worker
            // then sees the flag and returns, and its finally block runs CallbackMethod, which
            // deletes again and closes the window.
            lock (_lockobj)
            {
                _outputCancelFlag = true;

                FileCloseAndDelete();
            }
        }

        private void buttonYes_Click(object sender, RoutedEventArgs e)
        {
            // After a failure, Yes shows the recorded error with only a Close button instead of
            // opening the report.
            if (!_outputFailureFlag)
            {
                FileOpen();
            }
            else
            {
                AddMessage(_errorMessage, BTN_SET_CLOSE, _outputFailureFlag);
            }
        }
        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing the window also stops a running worker at its next row check and skips the
            // final write.
            _outputCancelFlag = true;
        }
        #endregion
    }
}
