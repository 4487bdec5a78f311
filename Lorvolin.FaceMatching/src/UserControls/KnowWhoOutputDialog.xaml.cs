/*
 * Writes one person's search details as an HTML file with the face image in an Image folder beside
 * it. OutputThread asks for the file path and builds the HTML on the calling thread from the data
 * and the display settings. A background thread then saves the face image and writes the file, and
 * EndOutput finishes on the UI thread through the Dispatcher. The cancel button sets a flag that
 * the worker checks before each step. A cancelled or failed run deletes the HTML file, and then
 * the dialog either closes or shows the result message with a Close button.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch;
using Lorvolin.FaceMatching.Utilitys;


namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 知っているはず検索の詳細画面 HTML出力ダイアログ (1人分の詳細と顔画像)
    /// </summary>
    public partial class KnowWhoOutputDialog : Window, IDisposable
    {
        /// <summary>
        /// Set before the worker starts and cleared in EndOutput; buttonCancel_Click reads it to
        /// decide whether to close at once.
        /// </summary>
        private volatile bool _outputFlag = false;
        /// <summary>
        /// Set on the UI thread and read by the worker, hence volatile; a step that has already
        /// begun still runs to its end.
        /// </summary>
        private volatile bool _outputCancelFlag = false;
        /// <summary>
        /// Set only by the worker when it fails; EndOutput reads it after the Dispatcher call.
        /// </summary>
        private bool _outputFailureFlag = false;
        /// <summary>
        /// Set by Window_Closed, so EndOutput and Cancel never call Close or AddMessage on a closed
        /// window.
        /// </summary>
        private bool _closed = false;
        private string _outputFilePath;
        private string _outputImageFolderPath;

        /// <summary>
        /// 出力中フラグ
        /// </summary>
        public bool OutputFlag { get { return this._outputFlag; } }

        /// <summary>
        /// KnowWho結果出力設定
        /// </summary>
        public int[] BaseSetting { get; set; }

        public KnowWhoOutputDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ダイアログに表示するメッセージ (checkBtnSelect 0: キャンセル, その他: 閉じる)
        /// </summary>
        public void AddMessage(string msg, int checkBtnSelect = 0)
        {
            this.dialogmessage.Text = msg;
            // For example, 0 shows Cancel and hides Close; EndOutput passes 2, so only Close
            // shows.
            this.buttonCancel.Visibility = checkBtnSelect == 0 ? Visibility.Visible : Visibility.Collapsed;
            this.buttonClose.Visibility = checkBtnSelect == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// 出力先を選び、HTMLの出力を別スレッドで始める。出力先を選ばなければ false。
        /// </summary>
        public bool OutputThread(KnowWhoData main, KnowWhoDtlData detail, KnowWhoSearchInfo search, FMUnit server,
                                 KnowWhoDataSetting mainSetting, KnowWhoDtlDataSetting dtlSetting, KnowWhoSearchSetting searchSetting,
                                 string strDayFormat, ref bool sfdInitSetFlag)
        {
            // One timestamp serves both the file name and the HTML header, so the two match.
            DateTime now = DateTime.Now;
            SaveFileDialog sfd = new SaveFileDialog();
            // The caller keeps this flag, so only the first call starts the dialog on the desktop.
            if (!sfdInitSetFlag)
            {
                sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                sfdInitSetFlag = true;
            }
            sfd.FileName = "PeopleSearchDetails_" + now.ToString("yyyyMMddHHmmss") + ".html";
            sfd.Filter = "(*.htm;*.html)|*.htm;*.html";
            // On cancel no flags change and no thread starts.
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }
            this._outputFilePath = sfd.FileName;
            // The Image folder sits beside the HTML file, where the relative src "Image/Face.jpg"
            // points.
            this._outputImageFolderPath = Path.Combine(Path.GetDirectoryName(sfd.FileName), "Image");
            this._outputCancelFlag = false;
            this._outputFailureFlag = false;
            // Set before the thread starts, so a Cancel click during output is seen as a running
            // output.
            this._outputFlag = true;

            // 表示データは画面スレッドで読み、書き出しと画像の取得は別スレッドで行う
            string html = CreateHtml(main, detail, server, mainSetting, dtlSetting, searchSetting, now, strDayFormat);
            Thread thread = new Thread(() => WriteHTML(html, main));
            // A background thread does not keep the process alive.
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        private string CreateHtml(KnowWhoData main, KnowWhoDtlData detail, FMUnit server, KnowWhoDataSetting mainSetting,
                                  KnowWhoDtlDataSetting dtlSetting, KnowWhoSearchSetting searchSetting, DateTime now, string dayFormat)
        {
            // The rows keep a fixed order: similarity, name, group, ID, gender, then D1 to D13.
            var rows = new List<KeyValuePair<KnowWhoDispSetting, string>>();
            rows.Add(new KeyValuePair<KnowWhoDispSetting, string>(mainSetting.SimSetting, main.Similarity));
            rows.Add(new KeyValuePair<KnowWhoDispSetting, string>(mainSetting.NameSetting, (string)new NameTextConverter().Convert(new object[] {
                main.Name1, main.Name2, main.Name3, mainSetting.NameSetting.DispState,
                searchSetting.Name1Setting.DispState, searchSetting.Name2Setting.DispState, searchSetting.Name3Setting.DispState }, null, null, null)));
            rows.Add(new KeyValuePair<KnowWhoDispSetting, string>(mainSetting.GroupSetting,
                (string)new DispValueConverter().Convert(new object[] { searchSetting.GroupDispValues, main.Group }, null, null, null)));
            rows.Add(new KeyValuePair<KnowWhoDispSetting, string>(mainSetting.IDSetting, main.ID));
            rows.Add(new KeyValuePair<KnowWhoDispSetting, string>(mainSetting.GenderSetting,
                (string)new DispValueConverter().Convert(new object[] { searchSetting.GenderDispValues, main.Gender }, null, null, null)));
            // This array and the next one are paired by index, so both must keep the same length
            // and order.
            KnowWhoDispSetting_PlusType[] dtlSettings = { dtlSetting.D1Setting, dtlSetting.D2Setting, dtlSetting.D3Setting, dtlSetting.D4Setting,
                dtlSetting.D5Setting, dtlSetting.D6Setting, dtlSetting.D7Setting, dtlSetting.D8Setting, dtlSetting.D9Setting,
                dtlSetting.D10Setting, dtlSetting.D11Setting, dtlSetting.D12Setting, dtlSetting.D13Setting };
            string[] values = { detail.D1, detail.D2, detail.D3, detail.D4, detail.D5, detail.D6, detail.D7, detail.D8, detail.D9,
                detail.D10, detail.D11, detail.D12, detail.D13 };
            for (int i = 0; i < dtlSettings.Length; i++)
            {
                DateTime date;
                string value = values[i];
                // A "date" value that does not parse in the invariant culture is shown unchanged.
                if (dtlSettings[i].DispType == "date" && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    // Only the date part of the format is used; for example, "yyyy/MM/dd HH:mm:ss"
                    // gives "yyyy/MM/dd".
                    value = date.ToString(dayFormat.Split(' ')[0]);
                }
                rows.Add(new KeyValuePair<KnowWhoDispSetting, string>(dtlSettings[i], value));
            }

            StringBuilder html = new StringBuilder();
            html.AppendLine("<!DOCTYPE html>\r\n<html>\r\n<head><meta charset=\"UTF-8\"><title>" + Encode(Properties.Resources.STR_KNOWWHO_HTML_TITLE) + "</title></head>\r\n<body>");
            html.AppendLine("<p><b>" + Encode(Properties.Resources.STR_KNOWWHO_HTML_TITLE) + "<br>" + Encode(Properties.Resources.STR_KNOWWHO_HTML_TIMESTAMP_TITLE) + " " + Encode(now.ToString(dayFormat))
                + "<br>" + Encode(Properties.Resources.STR_KNOWWHO_HTML_SERVERNAME_TITLE) + " " + Encode(server == null ? "" : server.KnowWhoServerName) + "</b></p>");
            // The image tag depends on the face setting, but the worker saves Face.jpg either way.
            if (dtlSetting.FaceSetting.DispState != KnowWhoDispSetting.DISP_STATE_FALSE)
            {
                html.AppendLine("<p><img src=\"Image/Face.jpg\" /></p>");
            }
            html.AppendLine("<table border=\"1\">");
            foreach (var row in rows)
            {
                // Rows whose state is DISP_STATE_FALSE are left out, and an empty value shows as
                // "-".
                if (row.Key.DispState != KnowWhoDispSetting.DISP_STATE_FALSE)
                {
                    html.AppendLine("<tr><td>" + Encode(row.Key.DispText) + "</td><td>" + Encode(string.IsNullOrEmpty(row.Value) ? "-" : row.Value) + "</td></tr>");
                }
            }
            html.AppendLine("</table>\r\n</body>\r\n</html>");
            return html.ToString();
        }

        private static string Encode(string text)
        {
            // Null becomes an empty string, so each piece of text can be encoded.
            return WebUtility.HtmlEncode(text ?? "");
        }

        private void WriteHTML(string html, KnowWhoData main)
        {
            try
            {
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(this._outputImageFolderPath);
                // Cancel is checked before each step, so a cancel between steps skips the rest.
                if (!this._outputCancelFlag)
                {
                    main.SaveOriginalSizeImage(Path.Combine(this._outputImageFolderPath, "Face.jpg"));
                }
                if (!this._outputCancelFlag)
                {
                    File.WriteAllText(this._outputFilePath, html, Encoding.UTF8);
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged and flagged; EndOutput deletes the HTML file and
                // shows the error.
                CommonUtil.Log("KnowWho", CommonUtil.Level.Debug, "KnowWhoException() : Message = " + ex.Message);
                this._outputFailureFlag = true;
            }
            // Runs whether the output succeeded or failed; Invoke waits until EndOutput has run on
            // the UI thread.
            this.Dispatcher.Invoke(new Action(EndOutput));
        }

        private void EndOutput()
        {
            // Cleared first, so a later Cancel click closes the dialog at once.
            this._outputFlag = false;
            if (this._outputCancelFlag || this._outputFailureFlag)
            {
                // File.Delete does not throw when the file was never written.
                File.Delete(this._outputFilePath);
            }
            // A cancelled run closes without any message.
            if (this._outputCancelFlag)
            {
                if (!this._closed) this.Close();
            }
            else if (!this._closed)
            {
                this.AddMessage(this._outputFailureFlag ? Properties.Resources.STR_OUTPUT_ERROR_TITLE : Properties.Resources.STR_HTML_RESULT_TITLE, 2);
            }
        }

        /// <summary>
        /// 「キャンセル」: 出力を中止する (出力が終わっていればダイアログを閉じる)
        /// </summary>
        public void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this._outputCancelFlag = true;
            // If output is still running, EndOutput closes the dialog when the worker finishes.
            if (!this._outputFlag && !this._closed)
            {
                this.Close();
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Set once the window has closed, by any of the Close calls above.
            this._closed = true;
        }

        public void Dispose()
        {
        }
    }
}
