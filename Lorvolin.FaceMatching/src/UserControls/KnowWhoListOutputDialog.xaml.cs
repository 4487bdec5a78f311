/*
 * Builds an HTML report of face search results from a WPF dialog and then offers to open it.
 * OutputThread asks for a save location, derives a report folder with an Image subfolder from it,
 * checks free space and starts a worker thread on WriteHTML. WriteHTML loads a template from the
 * application's html folder or from an embedded constant, saves the face images, and has WriteLine
 * fill every placeholder through WordChange and CreateResult. The worker and the UI thread share
 * the cancel and failure flags, the path fields and the list of written images, and both the
 * per-item loop and the Cancel button lock _lockobj. The worker always ends by invoking
 * CallbackMethod on the UI thread, which either shows the result with Yes/No buttons or removes
 * the partial output through FileCloseAndDelete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lorvolin.FaceMatching.Utilitys;

using NameConverter = Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch.NameTextConverter;
using GroupConverter = Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch.DispValueConverter;
using NameVisibleConverter = Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch.NameVisibilityConverter;
using KnowWhoData = Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch.KnowWhoData;
using KnowWhoDispSetting = Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch.KnowWhoDispSetting;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingImaging = System.Drawing.Imaging;
using DrawingImage = System.Drawing.Image;

namespace Lorvolin.FaceMatching.UserControls
{
	/// <summary>
	/// KnowWhoListOutputDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class KnowWhoListOutputDialog : Window, IDisposable
	{
		#region public member

		/// <summary>
		/// 出力フラグ(インスタンス用プロパティ)
		/// </summary>
		public bool OutputFlag
		{
			// OutputThread sets this to true before the save dialog opens, and CallbackMethod
			// clears it. A caller therefore sees true for the whole run, including the time the
			// user spends choosing a file.
			get { return this._outputFlag; }
		}

		/// <summary>
		/// Setting.iniファイルの「KnowWho結果出力設定」を格納するプロパティ
		/// </summary>
		public int[] BaseSetting
		{
			// WriteLine reads entries 0, 1 and 2 as the culture index, the time flag and the date
			// format for the report timestamp. The array must be assigned with at least three
			// entries before output starts. Otherwise the worker fails in WriteHTML's general
			// handler, and the code from GetErrorCode is "00018" because IndexOutOfRangeException
			// and NullReferenceException have no case of their own.
			get;
			set;
		}

		#endregion public member

		#region private member

		#region Const

		/// <summary>
		/// ボタン表示設定：「キャンセル」
		/// </summary>
		private const int BTN_SET_CANCEL = 0;
		/// <summary>
		/// ボタン表示設定：「はい」「いいえ」
		/// </summary>
		private const int BTN_SET_SELECT = 1;
		/// <summary>
		/// ボタン表示設定：「閉じる」
		/// </summary>
		private const int BTN_SET_CLOSE = 2;

		/// <summary>
		/// ひな形ファイルがない場合のHTML(検索条件なし)
		/// </summary>
		private const string HTML_DEFAULT = "\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\"\r\n \"http://www.w3.org/TR/html4/strict.dtd\">\r\n  <head>\r\n    <meta http-equiv=\"content-type\"\r\n        content=\"text/html; charset=UTF_8\" />\r\n    <title>KNOWWHO_REPORT_TITLE</title>\r\n    <script language=\"JavaScript\">\r\n    \r\n    function scale(size) {\r\n\r\n        width = size;\r\n        height = size;\r\n\r\n        var elements = document.getElementsByName(\"Image\");\r\n       \r\n        for(var i = 0; i<elements.length;i++){\r\n        \r\n            elements.item(i).width = width;\r\n            elements.item(i).height = height;            \r\n        }\r\n\r\n        elements = document.getElementsByName(\"imgTitle\");\r\n       \r\n        for(var i = 0; i<elements.length;i++){\r\n        \r\n            elements.item(i).width = width;            \r\n        }\r\n        elements = document.getElementsByName(\"baseinfo\");\r\n       \r\n        for(var i = 0; i<elements.length;i++){\r\n        \r\n            elements.item(i).height = height+4;            \r\n        }\r\n    }\r\n    </script>\r\n    <style type=\"text/css\">\r\n    table,\r\n    th,\r\n    td {\r\n      border-collapse: collapse;\r\n      border-spacing: 0;\r\n    }\r\n    .list th {\r\n      font-size:14px;\r\n      border: solid 3px black;\r\n      word-break: break-all;\r\n    }\r\n    .list td {\r\n      border: solid 3px black;\r\n    }\r\n    .clsBInfo {\r\n      width:100%;\r\n    }\r\n    .clsBInfo td {\r\n      font-size:13px;\r\n      padding-left:2px;\r\n      border: solid 1px black;\r\n      word-break: break-all;\r\n    }\r\n@media print {\r\n   thead {display: table-header-group;}\r\n   .list {width: 100%;}\r\n}\r\n    </style>\r\n  </head>\r\n\r\n  <body>\r\n\r\n    <p name=\"Title\">\r\n      <font size=\"4\"><b>\r\n        KNOWWHO_REPORT_TITLE<br>\r\n        OUTPUTDATE_TITLE H_OUTPUTDATE<br>\r\n      </b></font>\r\n    </p>\r\n\r\n    <p align=\"right\">IMAGE_SIZE_TITLE\r\n      <button onClick=\"scale(120)\"><img src=\"BTN_MIN\" width=\"30\" height=\"30\"></button>\r\n      <button onClick=\"scale(160)\"><img src=\"BTN_MIDDLE\" width=\"30\" height=\"30\"></button>\r\n      <button onClick=\"scale(200)\"><img src=\"BTN_MAX\" width=\"30\" height=\"30\"></button>\r\n    </p>\r\n\r\n    <p>\r\n      <font size=\"4\"><b>\r\n        KNOWWHO_LIST_TITLE<br>\r\n      </b></font>\r\n    </p>\r\n\r\n      <table class=\"list\" border=\"3\" width=\"800\">\r\n        <thead>\r\n          <tr>\r\n            <th align=\"left\" width=\"120\" name=\"imgTitle\">KNOWWHO_IMAGE_TITLE</th>\r\n            <th align=\"left\" width=\"280\">KNOWWHO_INFO_TITLE</th>\r\n            <th align=\"left\" width=\"120\" name=\"imgTitle\">KNOWWHO_IMAGE_TITLE</th>\r\n            <th align=\"left\" width=\"280\">KNOWWHO_INFO_TITLE</th>\r\n          </tr>\r\n        </thead>\r\n\r\n        <tbody>\r\n          <!--STARTLOOP-->\r\n          <tr>\r\n            <td>\r\n              <center><img src=\"H_RESULT_SEARCHFACEIMAGE1\" width=\"120\" height=\"120\" name=\"Image\"/></center>\r\n            </td>\r\n            <td name=\"baseinfo\" height=\"124\">\r\n              <table class=\"clsBInfo\" height=\"100%\">\r\n                <tr align=\"left\" H_RESULT_SIMILARITY_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_SIMILARITY_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_SIMILARITY1</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_NAME_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_NAME_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_NAME1</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_GENDER_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_GENDER_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_GENDER1</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_GROUP_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_GROUP_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_GROUP1</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_IDNO_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_IDNO_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_IDNO1</td>\r\n                </tr>\r\n              </table>\r\n            </td>\r\n            <td>\r\n              <center><img src=\"H_RESULT_SEARCHFACEIMAGE2\" width=\"120\" height=\"120\" name=\"Image\"/></center>\r\n            </td>\r\n            <td name=\"baseinfo\" height=\"124\">\r\n              <table class=\"clsBInfo\" height=\"100%\">\r\n                <tr align=\"left\" H_RESULT_SIMILARITY_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_SIMILARITY_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_SIMILARITY2</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_NAME_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_NAME_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_NAME2</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_GENDER_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_GENDER_TITLE</td>\r\n                  <td width=\"200\">H_RESULT_GENDER2</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_GROUP_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_GROUP_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_GROUP2</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_IDNO_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_IDNO_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_IDNO2</td>\r\n                </tr>\r\n              </table>\r\n            </td>\r\n          </tr>\r\n          <!--STOPLOOP-->\r\n        </tbody>\r\n      </table>\r\n  </body>\r\n</HTML>";

		/// <summary>
		/// ひな形ファイルがない場合のHTML(検索条件あり)
		/// </summary>
		private const string HTML_DEFAULT_SETTING = "\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\"\r\n \"http://www.w3.org/TR/html4/strict.dtd\">\r\n  <head>\r\n    <meta http-equiv=\"content-type\"\r\n        content=\"text/html; charset=UTF_8\" />\r\n    <title>KNOWWHO_REPORT_TITLE</title>\r\n    <script language=\"JavaScript\">\r\n    \r\n    function scale(size) {\r\n\r\n        width = size;\r\n        height = size;\r\n\r\n        var elements = document.getElementsByName(\"Image\");\r\n       \r\n        for(var i = 0; i<elements.length;i++){\r\n        \r\n            elements.item(i).width = width;\r\n            elements.item(i).height = height;            \r\n        }\r\n\r\n        elements = document.getElementsByName(\"imgTitle\");\r\n       \r\n        for(var i = 0; i<elements.length;i++){\r\n        \r\n            elements.item(i).width = width;            \r\n        }\r\n        elements = document.getElementsByName(\"baseinfo\");\r\n       \r\n        for(var i = 0; i<elements.length;i++){\r\n        \r\n            elements.item(i).height = height+4;            \r\n        }\r\n    }\r\n    </script>\r\n    <style type=\"text/css\">\r\n    table,\r\n    th,\r\n    td {\r\n      border-collapse: collapse;\r\n      border-spacing: 0;\r\n    }\r\n    .list th {\r\n      font-size:14px;\r\n      border: solid 3px black;\r\n      word-break: break-all;\r\n    }\r\n    .list td {\r\n      border: solid 3px black;\r\n    }\r\n    .clsBInfo {\r\n      width:100%;\r\n    }\r\n    .clsBInfo td {\r\n      font-size:13px;\r\n      padding-left:2px;\r\n      border: solid 1px black;\r\n      word-break: break-all;\r\n    }\r\n    .block {\r\n       page-break-inside: avoid;\r\n    }\r\n@media print {\r\n   thead {display: table-header-group;}\r\n   .list {width: 100%;}\r\n}\r\n    </style>\r\n  </head>\r\n\r\n  <body>\r\n\r\n    <p name=\"Title\">\r\n      <font size=\"4\"><b>\r\n        KNOWWHO_REPORT_TITLE<br>\r\n        OUTPUTDATE_TITLE H_OUTPUTDATE<br>\r\n        FACESERVER_TITLE H_FACESERVER<br>\r\n      </b></font>\r\n    </p>\r\n\r\n    <div style=\"padding-bottom:5px;\"><b>KNOWWHO_SEARCH_TITLE</b></div>\r\n    <table border=\"3\" padding=\"10\" cellspacing=\"0\">\r\n      <tr align=\"left\">\r\n        <td width=\"150\">TARGETFACEIMAGE_TITLE</td>\r\n        <td>\r\n          <table width=\"260\" height=\"130\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\r\n            <tr align=\"center\" valign=\"middle\">\r\n              <td width=\"130\"><img H_TARGETFACEIMAGE_FLAG_01=\"TRUE\" src=\"H_TARGETFACEIMAGE_01\" width=\"120\" height=\"120\" /></td>\r\n              <td width=\"130\"><img H_TARGETFACEIMAGE_FLAG_02=\"TRUE\" src=\"H_TARGETFACEIMAGE_02\" width=\"120\" height=\"120\" /></td>\r\n            </tr>\r\n          </table>\r\n        </td>\r\n      </tr>\r\n      <tr align=\"left\" H_KNOWWHOSERVER_FLAG=\"TRUE\">\r\n        <td width=\"150\">KNOWWHOSERVER_TITLE</td>\r\n        <td width=\"260\">H_KNOWWHOSERVER</td>\r\n      </tr>\r\n      <tr align=\"left\" H_IDNO_FLAG=\"TRUE\">\r\n        <td width=\"150\">IDNO_TITLE</td>\r\n        <td width=\"260\">H_IDNO</td>\r\n      </tr>\r\n      <tr align=\"left\" H_FIRSTNAME_FLAG=\"TRUE\">\r\n        <td width=\"150\">FIRSTNAME_TITLE</td>\r\n        <td width=\"260\">H_FIRSTNAME</td>\r\n      </tr>\r\n      <tr align=\"left\" H_MIDDLENAME_FLAG=\"TRUE\">\r\n        <td width=\"150\">MIDDLENAME_TITLE</FONT></td>\r\n        <td width=\"260\">H_MIDDLENAME</td>\r\n      </tr>\r\n      <tr align=\"left\" H_LASTNAME_FLAG=\"TRUE\">\r\n        <td width=\"150\">LASTNAME_TITLE</td>\r\n        <td width=\"260\">H_LASTNAME</td>\r\n      </tr>\r\n      <tr align=\"left\" H_GENDER_FLAG=\"TRUE\">\r\n        <td width=\"150\">GENDER_TITLE</td>\r\n        <td width=\"260\">H_GENDER</td>\r\n      </tr>\r\n      <tr align=\"left\">\r\n        <td width=\"150\">GROUP_TITLE</td>\r\n        <td>\r\n          <table width=\"260\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\r\n            <tr align=\"left\" H_GROUP_FLAG_01=\"TRUE\">\r\n              <td>H_GROUP_01</td>\r\n            </tr>\r\n            <tr align=\"left\" H_GROUP_FLAG_02=\"TRUE\">\r\n              <td>H_GROUP_02</td>\r\n            </tr>\r\n            <tr align=\"left\" H_GROUP_FLAG_03=\"TRUE\">\r\n              <td>H_GROUP_03</td>\r\n            </tr>\r\n            <tr align=\"left\" H_GROUP_FLAG_04=\"TRUE\">\r\n              <td>H_GROUP_04</td>\r\n            </tr>\r\n            <tr align=\"left\" H_GROUP_FLAG_05=\"TRUE\">\r\n              <td>H_GROUP_05</td>\r\n            </tr>\r\n            <tr align=\"left\" H_GROUP_FLAG_06=\"TRUE\">\r\n              <td>H_GROUP_06</td>\r\n            </tr>\r\n            <tr align=\"left\" H_GROUP_FLAG_07=\"TRUE\">\r\n              <td>H_GROUP_07</td>\r\n            </tr>\r\n            <tr align=\"left\" H_GROUP_FLAG_08=\"TRUE\">\r\n              <td>H_GROUP_08</td>\r\n            </tr>\r\n            <tr align=\"left\" H_GROUP_FLAG_09=\"TRUE\">\r\n              <td>H_GROUP_09</td>\r\n            </tr>\r\n            <tr align=\"left\" H_GROUP_FLAG_10=\"TRUE\">\r\n              <td>H_GROUP_10</td>\r\n            </tr>\r\n          </table>\r\n        </td>\r\n    </table>\r\n\r\n\r\n    <p align=\"right\">IMAGE_SIZE_TITLE\r\n      <button onClick=\"scale(120)\"><img src=\"BTN_MIN\" width=\"30\" height=\"30\"></button>\r\n      <button onClick=\"scale(160)\"><img src=\"BTN_MIDDLE\" width=\"30\" height=\"30\"></button>\r\n      <button onClick=\"scale(200)\"><img src=\"BTN_MAX\" width=\"30\" height=\"30\"></button>\r\n    </p>\r\n\r\n      <p>\r\n        <font size=\"4\"><b>\r\n          KNOWWHO_LIST_TITLE<br>\r\n        </b></font>\r\n      </p>\r\n\r\n      <table class=\"list\" border=\"3\" width=\"800\">\r\n        <thead>\r\n          <tr>\r\n            <th align=\"left\" width=\"120\" name=\"imgTitle\">KNOWWHO_IMAGE_TITLE</th>\r\n            <th align=\"left\" width=\"280\">KNOWWHO_INFO_TITLE</th>\r\n            <th align=\"left\" width=\"120\" name=\"imgTitle\">KNOWWHO_IMAGE_TITLE</th>\r\n            <th align=\"left\" width=\"280\">KNOWWHO_INFO_TITLE</th>\r\n          </tr>\r\n        </thead>\r\n\r\n        <tbody>\r\n          <!--STARTLOOP-->\r\n          <tr class=\"block\">\r\n            <td>\r\n              <center><img src=\"H_RESULT_SEARCHFACEIMAGE1\" width=\"120\" height=\"120\" name=\"Image\"/></center>\r\n            </td>\r\n            <td name=\"baseinfo\" height=\"124\">\r\n              <table class=\"clsBInfo\" height=\"100%\">\r\n                <tr align=\"left\" H_RESULT_SIMILARITY_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_SIMILARITY_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_SIMILARITY1</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_NAME_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_NAME_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_NAME1</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_GENDER_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_GENDER_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_GENDER1</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_GROUP_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_GROUP_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_GROUP1</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_IDNO_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_IDNO_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_IDNO1</td>\r\n                </tr>\r\n              </table>\r\n            </td>\r\n            <td>\r\n              <center><img src=\"H_RESULT_SEARCHFACEIMAGE2\" width=\"120\" height=\"120\" name=\"Image\"/></center>\r\n            </td>\r\n            <td name=\"baseinfo\" height=\"124\">\r\n              <table class=\"clsBInfo\" height=\"100%\">\r\n                <tr align=\"left\" H_RESULT_SIMILARITY_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_SIMILARITY_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_SIMILARITY2</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_NAME_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_NAME_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_NAME2</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_GENDER_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_GENDER_TITLE</td>\r\n                  <td width=\"200\">H_RESULT_GENDER2</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_GROUP_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_GROUP_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_GROUP2</td>\r\n                </tr>\r\n                <tr align=\"left\" H_RESULT_IDNO_FLAG=\"TRUE\">\r\n                  <td width=\"30%\">RESULT_IDNO_TITLE</td>\r\n                  <td width=\"70%\">H_RESULT_IDNO2</td>\r\n                </tr>\r\n              </table>\r\n            </td>\r\n          </tr>\r\n          <!--STOPLOOP-->\r\n        </tbody>\r\n      </table>\r\n  </body>\r\n</HTML>";

		#endregion Const

		#region Field

		/// <summary>
		/// 出力終了時のコールバック
		/// </summary>
		private DelegateEndOutputEvent endOutputEvent;

		/// <summary>
		/// リソースデフォルトファイルパス(WithCondition:0/WithoutCondition:1)
		/// </summary>
		private string _defaultHTMLFilePath = System.Windows.Forms.Application.StartupPath + "\\html\\PeopleSearchResults.html" ;
		/// <summary>
		///　htmlフォルダのパス(ローカルファイル)
		/// </summary>
		private string _mainFolderPath = "";
		/// <summary>
		/// htmlファイルのパス(ローカルファイル)
		/// </summary>
		private string _outputFilePath = "";
		/// <summary>
		/// htmlフォルダの中のImageフォルダのパス(ローカルファイル)
		/// </summary>
		private string _outputImageFolderPath = "";
		/// <summary>
		/// 中止フラグ
		/// </summary>
		private bool _outputCancelFlag = false;
		/// <summary>
		/// 失敗フラグ
		/// </summary>
		private bool _outputFailureFlag = false;
		/// <summary>
		/// エラーメッセージ
		/// </summary>
		private string _errorMessage = null;
		/// <summary>
		/// 検索結果情報の格納プロパティクラス
		/// </summary>
		private KnowWhoResult _resultItem = null;
		/// <summary>
		/// タイトル情報のプロパティクラス
		/// </summary>
		private KnowWhoTitle _title = null;
		/// <summary>
		/// 検索条件の格納プロパティクラス
		/// </summary>
		private KnowWhoSearch _search = null;
		/// <summary>
		/// 画像の取得に成功したかどうか判断する用のフラグ
		/// </summary>
		private bool _getImageFlag = true;
		/// <summary>
		/// タイムスタンプ用日付書式文字列
		/// </summary>
		private string _strDayFormat = "yyyy/MM/dd HH:mm:ss";
		/// <summary>
		/// ダイアログに表示するメッセージを格納するStringBuilder
		/// </summary>
		private StringBuilder _dialogMsg = new StringBuilder();

		/// <summary>
		/// 複数スレッドでロック用オブジェクト
		/// </summary>
		private object _lockobj = new object();

		/// <summary>
		/// 出力フラグ
		/// </summary>
		private bool _outputFlag = false;

		/// <summary>
		/// 成功した画像の保存フルパスを格納するリスト
		/// </summary>
		private List<string> _getImagePathList = new List<string>();

		/// <summary>
		/// 検索結果出力スレッド
		/// </summary>
		private global::System.Threading.Thread _outputThread = null;

		/// <summary>
		/// StreamWriter(書き込み)
		/// </summary>
		private StreamWriter _writeHTMLFile;
		/// <summary>
		/// StreamReader(読み込み)
		/// </summary>
		private StreamReader _readHTMLFile;
		/// <summary>
		/// 保存ダイアログ
		/// </summary>
		private SaveFileDialog _sfd;

		/// <summary>
		/// 画像取得失敗時に表示する画像
		/// </summary>
		private DrawingBitmap _bitmapFailse;
		/// <summary>
		/// 画像取得失敗時に表示する画像のファイル名
		/// </summary>
		private string _bitmapFailseFileName;
		/// <summary>
		/// 画像サイズ変更ボタン(小)の画像
		/// </summary>
		private DrawingBitmap _smallIcon;
		/// <summary>
		/// 画像サイズ変更ボタン(小)の画像のファイル名
		/// </summary>
		private string _smallFileName;
		/// <summary>
		/// 画像サイズ変更ボタン(中)の画像
		/// </summary>
		private DrawingBitmap _middleIcon;
		/// <summary>
		/// 画像サイズ変更ボタン(中)の画像のファイル名
		/// </summary>
		private string _middleFileName;
		/// <summary>
		/// 画像サイズ変更ボタン(大)の画像
		/// </summary>
		private DrawingBitmap _largeIcon;
		/// <summary>
		/// 画像サイズ変更ボタン(大)の画像のファイル名
		/// </summary>
		private string _largeFileName;

		/// <summary>
		/// 現在のスレッドのカルチャ情報
		/// </summary>
		private CultureInfo _curCulture;
		/// <summary>
		/// 現在のカルチャ情報
		/// </summary>
		private CultureInfo _curUICulture;

		#endregion Field
		#endregion private member

		#region Construct
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public KnowWhoListOutputDialog()
		{
			// InitializeComponent comes first because the controls it creates are the ones
			// AddMessage later shows and hides.
			InitializeComponent();
			//画像格納領域の確保
			String bitmapFailseUri = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/downloadFalse.png";
			// Each pack URI names a resource image. Its last path segment becomes the file name
			// written into the report's Image folder.
			String smallUri = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/picSmall.png";
			String middleUri = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/picMiddle.png";
			String largeUri = "pack://application:,,,/Lorvolin.FaceMatching;Component/Resources/picLarge.png";
			// The WPF images are converted once into System.Drawing bitmaps here. The worker
			// thread later saves copies of these bitmaps without touching WPF objects. The file
			// name kept beside each bitmap, such as picSmall.png, is the name SaveBitmap writes
			// and the src value the HTML refers to.
			this._bitmapFailse = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(bitmapFailseUri, UriKind.RelativeOrAbsolute)));
			this._bitmapFailseFileName = GetFileName(bitmapFailseUri);
			this._smallIcon = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(smallUri, UriKind.RelativeOrAbsolute)));
			this._smallFileName = GetFileName(smallUri);
			this._middleIcon = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(middleUri, UriKind.RelativeOrAbsolute)));
			this._middleFileName = GetFileName(middleUri);
			this._largeIcon = ConvertBitmapImageToBitmap(new BitmapImage(new Uri(largeUri, UriKind.RelativeOrAbsolute)));
			this._largeFileName = GetFileName(largeUri);

			//カルチャ情報の保存
			this._curCulture = Thread.CurrentThread.CurrentCulture;
			// Both cultures are captured on the thread that builds the dialog. WriteHTML applies
			// them to the worker thread, so resource strings and formatted dates in the report
			// match what the dialog shows.
			this._curUICulture = Thread.CurrentThread.CurrentUICulture;
		}
		#endregion Construct

		#region Method
		#region public method
		/// <summary>
		/// ダイアログに表示するメッセージを追加
		/// </summary>
		public void AddMessage(string msg, int checkBtnSelect = 0, bool errorFlag = false)
		{
			// Replaces the dialog text with msg and switches the window into one of three layouts.
			// Mode 0 shows a progress view with Cancel, mode 1 shows Yes/No, and mode 2 shows
			// Close. The method touches WPF controls, so it must run on the UI thread. Any
			// exception is rethrown wrapped in KnowWhoException.
			try
			{
				//画面更新
				this._dialogMsg.Clear();
				// The buffer was cleared just above, so this branch is taken and the dialog shows
				// only the latest msg. Earlier messages are not kept.
				if (string.Empty.Equals(this._dialogMsg.ToString()))
				{
					this._dialogMsg.Append(msg);
				}
				else
				{
					this._dialogMsg.Append(System.Environment.NewLine);
					this._dialogMsg.Append(msg);
				}
				// The values 0, 1 and 2 correspond to BTN_SET_CANCEL, BTN_SET_SELECT and
				// BTN_SET_CLOSE. Any other value empties the buffer but leaves every control's
				// visibility and text as it was.
				switch (checkBtnSelect)
				{
					// Progress layout: the progress grid and the Cancel button are visible, and
					// the message grid is hidden. The message goes into progressmessage, not
					// dialogmessage.
					case 0://「キャンセル」を表示
						this.buttonCancel.Visibility = Visibility.Visible;
						this.progressGrid.Visibility = Visibility.Visible;
						//「はい」「いいえ」「閉じる」非表示
						this.buttonYes.Visibility = Visibility.Collapsed;
						this.buttonNo.Visibility = Visibility.Collapsed;
						this.buttonClose.Visibility = Visibility.Collapsed;
						this.messageGrid.Visibility = Visibility.Hidden;
						this.progressmessage.Text = this._dialogMsg.ToString();
						break;
					// Question layout. What Yes does depends on _outputFailureFlag at click time:
					// it opens the report after success, and it shows the stored error message
					// after failure.
					case 1://「はい」「いいえ」を表示
						this.buttonYes.Visibility = Visibility.Visible;
						this.buttonNo.Visibility = Visibility.Visible;
						this.messageGrid.Visibility = Visibility.Visible;
						//「キャンセル」「閉じる」非表示
						this.buttonCancel.Visibility = Visibility.Collapsed;
						this.buttonClose.Visibility = Visibility.Collapsed;
						this.progressGrid.Visibility = Visibility.Hidden;
						this.dialogmessage.Text = this._dialogMsg.ToString();

						// errorFlag only chooses the icon: alert.png for an error, browser.png for
						// the offer to open the report.
						if (errorFlag)
						{
							this.image.Source = new BitmapImage(new Uri(@"/Lorvolin.FaceMatching;component/Resources/alert.png", UriKind.Relative));
						}
						else
						{
							this.image.Source = new BitmapImage(new Uri(@"/Lorvolin.FaceMatching;component/Resources/browser.png", UriKind.Relative));
						}
						break;
					// Close layout, used for error details. It always shows the alert icon,
					// whatever errorFlag holds.
					case 2://「閉じる」を表示
						this.messageGrid.Visibility = Visibility.Visible;
						this.buttonClose.Visibility = Visibility.Visible;
						//「はい」「いいえ」「キャンセル」非表示
						this.buttonYes.Visibility = Visibility.Collapsed;
						this.buttonNo.Visibility = Visibility.Collapsed;
						this.buttonCancel.Visibility = Visibility.Collapsed;
						this.progressGrid.Visibility = Visibility.Hidden;
						this.dialogmessage.Text = this._dialogMsg.ToString();
						this.image.Source = new BitmapImage(new Uri(@"/Lorvolin.FaceMatching;component/Resources/alert.png", UriKind.Relative));
						break;
				}
			}
			catch (Exception ex)
			{
				// Wrapping the exception gives callers one exception type for every layout
				// problem.
				throw new KnowWhoException(ex);
			}
		}

		/// <summary>
		/// 検索結果出力処理を開始する
		/// </summary>
		public bool OutputThread(ObservableCollection<UCKnowWhoSearch.KnowWhoData> main, UCKnowWhoSearch.KnowWhoSearchInfo search, FMUnit server
										, UCKnowWhoSearch.KnowWhoDataSetting mainSetting, UCKnowWhoSearch.KnowWhoSearchSetting searchSetting, string strDayFormat, ref bool sfdInitSetFlag)
		{
			// The order of steps matters. The method resets per-run state, wraps the inputs, shows
			// the save dialog (whose FileOk handler sets the path fields), checks free space,
			// creates the Image folder and only then starts the worker. It returns true only when
			// the worker has started. It returns false when the user cancels, when space is short
			// or when an exception occurs; the last two also run CallbackMethod to report the
			// error.
			try
			{
				Lorvolin.FaceMatching.Utilitys.CommonUtil.Log("KnowWho", Lorvolin.FaceMatching.Utilitys.CommonUtil.Level.Debug, "OutputThread() ： 出力スレッド構築");

				//ダイアログにフィールドを破棄しないで再利用する対応
				this._mainFolderPath = "";
				this._outputFilePath = "";
				this._outputCancelFlag = false;
				this._outputFailureFlag = false;
				this._getImageFlag = true;
				this._getImagePathList.Clear();
				// The flag is raised before the save dialog so that OutputFlag reports a run in
				// progress from this point until CallbackMethod.
				this._outputFlag = true;
				this.progressBar.Value = 0d;
				this._strDayFormat = strDayFormat;

				DateTime now = DateTime.Now;
				// 検索結果情報
				this._resultItem = new KnowWhoResult();
				this._resultItem.KnowWhoMainData = main;
				// タイトル情報
				this._title = new KnowWhoTitle();
				// The display settings supply the column captions and decide which rows of the
				// report are shown.
				this._title.KnowWhoMainTitle = mainSetting;
				this._title.KnowWhoSearchTitle = searchSetting;
				// 検索条件
				this._search = new KnowWhoSearch();
				this._search.KnowWhoSearchData = search;
				this._search.Server = server;

				// A new SaveFileDialog is made on each call, so the FileOk handler is attached
				// only once per dialog object.
				this._sfd = new SaveFileDialog();
				//初回のみデスクトップを初期フォルダに設定
				if (!sfdInitSetFlag)
				{
					// The ref flag lets the caller remember that the desktop default has been
					// applied. Later calls leave InitialDirectory unset, and the dialog opens
					// wherever Windows last left it.
					this._sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
					sfdInitSetFlag = true;
				}

				// The suggested name is PeopleSearchResults_ followed by 14 digits of the current
				// local time, with the .html extension.
				this._sfd.FileName = "PeopleSearchResults_" + now.ToString("yyyyMMddHHmmss") + ".html";
				this._sfd.Filter = "(*.htm;*.html)|*.htm;*.html";
				//上書き確認はFileOkイベントで行う
				this._sfd.OverwritePrompt = false;
				//保存ボタンでの処理終了時イベントハンドラ
				this._sfd.FileOk += _sfd_FileOk;
				// _sfd_FileOk runs before ShowDialog returns OK. It fills _mainFolderPath and
				// _outputFilePath, which the drive check and the Image folder path below depend
				// on.
				if (this._sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					//保存するファイル名を取得
					System.String fileName = System.IO.Path.GetFileName(this._sfd.FileName);
					//Drive情報取得
					System.IO.DriveInfo info = new System.IO.DriveInfo(this._outputFilePath);
					// ドライブの空きが50ＭＢを切る場合は容量不足エラーで返す
					float freeSize = (float)info.AvailableFreeSpace;
					// The limit is in megabytes. For example, 40,000,000 free bytes divide to
					// about 38.1, which is at or below 50, so output stops with the file write
					// error before any folder is created.
					float limitSize = 50;
					if (((freeSize / 1024 / 1024) <= limitSize))
					{
						this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_FILE_WRITE_ERROR;
						this._outputFailureFlag = true;
						//処理を終了し、エラー表示します
						this.CallbackMethod();
						// CallbackMethod has already shown the error, because _outputThread is
						// still null on a first run.
						return false;
					}

					//Imageフォルダのパスを取得
					this._outputImageFolderPath = this._outputFilePath.Replace(fileName, "Image");
					//Imageフォルダを作成
					System.IO.Directory.CreateDirectory(this._outputImageFolderPath);
					// The Image folder path comes from the output path by replacing the file name
					// with "Image". For example, D:\work\R\R.html becomes D:\work\R\Image. The
					// folder exists before the face image paths are built inside it.
					this._search.Face1Path = this._outputImageFolderPath + "\\FaceImage1.jpg";
					this._search.Face2Path = this._outputImageFolderPath + "\\FaceImage2.jpg";

					// endOutputEvent is assigned before Start, so the finally block in WriteHTML
					// always has a callback to invoke. The start time is passed as the thread
					// argument.
					this._outputThread = new System.Threading.Thread(new ParameterizedThreadStart(WriteHTML));
					this.endOutputEvent = this.CallbackMethod;
					this._outputThread.Start(now);

					// true means only that the worker is running. The outcome arrives later
					// through CallbackMethod.
					return true;
				}
				else
				{
					// The user closed the save dialog without saving. No flag is raised and no
					// callback runs, but _outputFlag stays true until a later run ends.
					return false;
				}
			}
			catch (Exception ex)
			{
				// Unexpected errors are logged with their stack trace before the user sees a short
				// coded message.
				Lorvolin.FaceMatching.Utilitys.CommonUtil.Log("KnowWho", Lorvolin.FaceMatching.Utilitys.CommonUtil.Level.Debug, "KnowWhoException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);

				// The message code joins the prefix KNOWWHO001 and the five-digit type code. For
				// example, a PathTooLongException gives (KNOWWHO00100009).
				string errCode = this.GetErrorCode(ex.GetType().ToString());
				this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_OTHER_ERROR + "(KNOWWHO001" + errCode + ")";
				this._outputFailureFlag = true;
				//処理を終了し、エラー表示します
				this.CallbackMethod();
				// As with the low-space case, CallbackMethod has already displayed the error, so
				// the caller only learns that output did not start.
				return false;
			}
		}
		#endregion public method

		#region private method
		/// <summary>
		/// HTMLデータに書く文字列を生成
		/// </summary>
		/// <returns></returns>
		private string WriteLine(string line)
		{
			//HTMLに記載する文字列を作成

			string resline = line;
			//タイトル部
			this.WordChange("KNOWWHO_REPORT_TITLE", Lorvolin.FaceMatching.Properties.Resources.STR_KNOWWHO_HTML_TITLE, ref resline);
			//検索結果一覧
			this.WordChange("KNOWWHO_LIST_TITLE", Lorvolin.FaceMatching.Properties.Resources.STR_KNOWWHO_HTML_LIST_TITLE, ref resline);
			//グリッド内見出し
			this.WordChange("KNOWWHO_IMAGE_TITLE", Lorvolin.FaceMatching.Properties.Resources.STR_KNOWWHO_HTML_LIST_IMAGE_TITLE, ref resline);
			// WriteLine turns the template text into the finished page. It replaces fixed
			// headings, saves the button icons, resolves row visibility flags, repeats the loop
			// section once per pair of results and finally fills the search-condition block. It
			// returns null on failure or cancellation, after setting the error state. Placeholders
			// are plain substrings, so order matters: longer names such as RESULT_GENDER_TITLE and
			// H_GENDER_FLAG are replaced before GENDER_TITLE and H_GENDER, which they contain.
			this.WordChange("KNOWWHO_INFO_TITLE", Lorvolin.FaceMatching.Properties.Resources.STR_KNOWWHO_HTML_LIST_INFO_TITLE, ref resline);
			this.WordChange("OUTPUTDATE_TITLE", Lorvolin.FaceMatching.Properties.Resources.STR_KNOWWHO_HTML_TIMESTAMP_TITLE, ref resline);

			//出力項目部
			if (_title.KnowWhoMainTitle != null)
			{
				// Column captions come from the display settings when they are present. Otherwise
				// fixed English captions are used.
				this.WordChange("RESULT_SIMILARITY_TITLE", _title.KnowWhoMainTitle.SimSetting.DispText, ref resline);
				this.WordChange("RESULT_NAME_TITLE", _title.KnowWhoMainTitle.NameSetting.DispText, ref resline);
				this.WordChange("RESULT_GENDER_TITLE", _title.KnowWhoMainTitle.GenderSetting.DispText, ref resline);
				this.WordChange("RESULT_GROUP_TITLE", _title.KnowWhoMainTitle.GroupSetting.DispText, ref resline);
				this.WordChange("RESULT_IDNO_TITLE", _title.KnowWhoMainTitle.IDSetting.DispText, ref resline);
			}
			else
			{
				this.WordChange("RESULT_SIMILARITY_TITLE", "Similarity", ref resline);
				this.WordChange("RESULT_NAME_TITLE", "Name", ref resline);
				this.WordChange("RESULT_GENDER_TITLE", "Gender", ref resline);
				this.WordChange("RESULT_GROUP_TITLE", "Group", ref resline);
				this.WordChange("RESULT_IDNO_TITLE", "ID No", ref resline);
			}

			//画像サイズ変更部分ラベル
			this.WordChange("IMAGE_SIZE_TITLE", Lorvolin.FaceMatching.Properties.Resources.STR_IMAGE_SIZE, ref resline);

			//画像サイズ変更ボタンの画像を保存
			string smallPath = this.SaveBitmap(this._smallIcon, this._smallFileName);
			// SaveBitmap returns null only when the Image folder no longer exists. The run is then
			// marked failed, and WriteHTML stops without writing the page.
			if (smallPath == null)
			{
				this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
				this._outputFailureFlag = true;
				return null;
			}
			// The button image src becomes a relative path such as .\Image\picSmall.png, so the
			// page finds its icons next to it after being moved with its folder.
			this.WordChange("BTN_MIN", smallPath, ref resline);
			string middlePath = this.SaveBitmap(this._middleIcon, this._middleFileName);
			if (middlePath == null)
			{
				this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
				this._outputFailureFlag = true;
				return null;
			}
			this.WordChange("BTN_MIDDLE", middlePath, ref resline);
			string largePath = this.SaveBitmap(this._largeIcon, this._largeFileName);
			if (largePath == null)
			{
				this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_FILE_NOT_FOUND_ERROR;
				this._outputFailureFlag = true;
				return null;
			}
			this.WordChange("BTN_MAX", largePath, ref resline);

			//出力日時
			DateTime dtNow = DateTime.Now;
			// The three settings select the culture name, whether time is shown and the date
			// pattern passed to DateTimeUtil.GetFormatedDate.
			int selectIndex = BaseSetting[0];
			int timeFlag = BaseSetting[1];
			int dateFormat = BaseSetting[2];
			// nFormat is 1 when the current local time falls in daylight saving time, and 0
			// otherwise.
			int nFormat = dtNow.IsDaylightSavingTime() ? 1 : 0;
			this.WordChange("H_OUTPUTDATE", Lorvolin.FaceMatching.Utilitys.DateTimeUtil.GetFormatedDate(dtNow, nFormat, timeFlag, dateFormat, Lorvolin.FaceMatching.Utilitys.DateTimeUtil.GetCultureNameStr(selectIndex)), ref resline);

			//画像セルの結合行数の初期値
			int dFaultRow = 2;

			//類似度の行表示フラグ（true:表示）
			bool simFlg = !_title.KnowWhoMainTitle.SimSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE);
			// The flag replacement covers the whole template before the loop section is split off,
			// so both result slots and every later row copy share the same visibility. dFaultRow
			// starts at 2 and gains one for each shown row. With all five rows shown it reaches 7.
			if (this.WordChange("H_RESULT_SIMILARITY_FLAG", "", ref resline, simFlg))
			{
				dFaultRow++;
			}
			//名前の行表示フラグ
			NameVisibleConverter nameVisConverter = new NameVisibleConverter();
			// The name row's visibility combines the result name setting with the three search
			// name settings through NameVisibilityConverter. The row is shown only when the
			// converter returns Visible.
			bool dispName = (System.Windows.Visibility)nameVisConverter.Convert(new object[] { 
				_title.KnowWhoMainTitle.NameSetting.DispState
				, _title.KnowWhoSearchTitle.Name1Setting.DispState
				, _title.KnowWhoSearchTitle.Name2Setting.DispState
				, _title.KnowWhoSearchTitle.Name3Setting.DispState
			}, null, null, null) == Visibility.Visible;

			// WordChange returns false only when it hides a flagged row, so the count grows only
			// for rows that stay visible.
			if (this.WordChange("H_RESULT_NAME_FLAG", "", ref resline, dispName))
			{
				//表示する行数を加算
				dFaultRow++;
			}
			//性別の行表示フラグ
			bool dispGen = !_title.KnowWhoMainTitle.GenderSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE);
			if (this.WordChange("H_RESULT_GENDER_FLAG", "", ref resline, dispGen))
			{
				//表示する行数を加算
				dFaultRow++;
			}
			//グループの行表示フラグ
			bool dispGro = !_title.KnowWhoMainTitle.GroupSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE);
			if (this.WordChange("H_RESULT_GROUP_FLAG", "", ref resline, dispGro))
			{
				//表示する行数を加算
				dFaultRow++;
			}
			//IDの行表示フラグ
			bool dispId = !_title.KnowWhoMainTitle.IDSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE);
			if (this.WordChange("H_RESULT_IDNO_FLAG", "", ref resline, dispId))
			{
				//表示する行数を加算
				dFaultRow++;
			}

			// IMGSPAN receives the row count as text where a template uses it. Without the
			// placeholder, this call changes nothing and returns true.
			WordChange("IMGSPAN", dFaultRow.ToString(), ref resline);

			//Imageタグを行ごとに分割
			string[] split1 = resline.Split(new string[] { "<!--STARTLOOP-->" }, StringSplitOptions.None);
			// Both markers are required. split1[0] is everything before STARTLOOP, split2[0] is
			// the single-row pattern, and split2[1] is everything after STOPLOOP. A template
			// without STARTLOOP makes split1[1] throw, which WriteHTML reports with a coded error.
			string[] split2 = split1[1].Split(new string[] { "<!--STOPLOOP-->" }, StringSplitOptions.None);
			StringBuilder buildLine = new StringBuilder();
			// total is a double so that total divided by the item count gives a fraction for the
			// progress bar, and an odd or even total decides which of the row's two slots an item
			// fills.
			double total = 1.0;
			string lastLine = "";
			bool endFlag = false;
			//検索結果の出力
			foreach (KnowWhoData item in this._resultItem.KnowWhoMainData)
			{
				// The lock pairs with buttonCancel_Click. A cancel waits until the current item's
				// image and text are done, and the next item sees the flag and stops.
				lock (this._lockobj)
				{
					if (!this._outputCancelFlag)
					{
						//2件ごとに1行を出力
						if ((total % 2) == 0)
						{
							// An even item fills slot 2 of the row started by the previous item,
							// and the finished row is appended. For example, with three items,
							// items 1 and 2 make the first row and item 3 starts a second row.
							lastLine = CreateResult(item, lastLine, true, (int)total);
							buildLine.Append(lastLine);
							endFlag = true;
						}
						else
						{
							// An odd item starts a new row from a fresh copy of the loop pattern
							// and fills slot 1. The row is held in lastLine until its partner
							// arrives.
							lastLine = CreateResult(item, split2[0], false, (int)total);
							endFlag = false;
						}

						// A null row ends the run, and WriteHTML then skips writing the file.
						if (lastLine == null)
						{
							//処理を終了
							return null;
						}

						//プログレスバー更新
						this.progressBar.Dispatcher.BeginInvoke(new UpdateProgressBarDelegate(this.UpdateProgressBar), total / this._resultItem.KnowWhoMainData.Count);
					}
					else
					{
						//処理を終了
						return null;
					}
					// After each item the progress bar receives total divided by the count through
					// the dispatcher. With four items it moves through 0.25, 0.5, 0.75 and 1.0.
					total++;
				}
			}
			// A pending half row remains when the count is odd. CreateResult with null data strips
			// its empty slot 2 before the row is appended. With no items, lastLine is empty,
			// nothing is added and the table keeps only its header. The result sections are then
			// joined with the text before and after the loop markers.
			if (endFlag == false)
			{
				lastLine = CreateResult(null, lastLine, true, (int)total);
				buildLine.Append(lastLine);
			}
			//検索結果の結合
			resline = split1[0] + buildLine.ToString() + split2[1];

			//検索情報フォーム
			if (this.WithSearchCondition())
			{
				//検索設定項目見出し
				this.WordChange("KNOWWHO_SEARCH_TITLE", Lorvolin.FaceMatching.Properties.Resources.STR_KNOWWHO_HTML_SEARCH_TITLE, ref resline);
				//検索設定項目
				this.WordChange("FACESERVER_TITLE", Lorvolin.FaceMatching.Properties.Resources.STR_KNOWWHO_HTML_SERVERNAME_TITLE, ref resline);
				// Search-condition captions come from the search display settings when present.
				// Otherwise they are blanked.
				if (_title.KnowWhoSearchTitle != null)
				{
					this.WordChange("TARGETFACEIMAGE_TITLE", _title.KnowWhoSearchTitle.FaceSetting.DispText, ref resline);
					this.WordChange("KNOWWHOSERVER_TITLE", Lorvolin.FaceMatching.Properties.Resources.STR_09_101, ref resline);
					this.WordChange("FIRSTNAME_TITLE", _title.KnowWhoSearchTitle.Name1Setting.DispText, ref resline);
					this.WordChange("MIDDLENAME_TITLE", _title.KnowWhoSearchTitle.Name2Setting.DispText, ref resline); //ミドル名の設定テキスト
					this.WordChange("LASTNAME_TITLE", _title.KnowWhoSearchTitle.Name3Setting.DispText, ref resline);
					this.WordChange("GENDER_TITLE", _title.KnowWhoSearchTitle.GenderSetting.DispText, ref resline);
					this.WordChange("GROUP_TITLE", _title.KnowWhoSearchTitle.GroupSetting.DispText, ref resline);
					this.WordChange("IDNO_TITLE", _title.KnowWhoSearchTitle.IDSetting.DispText, ref resline);
				}
				else
				{
					this.WordChange("TARGETFACEIMAGE_TITLE", "", ref resline);
					this.WordChange("KNOWWHOSERVER_TITLE", "", ref resline);
					this.WordChange("FIRSTNAME_TITLE", "", ref resline);
					this.WordChange("MIDDLENAME_TITLE", "", ref resline); //ミドル名の設定テキスト
					this.WordChange("LASTNAME_TITLE", "", ref resline);
					this.WordChange("GENDER_TITLE", "", ref resline);
					this.WordChange("GROUP_TITLE", "", ref resline);
					this.WordChange("IDNO_TITLE", "", ref resline);
				}
				// The face image cells and the server row are always shown, so their flags are
				// simply removed.
				this.WordChange("H_TARGETFACEIMAGE_FLAG_01", "", ref resline);
				this.WordChange("H_TARGETFACEIMAGE_FLAG_02", "", ref resline);
				this.WordChange("H_KNOWWHOSERVER_FLAG", "", ref resline);

				//文字列項目表示フラグ
				this.WordChange("H_IDNO_FLAG","",ref resline, !(_title.KnowWhoSearchTitle.IDSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE)));
				// Each search field row is hidden when its display state equals DISP_STATE_FALSE.
				this.WordChange("H_FIRSTNAME_FLAG", "", ref resline, !(_title.KnowWhoSearchTitle.Name1Setting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE)));
				this.WordChange("H_MIDDLENAME_FLAG", "", ref resline, !(_title.KnowWhoSearchTitle.Name2Setting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE)));
				this.WordChange("H_LASTNAME_FLAG", "", ref resline, !(_title.KnowWhoSearchTitle.Name3Setting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE)));
				this.WordChange("H_GENDER_FLAG", "", ref resline, !(_title.KnowWhoSearchTitle.GenderSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE)));
				// The group list has ten fixed rows. These branches decide how many stay visible
				// before the row text is filled further down.
				if (_title.KnowWhoSearchTitle.GroupSetting.DispState.Equals(KnowWhoDispSetting.DISP_STATE_FALSE))
				{
					WordChange("H_GROUP_FLAG_01", "", ref resline, false);
					WordChange("H_GROUP_FLAG_02", "", ref resline, false);
					WordChange("H_GROUP_FLAG_03", "", ref resline, false);
					WordChange("H_GROUP_FLAG_04", "", ref resline, false);
					WordChange("H_GROUP_FLAG_05", "", ref resline, false);
					WordChange("H_GROUP_FLAG_06", "", ref resline, false);
					WordChange("H_GROUP_FLAG_07", "", ref resline, false);
					WordChange("H_GROUP_FLAG_08", "", ref resline, false);
					WordChange("H_GROUP_FLAG_09", "", ref resline, false);
					WordChange("H_GROUP_FLAG_10", "", ref resline, false);
				}
				else
				{
					// When all groups are checked, only the first row is shown. The CheckedGroup
					// entries of the caller's search object are overwritten with empty strings, so
					// the first row's text comes from converting an empty value.
					if (this._search.KnowWhoSearchData.IsGroupAllChecked)
					{
						WordChange("H_GROUP_FLAG_01", "", ref resline);
						WordChange("H_GROUP_FLAG_02", "", ref resline, false);
						WordChange("H_GROUP_FLAG_03", "", ref resline, false);
						WordChange("H_GROUP_FLAG_04", "", ref resline, false);
						WordChange("H_GROUP_FLAG_05", "", ref resline, false);
						WordChange("H_GROUP_FLAG_06", "", ref resline, false);
						WordChange("H_GROUP_FLAG_07", "", ref resline, false);
						WordChange("H_GROUP_FLAG_08", "", ref resline, false);
						WordChange("H_GROUP_FLAG_09", "", ref resline, false);
						WordChange("H_GROUP_FLAG_10", "", ref resline, false);

						for (int i = 0; i < this._search.KnowWhoSearchData.CheckedGroup.Count; ++i)
						{
							// This assignment changes the search info that was passed to
							// OutputThread, not a copy held by the dialog.
							this._search.KnowWhoSearchData.CheckedGroup[i] = "";
						}
					}
					else
					{
						if (this._search.KnowWhoSearchData.CheckedGroup.Count > 0)
						{
							// One row is shown per checked group, capped at ten. For example, with
							// three groups checked, rows 01 to 03 are shown and 04 to 10 are
							// hidden; groups beyond the tenth never appear.
							for (int i = 1; i <= 10; ++i)
							{
								if (i <= this._search.KnowWhoSearchData.CheckedGroup.Count)
								{
									WordChange("H_GROUP_FLAG_" + i.ToString("D2"), "", ref resline);
								}
								else
								{
									WordChange("H_GROUP_FLAG_" + i.ToString("D2"), "", ref resline, false);
								}
							}
						}
						else
						{
							// With no group checked, only the first row is kept, and the fill loop
							// below writes "-" into it.
							WordChange("H_GROUP_FLAG_01", "", ref resline);
							WordChange("H_GROUP_FLAG_02", "", ref resline, false);
							WordChange("H_GROUP_FLAG_03", "", ref resline, false);
							WordChange("H_GROUP_FLAG_04", "", ref resline, false);
							WordChange("H_GROUP_FLAG_05", "", ref resline, false);
							WordChange("H_GROUP_FLAG_06", "", ref resline, false);
							WordChange("H_GROUP_FLAG_07", "", ref resline, false);
							WordChange("H_GROUP_FLAG_08", "", ref resline, false);
							WordChange("H_GROUP_FLAG_09", "", ref resline, false);
							WordChange("H_GROUP_FLAG_10", "", ref resline, false);
						}
					}
				}

				// With search data present, the face, server, name, gender, group and ID cells are
				// filled from it. Text values are HTML-encoded, and empty ones become "-".
				if (_search.KnowWhoSearchData != null)
				{
					//検索設定項目データ
					if (this._search.KnowWhoSearchData.SendFace1 != null)
					{
						// Face slots fill from the left. Both images give Face1 then Face2, Face2
						// alone moves into slot 1, and with neither image slot 1 shows "-". Paths
						// become relative by replacing the report folder prefix with .\.
						this.WordChange("H_TARGETFACEIMAGE_01", this._search.Face1Path.Replace(_mainFolderPath, ".\\"), ref resline);
					}
					else if (this._search.KnowWhoSearchData.SendFace2 != null)
					{
						this.WordChange("H_TARGETFACEIMAGE_01", this._search.Face2Path.Replace(_mainFolderPath, ".\\"), ref resline);
					}
					else
					{
						// The final true asks WordChange to put "-" where the img tag was, so the
						// empty cell shows a hyphen instead of a broken image.
						this.WordChange("H_TARGETFACEIMAGE_01", null, ref resline, true, true);
					}

					// Slot 2 keeps an image only when both faces were sent. Otherwise its img tag
					// is removed and the cell is left empty.
					if (this._search.KnowWhoSearchData.SendFace2 != null)
					{
						if (this._search.KnowWhoSearchData.SendFace1 != null)
						{
							this.WordChange("H_TARGETFACEIMAGE_02", this._search.Face2Path.Replace(_mainFolderPath, ".\\"), ref resline);
						}
						else
						{
							this.WordChange("H_TARGETFACEIMAGE_02", null, ref resline);
						}
					}
					else
					{
						this.WordChange("H_TARGETFACEIMAGE_02", null, ref resline);
					}
					// GetHyphenIfEmpty runs before encoding, so a null or empty value prints as
					// "-" instead of an empty cell.
					this.WordChange("H_FACESERVER", this.EncodeHtmlText(this.GetHyphenIfEmpty(_search.Server.Name)), ref resline);
					this.WordChange("H_KNOWWHOSERVER", this.EncodeHtmlText(this.GetHyphenIfEmpty(_search.Server.KnowWhoServerName)), ref resline);
					this.WordChange("H_FIRSTNAME", this.EncodeHtmlText(this.GetHyphenIfEmpty(_search.KnowWhoSearchData.Name1)), ref resline);
					this.WordChange("H_MIDDLENAME", this.EncodeHtmlText(this.GetHyphenIfEmpty(_search.KnowWhoSearchData.Name2)), ref resline); //ミドル名値の取得
					this.WordChange("H_LASTNAME", this.EncodeHtmlText(this.GetHyphenIfEmpty(_search.KnowWhoSearchData.Name3)), ref resline);
					this.WordChange("H_GENDER", this.EncodeHtmlText(this.GetHyphenIfEmpty(_search.KnowWhoSearchData.SelectedGender.DispText)), ref resline);//検索条件部 性別
					//グループ
					GroupConverter converter = new GroupConverter();

					// The first ten checked groups are converted to display text with the group
					// value list. Unused rows receive "-", though most of those rows were already
					// hidden above.
					for (int i = 0; i < 10; ++i)
					{
						if (i < _search.KnowWhoSearchData.CheckedGroup.Count)
						{
							this.WordChange("H_GROUP_" + (i + 1).ToString("D2"), this.EncodeHtmlText((string)converter.Convert(new object[] { _search.KnowWhoSearchData.CheckedGroup[i], _title.KnowWhoSearchTitle.GroupDispValues }, null, null, null)), ref resline);
						}
						else
						{
							this.WordChange("H_GROUP_" + (i + 1).ToString("D2"), "-", ref resline);
						}
					}

					//ID NO
					this.WordChange("H_IDNO", this.EncodeHtmlText(this.GetHyphenIfEmpty(_search.KnowWhoSearchData.ID)), ref resline);
				}
				else
				{
					// Without search data, every condition cell shows "-" except the face server,
					// which takes the server name directly.
					this.WordChange("H_TARGETFACEIMAGE_01", null, ref resline, true, true);
					this.WordChange("H_TARGETFACEIMAGE_02", null, ref resline);
					this.WordChange("H_FACESERVER", this.EncodeHtmlText(_search.Server.Name), ref resline);
					this.WordChange("H_KNOWWHOSERVER", "-", ref resline);
					this.WordChange("H_FIRSTNAME", "-", ref resline);
					this.WordChange("H_MIDDLENAME", "-", ref resline); //ミドル名の値の標準
					this.WordChange("H_LASTNAME", "-", ref resline);
					this.WordChange("H_GENDER", "-", ref resline);
					this.WordChange("H_GROUP_01", "-", ref resline);
					this.WordChange("H_GROUP_02", "-", ref resline);
					this.WordChange("H_GROUP_03", "-", ref resline);
					this.WordChange("H_GROUP_04", "-", ref resline);
					this.WordChange("H_GROUP_05", "-", ref resline);
					this.WordChange("H_GROUP_06", "-", ref resline);
					this.WordChange("H_GROUP_07", "-", ref resline);
					this.WordChange("H_GROUP_08", "-", ref resline);
					this.WordChange("H_GROUP_09", "-", ref resline);
					this.WordChange("H_GROUP_10", "-", ref resline);
					this.WordChange("H_IDNO", "-", ref resline);
				}
			}

			// The returned text is complete HTML, ready for WriteHTML to write as UTF-8.
			return resline;
		}

		/// <summary>
		/// Returns "-" for null or empty input and the input unchanged otherwise. For example, ""
		/// gives "-" and "Tokyo" stays "Tokyo".
		/// </summary>
		private string GetHyphenIfEmpty(string strsrc)
		{
			string strret = strsrc;
			try
			{
				strret = String.IsNullOrEmpty(strsrc) ? "-" : strsrc;
			}
			catch
			{
			}

			return strret;
		}

		/// <summary>
		/// HTMLに出力する文字列をエンコード
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		private string EncodeHtmlText(string text)
		{
			// Escapes characters that HTML treats as markup. For example, <A&B> becomes
			// &lt;A&amp;B&gt;, so user text cannot break the report's layout.
			return System.Net.WebUtility.HtmlEncode(text);
		}

		/// <summary>
		/// Grid内に表示する情報の処理
		/// </summary>
		/// <param name="data"></param>
		/// <param name="line"></param>
		/// <returns></returns>
		private string CreateResult(KnowWhoData data, string line, bool even, int count)
		{
			// Fills one slot of a two-slot row, chosen by even. With data, it saves the face image
			// under a numbered name and writes similarity, name, gender, group and ID into the
			// slot. Without data, it removes slot 2's info table and image. It returns the updated
			// row text.
			string resLine = line;
			string searchfaceImgFullPath = null;

			string resFaceImage = "H_RESULT_SEARCHFACEIMAGE";
			string resSimilarity = "H_RESULT_SIMILARITY";
			string resName = "H_RESULT_NAME";
			string resGender = "H_RESULT_GENDER";
			string resGroup = "H_RESULT_GROUP";
			string resId = "H_RESULT_IDNO";

			// The suffix "2" addresses the right-hand slot placeholders and "1" the left-hand
			// ones.
			if (even)
			{
				resFaceImage += "2";
				resSimilarity += "2";
				resName += "2";
				resGender += "2";
				resGroup += "2";
				resId += "2";
			}
			else
			{
				resFaceImage += "1";
				resSimilarity += "1";
				resName += "1";
				resGender += "1";
				resGroup += "1";
				resId += "1";
			}

			if (data != null)
			{
				// count is the item's one-based position padded to three digits. Item 7 becomes
				// ResultFaceImage007.jpg, and item 1234 keeps all four digits.
				searchfaceImgFullPath = this._outputImageFolderPath + "\\ResultFaceImage" + count.ToString().PadLeft(3, '0') + ".jpg";
				// A non-null ErrResult means the image was not saved. The slot then points at the
				// shared failure image, which every failed item rewrites under the same name.
				Utilitys.ErrResult intRet = data.SaveOriginalSizeImage(searchfaceImgFullPath);

				if (intRet != null)
				{
					searchfaceImgFullPath = SaveBitmap(this._bitmapFailse, this._bitmapFailseFileName);
				}
				else
				{
					// Only successfully saved result images are listed here, so FileCloseAndDelete
					// can recognise them as this run's files.
					this._getImagePathList.Add(searchfaceImgFullPath);
				}

				// Replacing the report folder prefix with .\ turns the absolute image path into
				// one relative to the HTML file. The failure image path is already relative and
				// passes through unchanged.
				this.WordChange(resFaceImage, searchfaceImgFullPath.Replace(this._mainFolderPath, ".\\"), ref resLine);
				this.WordChange(resSimilarity, this.EncodeHtmlText(data.Similarity), ref resLine);

				NameConverter converter = new NameConverter();
				// NameTextConverter builds the display name from the three name parts and the four
				// name display states, so hidden name parts do not reach the report.
				string name = (string)converter.Convert(new object[] { data.Name1, data.Name2, data.Name3,
						 _title.KnowWhoMainTitle.NameSetting.DispState,
						_title.KnowWhoSearchTitle.Name1Setting.DispState,
						_title.KnowWhoSearchTitle.Name2Setting.DispState,
						_title.KnowWhoSearchTitle.Name3Setting.DispState },
						null, null, null);

				this.WordChange(resName,
					this.EncodeHtmlText(name),
					ref resLine);

				// Gender and group codes are turned into display text with the matching value
				// lists from the search settings.
				GroupConverter gConverter = new GroupConverter();
				this.WordChange(resGender, this.EncodeHtmlText((string)gConverter.Convert(new object[] { data.Gender, _title.KnowWhoSearchTitle.GenderDispValues }, null, null, null)),
					ref resLine);
				this.WordChange(resGroup, this.EncodeHtmlText((string)gConverter.Convert(new object[] { data.Group, _title.KnowWhoSearchTitle.GroupDispValues }, null, null, null)),
					ref resLine);
				this.WordChange(resId, this.EncodeHtmlText(data.ID), ref resLine);
			}
			else
			{
				// Removing the table that follows the slot 2 image placeholder takes that slot's
				// info rows out. The null replacement then deletes the img tag itself, so an odd
				// last item leaves a half-empty row.
				DeleteNextTable(resFaceImage, ref resLine);
				this.WordChange(resFaceImage, null, ref resLine);
			}

			return resLine;
		}

		/// <summary>
		/// Appends " *" after the first space-separated token and rejoins the rest with single
		/// spaces. For example, "A B C" becomes "A *B C", and a string with no space gains a
		/// trailing " *".
		/// </summary>
		private string SummerTimeString(string dateTime)
		{
			string[] splited = dateTime.Split(' ');
			string result = "";
			for (int i = 0; i < splited.Length; ++i)
			{
				result += splited[i];

				if (i == 0)
				{
					result += " *";
				}
				else if (i != splited.Length - 1)
				{
					result += " ";
				}
			}
			return result;
		}

		/// <summary>
		/// 指定タグ以降の直近表を削除
		/// </summary>
		/// <param name="searchKey"></param>
		/// <param name="orgText"></param>
		/// <returns></returns>
		private bool DeleteNextTable(string searchKey, ref string orgText)
		{
			// Removes the first <table ... </table> span that follows searchKey, as a whole. The
			// text must contain a table after the key. The method returns true in every case.
			bool ret = true;

			if (orgText.Contains(searchKey))
			{
				int startIndex = orgText.IndexOf(searchKey);
				startIndex += searchKey.Length;

				string search = "<table";
				// The search for <table starts just past the key, and the search for </table>
				// starts past <table. This leaves out tables before the key and assumes the table
				// has no nested table inside it.
				int sTableIndex = orgText.IndexOf(search, startIndex);
				int eTableIndex = sTableIndex + search.Length;

				search = "</table>";
				int stopIndex = orgText.IndexOf(search, eTableIndex);
				stopIndex += search.Length;

				// Everything from <table to the end of </table> is cut, including the tag text
				// itself.
				orgText = orgText.Remove(sTableIndex, (stopIndex - sTableIndex));
			}

			return ret;
		}

		/// <summary>
		/// 文字列の置換処理
		/// </summary>
		/// <param name="original"></param>
		/// <param name="replace"></param>
		/// <returns></returns>
		private bool WordChange(string original, string replace, ref string line, bool vis = true)
		{
			// Overload without fReplaceHyphen. A removed img tag leaves nothing behind, not "-".
			return WordChange(original, replace, ref line, vis, false);
		}

		/// <summary>
		/// 文字列の置換処理
		/// </summary>
		/// <param name="original"></param>
		/// <param name="replace"></param>
		/// <returns></returns>
		private bool WordChange(string original, string replace, ref string line,
																				 bool vis, bool fReplaceHyphen)
		{
			// Handles three kinds of placeholder. Names containing FLAG are attribute markers that
			// are removed or turned into display:none. A non-null replace is substituted
			// everywhere. A null replace deletes an image tag whose src is the placeholder, or
			// else deletes the bare placeholder. It returns false only when a flagged element is
			// hidden.
			bool ret = true;

			if (line.Contains(original))
			{
				//表示非表示を示す行の場合
				if (original.Contains("FLAG"))
				{
					//スタイル定義が「TRUE」になっているか確認
					int index = line.IndexOf(original);
					// judge runs from the flag name to the closing quote of its value. For
					// H_RESULT_NAME_FLAG="TRUE" the search starts two characters past the name,
					// skips the opening quote and finds the one after TRUE.
					string judge = line.Substring(index, line.IndexOf('"', index + original.Length + 2) - index + 1);
					// A value other than TRUE hides the element even when vis is true, so a
					// template can force a row off by writing FALSE.
					if ((judge != (original + "=\"TRUE\"")) || !vis)
					{
						// Replace acts on every occurrence of the exact attribute text, so one
						// call hides the matching row in every slot and row copy at once.
						line = line.Replace(judge, "style=\"display:none\"");
						ret = false;
					}
					else
					{
						line = line.Replace(judge, "");
					}
				}
				else
				{

					// Substitution is global, so each occurrence of the placeholder in the text
					// receives the same value.
					if (replace != null)
					{
						line = line.Replace(original, replace);
					}
					else
					{
						// Contains is case-sensitive, so this branch matches only an uppercase IMG
						// tag. It removes the tag from its opening < to its closing >, using the
						// first occurrence of the placeholder.
						if (line.Contains("IMG src=\"" + original))
						{
							string[] split = line.Split(new string[] { original }, StringSplitOptions.None);
							int lIndex = split[0].LastIndexOf("<");
							int rIndex = split[1].IndexOf(">");
							line = split[0].Remove(lIndex) + @"" + split[1].Remove(0, rIndex + 1);
						}
						else if (line.Contains("src=\"" + original))
						{
							// Lowercase src attributes arrive here. The tag's name is read from
							// the text between < and the first space after it.
							string[] split = line.Split(new string[] { original }, StringSplitOptions.None);
							int lIndex = split[0].LastIndexOf("<");
							int rIndex = split[1].IndexOf(">");
							int typeIndex = split[0].IndexOf(' ', lIndex + 1);
							// Only img tags are removed. Other tags with this src are left
							// untouched, and the placeholder stays in the page.
							string tagType = split[0].Substring(lIndex + 1, typeIndex - (lIndex + 1));
							if (tagType.ToUpperInvariant() == "IMG")
							{
								// The hyphen option leaves "-" where the image was, as used for a
								// missing first face image.
								string rep = fReplaceHyphen == true ? "-" : "";
								line = split[0].Remove(lIndex) + rep + split[1].Remove(0, rIndex + 1);
							}
						}
						else
						{
							// A placeholder that is not an image source is simply deleted.
							line = line.Replace(original, "");
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// プログレスバー更新
		/// </summary>
		private void UpdateProgressBar(double val)
		{
			// Runs on the UI thread through Dispatcher.BeginInvoke in WriteLine. The worker does
			// not wait for the update.
			this.progressBar.Value = val;
		}

		/// <summary>
		/// Matches UpdateProgressBar so that it can be queued on the progress bar's dispatcher.
		/// </summary>
		private delegate void UpdateProgressBarDelegate(double val);

		/// <summary>
		/// 出力終了時のコールバック用デリゲート
		/// </summary>
		private delegate void DelegateEndOutputEvent();

		/// <summary>
		/// BitmapImageをBitmapに変換。
		/// </summary>
		/// <param name="bitmapImage">変換するBitmapImage</param>
		/// <returns>変換したBitmap</returns>
		private DrawingBitmap ConvertBitmapImageToBitmap(BitmapImage bitmapImage)
		{
			// Re-encodes a WPF BitmapImage as BMP in memory and builds a System.Drawing bitmap
			// from that data. It returns null for null input.
			DrawingBitmap bitmap = null;

			if (bitmapImage != null)
			{
				// Freezing lets the image be read on a thread other than the one that created it.
				// This matters when WriteHTML converts the search face images on the worker
				// thread.
				if (bitmapImage.CanFreeze == true)
				{
					CommonUtil.Log("KnowWho", CommonUtil.Level.Debug, "ConvertBitmapImageToBitmap() Frozen");
					bitmapImage.Freeze();
				}
				MemoryStream stream = new MemoryStream();
				BitmapEncoder encoder = new BmpBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
				encoder.Save(stream);
				// A bitmap made from a stream needs that stream to stay open. Copying it into a
				// new bitmap cuts that link, so the memory stream can be closed below.
				using (DrawingBitmap streamBitmap = new DrawingBitmap(stream))
				{
					bitmap = new DrawingBitmap(streamBitmap);
				}
				// The stream is closed and disposed here, and the check after it runs on the same,
				// already closed stream.
				stream.Close();

				if (stream != null)
				{
					stream.Close();
					stream.Dispose();
					stream = null;
				}
			}
			return bitmap;
		}

		/// <summary>
		/// ファイルの名前だけ返す
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		private string GetFileName(string filePath)
		{
			// Returns the text after the last '/'. For example, a URI ending in
			// /Resources/picLarge.png gives picLarge.png. A string without '/' is returned whole.
			string fileName = null;

			string[] fileStrings = filePath.Split(new char[] { '/' });
			fileName = fileStrings[fileStrings.Length - 1];
			return fileName;
		}


		/// <summary>
		/// 保存するHTMLのフォーマットチェック
		/// </summary>
		/// <returns></returns>
		private bool HTMLFormatCheck(string checktxt)
		{
			// Accepts a template only when every required placeholder appears in it. The result
			// slot placeholders and row flags are always required, and the search-condition ones
			// are added when WithSearchCondition is true.
			bool ret = false;
			ret = checktxt.Contains("KNOWWHO_REPORT_TITLE");
			ret = ret && checktxt.Contains("KNOWWHO_IMAGE_TITLE");
			ret = ret && checktxt.Contains("KNOWWHO_INFO_TITLE");
			ret = ret && checktxt.Contains("OUTPUTDATE_TITLE");

			ret = ret && checktxt.Contains("RESULT_SIMILARITY_TITLE");
			ret = ret && checktxt.Contains("RESULT_NAME_TITLE");
			ret = ret && checktxt.Contains("RESULT_GENDER_TITLE");
			ret = ret && checktxt.Contains("RESULT_GROUP_TITLE");
			ret = ret && checktxt.Contains("RESULT_IDNO_TITLE");

			ret = ret && checktxt.Contains("H_OUTPUTDATE");

			ret = ret && checktxt.Contains("H_RESULT_SEARCHFACEIMAGE1");
			ret = ret && checktxt.Contains("H_RESULT_SIMILARITY1");
			ret = ret && checktxt.Contains("H_RESULT_NAME1");
			ret = ret && checktxt.Contains("H_RESULT_GENDER1");
			ret = ret && checktxt.Contains("H_RESULT_GROUP1");
			ret = ret && checktxt.Contains("H_RESULT_IDNO1");

			ret = ret && checktxt.Contains("H_RESULT_SEARCHFACEIMAGE2");
			ret = ret && checktxt.Contains("H_RESULT_SIMILARITY2");
			ret = ret && checktxt.Contains("H_RESULT_NAME2");
			ret = ret && checktxt.Contains("H_RESULT_GENDER2");
			ret = ret && checktxt.Contains("H_RESULT_GROUP2");
			ret = ret && checktxt.Contains("H_RESULT_IDNO2");

			ret = ret && checktxt.Contains("H_RESULT_SIMILARITY_FLAG");
			ret = ret && checktxt.Contains("H_RESULT_NAME_FLAG");
			ret = ret && checktxt.Contains("H_RESULT_GENDER_FLAG");
			ret = ret && checktxt.Contains("H_RESULT_GROUP_FLAG");
			ret = ret && checktxt.Contains("H_RESULT_IDNO_FLAG");

			// The condition section's placeholders are required only for the with-condition
			// template.
			if (WithSearchCondition())
			{
				ret = ret && checktxt.Contains("KNOWWHO_SEARCH_TITLE");
				ret = ret && checktxt.Contains("FACESERVER_TITLE");
				ret = ret && checktxt.Contains("TARGETFACEIMAGE_TITLE");
				ret = ret && checktxt.Contains("KNOWWHOSERVER_TITLE");
				ret = ret && checktxt.Contains("FIRSTNAME_TITLE");
				ret = ret && checktxt.Contains("MIDDLENAME_TITLE");
				ret = ret && checktxt.Contains("LASTNAME_TITLE");
				// Contains matches substrings, so a check such as GENDER_TITLE is also met by
				// RESULT_GENDER_TITLE in the result section.
				ret = ret && checktxt.Contains("GENDER_TITLE");
				ret = ret && checktxt.Contains("GROUP_TITLE");
				ret = ret && checktxt.Contains("IDNO_TITLE");

				ret = ret && checktxt.Contains("H_TARGETFACEIMAGE_01");
				ret = ret && checktxt.Contains("H_TARGETFACEIMAGE_02");
				ret = ret && checktxt.Contains("H_FACESERVER");
				ret = ret && checktxt.Contains("H_KNOWWHOSERVER");
				ret = ret && checktxt.Contains("H_FIRSTNAME");
				ret = ret && checktxt.Contains("H_MIDDLENAME");
				ret = ret && checktxt.Contains("H_LASTNAME");
				ret = ret && checktxt.Contains("H_GENDER");
				ret = ret && checktxt.Contains("H_GROUP_01");
				ret = ret && checktxt.Contains("H_GROUP_02");
				ret = ret && checktxt.Contains("H_GROUP_03");
				ret = ret && checktxt.Contains("H_GROUP_04");
				ret = ret && checktxt.Contains("H_GROUP_05");
				ret = ret && checktxt.Contains("H_GROUP_06");
				ret = ret && checktxt.Contains("H_GROUP_07");
				ret = ret && checktxt.Contains("H_GROUP_08");
				ret = ret && checktxt.Contains("H_GROUP_09");
				ret = ret && checktxt.Contains("H_GROUP_10");
				ret = ret && checktxt.Contains("H_IDNO");

				ret = ret && checktxt.Contains("H_TARGETFACEIMAGE_FLAG_01");
				ret = ret && checktxt.Contains("H_TARGETFACEIMAGE_FLAG_02");
				ret = ret && checktxt.Contains("H_KNOWWHOSERVER_FLAG");
				ret = ret && checktxt.Contains("H_FIRSTNAME_FLAG");
				ret = ret && checktxt.Contains("H_MIDDLENAME_FLAG");
				ret = ret && checktxt.Contains("H_LASTNAME_FLAG");
				ret = ret && checktxt.Contains("H_GENDER_FLAG");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_01");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_02");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_03");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_04");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_05");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_06");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_07");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_08");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_09");
				ret = ret && checktxt.Contains("H_GROUP_FLAG_10");
				ret = ret && checktxt.Contains("H_IDNO_FLAG");
			}
			return ret;
		}

		/// <summary>
		/// HTMLファイル生成
		/// </summary>
		/// <param name="dtNow"></param>
		private void WriteHTML(object dtNow)
		{
			// Worker thread body. It applies the saved culture, loads and checks the template,
			// saves the search face images, builds the page with WriteLine and writes it. Every
			// failure only sets the error message and failure flag. The finally block closes the
			// streams and reports back through endOutputEvent, so CallbackMethod runs once per
			// started worker.
			CommonUtil.Log("KnowWho", CommonUtil.Level.Debug, "HTML出力開始");

			string resText = "";
			try
			{
				//カルチャ情報の設定
				if (this._curCulture != Thread.CurrentThread.CurrentCulture)
				{
					// The worker takes the culture captured in the constructor, so resource
					// strings and the timestamp format match the dialog's language.
					Thread.CurrentThread.CurrentCulture = this._curCulture;
					Thread.CurrentThread.CurrentUICulture = this._curUICulture;
				}

				DateTime now = (DateTime)dtNow;
				string orgTxt = "";
				//検索条件がある場合は比較対象画像を出力
				if (WithSearchCondition())
				{
					// A template file in the application's html folder takes priority. The
					// embedded constant is used only when that file is absent.
					this._defaultHTMLFilePath = System.Windows.Forms.Application.StartupPath + "\\html\\PeopleSearchResultsWithCondition.html";
					if (!File.Exists(this._defaultHTMLFilePath))
					{
						// The embedded template contains both loop markers and every placeholder
						// that HTMLFormatCheck requires.
						orgTxt = HTML_DEFAULT_SETTING;

					}
					else
					{
						//ひな形情報を読み込み
						this._readHTMLFile = new StreamReader(_defaultHTMLFilePath);
						orgTxt = this._readHTMLFile.ReadToEnd();

					}

				}
				else
				{
					this._defaultHTMLFilePath = System.Windows.Forms.Application.StartupPath + "\\html\\PeopleSearchResults.html";
					if (!File.Exists(this._defaultHTMLFilePath))
					{
						orgTxt = HTML_DEFAULT;

					}
					else
					{
						//ひな形情報を読み込み
						this._readHTMLFile = new StreamReader(_defaultHTMLFilePath);
						orgTxt = this._readHTMLFile.ReadToEnd();
					}
				}
				// The reader is released right after reading, so the template file is not held
				// open during the long write.
				if (this._readHTMLFile != null)
				{
					this._readHTMLFile.Close();
					this._readHTMLFile.Dispose();
					this._readHTMLFile = null;
				}

				// Checking before writing anything means a broken template file only produces an
				// error message and no partial report.
				if (!HTMLFormatCheck(orgTxt))
				{
					//ファイルのフォーマットエラー
					this._outputFailureFlag = true;
					this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_HTMLFILE_FORMAT_ERROR;
					return;
				}

				//画像変換格納値
				System.Drawing.Bitmap srcImage = null;
				System.Drawing.Bitmap dstImage = null;

				if (WithSearchCondition())
				{
					//検索対象画像部の出力
					if (_search.KnowWhoSearchData.SendFace1 != null)
					{
						// Search face images are written as JPEG into the Image folder before the
						// page is built, and their paths are listed so that a later cleanup can
						// tell them apart from foreign files.
						srcImage = ConvertBitmapImageToBitmap(this._search.KnowWhoSearchData.Face1);

						dstImage = new System.Drawing.Bitmap(srcImage);
						dstImage.Save(this._search.Face1Path, System.Drawing.Imaging.ImageFormat.Jpeg);
						this._getImagePathList.Add(_search.Face1Path);
					}
					if (this._search.KnowWhoSearchData.SendFace2 != null)
					{
						srcImage = ConvertBitmapImageToBitmap(this._search.KnowWhoSearchData.Face2);

						dstImage = new System.Drawing.Bitmap(srcImage);
						dstImage.Save(this._search.Face2Path, System.Drawing.Imaging.ImageFormat.Jpeg);
						this._getImagePathList.Add(_search.Face2Path);
					}
				}

				// The worker writes nothing when WriteLine returns null, which happens after
				// cancellation or a failure it has already recorded.
				resText = WriteLine(orgTxt);
				if (resText == null)
				{
					//エラーが発生しているかキャンセルされたので終了
					return;
				}

				// false overwrites any existing file, which the FileOk handler has already
				// confirmed with the user. The page is written as UTF-8.
				this._writeHTMLFile = new System.IO.StreamWriter(this._outputFilePath, false, System.Text.Encoding.GetEncoding("UTF-8"));
				this._writeHTMLFile.WriteLine(resText);
				this._writeHTMLFile.Close();
				this._writeHTMLFile.Dispose();
				this._writeHTMLFile = null;
				CommonUtil.Log("KnowWho", CommonUtil.Level.Debug, "HTML出力終了");
			}
			catch (UnauthorizedAccessException ex)
			{
				// Access, security and missing-folder errors all produce the same file write error
				// message.
				Lorvolin.FaceMatching.Utilitys.CommonUtil.Log("KnowWho", Lorvolin.FaceMatching.Utilitys.CommonUtil.Level.Debug, "KnowWhoException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
				this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_FILE_WRITE_ERROR;
				this._outputFailureFlag = true;
			}
			catch (System.Security.SecurityException ex)
			{
				Lorvolin.FaceMatching.Utilitys.CommonUtil.Log("KnowWho", Lorvolin.FaceMatching.Utilitys.CommonUtil.Level.Debug, "KnowWhoException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
				this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_FILE_WRITE_ERROR;
				this._outputFailureFlag = true;
			}
			catch (DirectoryNotFoundException ex)
			{
				Lorvolin.FaceMatching.Utilitys.CommonUtil.Log("KnowWho", Lorvolin.FaceMatching.Utilitys.CommonUtil.Level.Debug, "KnowWhoException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
				this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_FILE_WRITE_ERROR;
				this._outputFailureFlag = true;
			}
			catch (Exception ex)
			{
				Lorvolin.FaceMatching.Utilitys.CommonUtil.Log("KnowWho", Lorvolin.FaceMatching.Utilitys.CommonUtil.Level.Debug, "KnowWhoException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);

				// Other exceptions receive the prefix KNOWWHO002 plus the type code. For example,
				// an IOException here gives (KNOWWHO00200008).
				string errCode = this.GetErrorCode(ex.GetType().ToString());
				this._errorMessage = Lorvolin.FaceMatching.Properties.Resources.STR_OTHER_ERROR + "(KNOWWHO002" + errCode + ")";
				this._outputFailureFlag = true;
			}
			finally
			{
				// Streams are closed again here in case an exception left one open.
				if (this._writeHTMLFile != null)
				{
					this._writeHTMLFile.Close();
					this._writeHTMLFile.Dispose();
					this._writeHTMLFile = null;
				}

				if (this._readHTMLFile != null)
				{
					this._readHTMLFile.Close();
					this._readHTMLFile.Dispose();
					this._readHTMLFile = null;
				}

				// After a forced collection, Dispatcher.Invoke runs the callback synchronously on
				// the UI thread. The worker ends only after CallbackMethod has returned, on
				// success, failure and cancel alike.
				GC.Collect();
				//出力終了をUIスレッドへ通知
				this.Dispatcher.Invoke(this.endOutputEvent);
			}
		}

		/// <summary>
		/// コールバックメソッド
		/// </summary>
		private void CallbackMethod()
		{
			//出力中フラグを解除
			this._outputFlag = false;

			// Runs on the UI thread at the end of every run, and directly from OutputThread on
			// early failures. It lowers the output flag, removes partial output on failure or
			// cancel, and then either closes the window or shows a Yes/No message.
			if (this._outputFailureFlag || this._outputCancelFlag)
			{
				//ファイル削除
				this.FileCloseAndDelete();
				// A user cancel closes the window silently. Only a failure shows an error.
				if (this._outputCancelFlag)
				{
					//ダイアログを閉じる
					this.Close();
				}
				else
				{
					//出力結果情報を表示する
					this.AddMessage(Lorvolin.FaceMatching.Properties.Resources.STR_OUTPUT_ERROR_TITLE, 1, this._outputFailureFlag);

					// _outputThread is null when the failure happened before any worker existed,
					// so the window is shown modally here so the user can see the error.
					if (this._outputThread == null)
					{
						//モーダル表示
						this.ShowDialog();
					}
				}
			}
			else
			{
				// On success the user is asked whether to open the report. errorFlag is false
				// here, so the browser icon is shown.
				this.AddMessage(Lorvolin.FaceMatching.Properties.Resources.STR_HTML_RESULT_TITLE, 1, this._outputFailureFlag);
			}
		}

		/// <summary>
		/// FileCloseAndDeleteメソッド
		/// 出力失敗時の処理呼び出し
		/// </summary>
		private void FileCloseAndDelete()
		{
			// Closes any open stream and then deletes this run's output while leaving foreign
			// files alone. How much is removed depends on what else the report folder and its
			// Image folder contain. Nothing happens when the report folder does not exist, which
			// includes a cancel before any path was set.
			if (this._writeHTMLFile != null)
			{
				this._writeHTMLFile.Close();
				this._writeHTMLFile.Dispose();
				this._writeHTMLFile = null;
			}
			if (this._readHTMLFile != null)
			{
				this._readHTMLFile.Close();
				this._readHTMLFile.Dispose();
				this._readHTMLFile = null;
			}

			// deleteKind 1 removes only listed files, 2 removes the HTML file and the whole Image
			// folder, and 3 removes the entire report folder.
			int deleteKind = 0;

			// htmlフォルダがまだあるかチェック
			if (System.IO.Directory.Exists(this._mainFolderPath))
			{
				// Image フォルダがある場合、その中を探索
				if (System.IO.Directory.Exists(this._outputImageFolderPath))
				{
					// Image フォルダ内にフォルダがないかチェック
					if (System.IO.Directory.GetDirectories(this._outputImageFolderPath).Length != 0)
					{
						// Image フォルダ内にフォルダがあった場合は、出力したファイルのみ削除
						deleteKind = 1;
					}
					else
					{
						// Image フォルダ内に出力した画像以外のファイルがあった場合は、出力したファイルのみ削除
						foreach (string file in System.IO.Directory.GetFiles(this._outputImageFolderPath))
						{
							// Any file in Image that this run did not write means the folder holds
							// foreign content, so only this run's files will be deleted.
							if (!this._getImagePathList.Contains(file))
							{
								deleteKind = 1;
								break;
							}
						}
					}
				}

				// htmlフォルダ内を探索
				if (deleteKind == 0)
				{
					// html フォルダ内に Image フォルダ以外のフォルダがあった場合は、出力ファイルと Image フォルダを削除
					foreach (string folder in System.IO.Directory.GetDirectories(this._mainFolderPath))
					{
						// A subfolder of the report folder other than Image means the folder was
						// shared, so the report folder itself must survive.
						if (!folder.Equals(this._outputImageFolderPath))
						{
							deleteKind = 2;
							break;
						}
					}

					// html フォルダ内に出力ファイル以外のファイルがあった場合は、出力ファイルと Image フォルダを削除
					foreach (string file in System.IO.Directory.GetFiles(this._mainFolderPath))
					{
						// Any file other than the report itself has the same effect. For example,
						// a notes.txt already in the folder leads to kind 2.
						if (!file.Equals(_outputFilePath))
						{
							deleteKind = 2;
							break;
						}
					}

					//htmlフォルダの中もすべて探索して、かつ問題がなかったら全部削除
					if (deleteKind == 0)
					{
						// Nothing foreign was found, so removing the whole folder takes away only
						// what this run created.
						deleteKind = 3;
					}
				}

				switch (deleteKind)
				{
					// Deletes the report, every image listed for this run and both face image
					// paths, checking each file first.
					case 1:
						if (System.IO.File.Exists(this._outputFilePath))
						{
							System.IO.File.Delete(this._outputFilePath);
						}
						foreach (string image in this._getImagePathList)
						{
							if (System.IO.File.Exists(image))
							{
								System.IO.File.Delete(image);
							}
						}

						// Face paths are deleted by name even when they were not listed, so that
						// face files written by this run's target paths do not remain.
						if (System.IO.File.Exists(this._search.Face1Path))
						{
							System.IO.File.Delete(this._search.Face1Path);
						}
						if (System.IO.File.Exists(this._search.Face2Path))
						{
							System.IO.File.Delete(this._search.Face2Path);
						}
						break;
					// The Image folder is removed recursively because the checks above found
					// nothing foreign inside it.
					case 2:

						//html出力があるかチェック
						if (System.IO.File.Exists(this._outputFilePath))
						{
							//ある場合、削除
							System.IO.File.Delete(this._outputFilePath);
						}

						// Image フォルダがあるかチェック
						if (System.IO.Directory.Exists(this._outputImageFolderPath))
						{
							// Image フォルダがある場合、ディレクトリ削除
							System.IO.Directory.Delete(this._outputImageFolderPath, true);
						}
						break;
					// The report folder holds only this run's output, so it is deleted
					// recursively.
					case 3:
						// html フォルダごと削除
						try
						{
							System.IO.Directory.Delete(this._mainFolderPath, true);
						}
						catch (System.IO.IOException)
						{//htmlフォルダの削除で失敗する場合があるため、再試行する
							// A single retry covers a folder that is briefly still in use, for
							// example by a just-closed writer. A second IOException propagates to
							// the caller.
							System.IO.Directory.Delete(this._mainFolderPath, true);
						}
						break;
				}
			}
		}

		/// <summary>
		/// ファイルを開くメソッド
		/// </summary>
		private void FileOpen()
		{
			// Opens the HTML file with the program Windows associates with it and closes the
			// dialog. If that fails, the dialog stays open with the open error and a Close button.
			try
			{
				System.Diagnostics.Process.Start(this._outputFilePath);
				this.Close();
			}
			catch (Exception ex)
			{
				Lorvolin.FaceMatching.Utilitys.CommonUtil.Log("KnowWho", Lorvolin.FaceMatching.Utilitys.CommonUtil.Level.Debug, "KnowWhoException() : Message = " + ex.Message + ", StackTrace = " + ex.StackTrace);
				// 再表示
				this.AddMessage(Lorvolin.FaceMatching.Properties.Resources.STR_HTMLFILE_OPEN_ERROR, 2, false);
			}
		}
		#endregion private method

		#region dispose method

		/// <summary>
		/// IDisposable.Dispose()実装メソッド
		/// </summary>
		public void Dispose()
		{
			// Releases the resources, then suppresses finalization because nothing is left for a
			// finalizer to clean up.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 実際のDispose処理
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// ファイルクローズ
			if (this._writeHTMLFile != null)
			{
				// Any stream still open after a run is closed here as well.
				this._writeHTMLFile.Close();
				this._writeHTMLFile.Dispose();
				this._writeHTMLFile = null;
			}
			if (this._readHTMLFile != null)
			{
				this._readHTMLFile.Close();
				this._readHTMLFile.Dispose();
				this._readHTMLFile = null;
			}
			// The save dialog from the last run is disposed. A new one is created for each
			// OutputThread call.
			if (this._sfd != null)
			{
				this._sfd.Dispose();
				this._sfd = null;
			}
			// Image削除
			if (this._bitmapFailse != null)
			{
				// The four GDI+ bitmaps created in the constructor are released, and a later
				// output run on this instance would write no icons.
				this._bitmapFailse.Dispose();
				this._bitmapFailse = null;
			}
			if (this._smallIcon != null)
			{
				this._smallIcon.Dispose();
				this._smallIcon = null;
			}
			if (this._middleIcon != null)
			{
				this._middleIcon.Dispose();
				this._middleIcon = null;
			}
			if (this._largeIcon != null)
			{
				this._largeIcon.Dispose();
				this._largeIcon = null;
			}
			// Field解除
			if (this._resultItem != null)
			{
				// Clearing these references drops the dialog's hold on the caller's results,
				// search data and settings.
				this._resultItem.KnowWhoMainData = null;
				this._resultItem = null;
			}
			if (this._search != null)
			{
				this._search.KnowWhoSearchData = null;
				this._search.Server = null;
				this._search = null;
			}
			if (this._title != null)
			{
				this._title.KnowWhoMainTitle = null;
				this._title.KnowWhoSearchTitle = null;
				this._title = null;
			}
			if (this._dialogMsg != null)
			{
				this._dialogMsg.Clear();
				this._dialogMsg = null;
			}
			if (this._lockobj != null)
			{
				// The lock object is set to null here, so Dispose belongs after output has
				// finished. A lock statement on null throws.
				this._lockobj = null;
			}
			if (this._outputThread != null)
			{
				this._outputThread = null;
			}
		}

		#endregion

		#region debug setter
		/// <summary>
		/// エラーコード取得
		/// </summary>
		/// <param name="ex">エラーの種類</param>
		/// <returns>例外エラーコード</returns>
		private string GetErrorCode(string ex)
		{
			// Maps an exception's full type name to a five-digit code for the error message. The
			// match is exact, so a derived type such as FileNotFoundException gets its own code
			// and does not use its base's.
			string returnStr = "";
			switch (ex)
			{
				case "System.ArgumentException":
					returnStr = "00001";
					break;

				case "System.PlatformNotSupportedException":
					returnStr = "00002";
					break;

				case "System.FormatException":
					returnStr = "00003";
					break;

				case "System.ComponentModel.InvalidEnumArgumentException":
					returnStr = "00004";
					break;

				case "System.InvalidOperationException":
					returnStr = "00005";
					break;

				case "System.ArgumentNullException":
					returnStr = "00006";
					break;

				case "System.UnauthorizedAccessException":
					returnStr = "00007";
					break;

				case "System.IO.IOException":
					returnStr = "00008";
					break;

				case "System.IO.PathTooLongException":
					returnStr = "00009";
					break;

				case "System.IO.DirectoryNotFoundException":
					returnStr = "00010";
					break;

				case "System.NotSupportedException":
					returnStr = "00011";
					break;

				case "System.Threading.ThreadStateException":
					returnStr = "00012";
					break;

				case "System.OutOfMemoryException":
					returnStr = "00013";
					break;

				case "System.IO.FileNotFoundException":
					returnStr = "00014";
					break;

				case "System.ArgumentOutOfRangeException":
					returnStr = "00015";
					break;

				case "System.Runtime.InteropServices.ExternalException":
					returnStr = "00016";
					break;

				case "System.ObjectDisposedException":
					returnStr = "00017";
					break;

				// Any type not listed, including NullReferenceException and
				// IndexOutOfRangeException, gets "00018".
				default:
					returnStr = "00018";
					break;
			}

			return returnStr;
		}
		#endregion debug setter

		#region EventHandler
		/// <summary>
		/// 保存ダイアログでのClose処理進入チェック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void _sfd_FileOk(object sender, CancelEventArgs e)
		{
			// Runs when Save is pressed, before the dialog closes. It derives the real output
			// location and confirms an overwrite, because OverwritePrompt is off.
			string file = System.IO.Path.GetFileName(_sfd.FileName);
			string dir = System.IO.Path.GetDirectoryName(_sfd.FileName);
			string subFile = System.IO.Path.GetFileNameWithoutExtension(_sfd.FileName);
			// The report goes into a folder named after the file. For example, choosing
			// D:\work\R.html gives the folder D:\work\R and the file D:\work\R\R.html.
			this._mainFolderPath = dir + "\\" + subFile;	//保存ファイル名(拡張子なし)のフォルダ
			this._outputFilePath = this._mainFolderPath + "\\" + file;

			// The overwrite question concerns the nested file, not the path typed in the dialog.
			// Choosing Cancel keeps the save dialog open for another name.
			if (System.IO.File.Exists(_outputFilePath))
			{
				if (System.Windows.Forms.MessageBox.Show(
					string.Format(Lorvolin.FaceMatching.Properties.Resources.STR_OVERWRITE_SAVE_STRING, file),
					Lorvolin.FaceMatching.Properties.Resources.STR_OVERWRITE_SAVE_TITLE,
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button1)
					== System.Windows.Forms.DialogResult.Cancel)
				{
					// [キャンセル]ボタン押下時は、処理を中断
					e.Cancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// 「キャンセル」ボタン押下時に処理を行う
		/// </summary>
		/// <param name="sender">WPFコントロール</param>
		/// <param name="e"></param>
		public void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			//セーブファイルキャンセルを示すフラグ
			lock (this._lockobj)
			{
				// Under the same lock as the worker's per-item step, the flag is raised and the
				// partial output is removed at once. The worker stops at its next item and ends
				// through CallbackMethod, which closes the window.
				this._outputCancelFlag = true;
				// 出力ファイルを削除
				this.FileCloseAndDelete();
			}
		}

		/// <summary>
		/// 「はい」ボタン押下時に処理を行う
		/// </summary>
		/// <param name="sender">WPFコントロール</param>
		/// <param name="e"></param>
		private void buttonYes_Click(object sender, RoutedEventArgs e)
		{
			// After success, Yes opens the report. After failure, Yes shows the stored error text
			// with a Close button.
			if (!this._outputFailureFlag)
			{
				this.FileOpen();
			}
			else
			{
				// 再表示
				this.AddMessage(this._errorMessage, 2, this._outputFailureFlag);
			}
		}

		/// <summary>
		/// 「いいえ」ボタン押下時に処理を行う
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonNo_Click(object sender, RoutedEventArgs e)
		{
			// Declining to open the report closes the dialog and leaves the written files in
			// place.
			this.Close();
		}

		/// <summary>
		/// Windowを閉じる際の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Closed(object sender, EventArgs e)
		{
			// Raising the cancel flag makes a worker that is still looping stop at its next item
			// once the window has closed.
			this._outputCancelFlag = true;	//出力結果がクリアできなかったため、追加
		}


		/// <summary>
		///検索条件があるかどうか判定 
		/// </summary>
		/// <returns></returns>
		private bool WithSearchCondition()
		{
			// Returns true with no check, so WriteHTML uses the with-condition template and
			// HTMLFormatCheck requires its placeholders.
			return true;
		}
		#endregion EventHandler

		/// <summary>
		/// 画像を保存して相対パスを返す。
		/// </summary>
		/// <param name="bitmap">保存するBitmap</param>
		/// <param name="fileName">ファイル名</param>
		/// <returns>相対パス</returns>
		private string SaveBitmap(DrawingBitmap bitmap, string fileName)
		{
			// Saves a copy of bitmap into the Image folder and returns its path relative to the
			// report, such as .\Image\picMiddle.png. It returns null when the Image folder no
			// longer exists. For a null bitmap, nothing is written, but the relative path is still
			// returned.
			if (bitmap != null)
			{
				DrawingBitmap dstImage = new DrawingBitmap(bitmap);

				if (System.IO.Directory.Exists(this._outputImageFolderPath))
				{
					DrawingImaging.ImageFormat imageFormat = DrawingImaging.ImageFormat.Jpeg;
					// The format follows the name's extension. Names ending in .jpg or anything
					// unrecognised are saved as JPEG, and .bmp and .png keep their own formats.
					if (fileName.EndsWith(".jpg"))
					{
						imageFormat = DrawingImaging.ImageFormat.Jpeg;
					}
					else if (fileName.EndsWith(".bmp"))
					{
						imageFormat = DrawingImaging.ImageFormat.Bmp;
					}
					else if (fileName.EndsWith(".png"))
					{
						imageFormat = DrawingImaging.ImageFormat.Png;
					}
					// Each saved file is recorded so that cleanup treats it as this run's output.
					// A name saved twice appears twice in the list.
					dstImage.Save(this._outputImageFolderPath + "\\" + fileName, imageFormat);
					this._getImagePathList.Add(this._outputImageFolderPath + "\\" + fileName);
				}
				else
				{
					// The copy made above is not disposed on this path.
					return null;
				}
				dstImage.Dispose();
			}
			// The relative path assumes the page sits directly beside the Image folder, as the
			// paths derived from the FileOk handler make sure.
			return ".\\Image\\" + fileName;
		}
		#endregion Method

		#region inner class

		/// <summary>
		/// 検索結果情報
		/// </summary>
		private class KnowWhoResult
		{
			/// <summary>
			/// Holds the result rows the worker iterates. It is cleared in Dispose.
			/// </summary>
			public ObservableCollection<UCKnowWhoSearch.KnowWhoData> KnowWhoMainData;
		}

		/// <summary>
		/// 検索条件
		/// </summary>
		private class KnowWhoSearch
		{
			/// <summary>
			/// Groups the search info with the server whose names appear in the report header.
			/// </summary>
			public UCKnowWhoSearch.KnowWhoSearchInfo KnowWhoSearchData;
			public FMUnit Server;
			/// <summary>
			/// Both face paths are empty until OutputThread sets them inside the Image folder.
			/// FileCloseAndDelete and WriteHTML read them later.
			/// </summary>
			public string Face1Path = "";
			public string Face2Path = "";
		}

		/// <summary>
		/// タイトル情報
		/// </summary>
		private class KnowWhoTitle
		{
			/// <summary>
			/// Pairs the result display settings with the search display settings. Between them
			/// they decide captions and row visibility.
			/// </summary>
			public UCKnowWhoSearch.KnowWhoDataSetting KnowWhoMainTitle;
			public UCKnowWhoSearch.KnowWhoSearchSetting KnowWhoSearchTitle;
		}

		#endregion inner class
	}
}
