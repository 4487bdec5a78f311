/*
 * Writes pipe-separated log lines to a per-process text file and rotates that file by size. Its
 * settings come from constant elements in an ApLog.xml file beside the library assembly. Print
 * filters each line on the ApLogLevel constant. Then, under one static lock, it opens the file on
 * first use, formats the line, and renames the file to a timestamped name once the next write
 * would reach the ApLogSize limit in MiB. ApLogManager is a lazily created singleton that parses
 * the XML into a name/value table and converts values on request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Lorvolin.Bus.Asx.FW.APLogLib
{
    /// <summary>
    /// APログ出力クラス。
    /// </summary>
    public sealed class APLog
    {
        #region メンバー

        #region フィールド

        //lockオブジェクト
        private static object _lock = new object();
        //出力先ストリーム
        private static StreamWriter _logStream = null;
        //ファイルサイズ
        private static long _fileSize = 0;
        // CRLF の長さ
        private static int _CrLfLen = 0;
        // ファイルサイズ定数
        private static int _eachFileSize = 0;
        // 最近のログの数
        private static int _maxRecentLogCnt = 0;

        
        //ログ出力ルート
        private static string _logPathName = string.Empty;
        //ログファイル名
        private static string _logFileName = string.Empty;
        //ログ拡張子
        private static string _logFileExt = string.Empty;
        //ログ出力ルートファイル名
        private static string _logPathFileName = string.Empty;
        //ログリネームファイル名
        private static string _logRenameFileForm = string.Empty;
		//llmp
		private static int _liveMonitorIPIdx = -1;
		//llm
		private static int _liveMonitorIdx = -1;
        #endregion

        #endregion

        /// <summary>
        /// ログ出力レベル
        /// </summary>
        public enum LogLevel : int
        {
            /// <summary>
            /// Lower numbers are more severe. Print writes a line only when its level number is at
            /// most the ApLogLevel constant, so ApLogLevel 2 admits Error, Warning and Information
            /// but drops Debug and Detail.
            /// </summary>
            Error = 0,
            Warning = 1,
            Information = 2,
            Debug = 3,
            Detail = 4,
        }

        #region 構築・破棄

        /// <summary>
        /// デフォルト
        /// </summary>
        private APLog()
        {
        }

        ~APLog()
        {
            lock (_lock)
            {
                _logStream.Close();
            }
        }
		#endregion


		/// <summary>
		/// Both indexes are appended to the process name, each as at least two digits, and a
		/// negative value leaves its part out. The name is built only when Print finds the stream
		/// null, so a later call takes effect only if the settings are read again.
		/// </summary>
		public static void SetId(int liveMonitorIdx, int liveMonitorIPIdx)
		{
			_liveMonitorIdx = liveMonitorIdx;
			_liveMonitorIPIdx = liveMonitorIPIdx;
		}

        #region メソッド

        #region Printメソッド

        /// <summary>
        /// ログ出力を行う。
        /// </summary>
        /// <param name="id">ログ出力場所を特定するIDを渡す</param>
        /// <param name="level">ログ出力レベルを指定</param>
        /// <param name="log">利用側が出所を特定できる文字列を出力する</param>
        /// <exception cref="ArgumentException">id or logが無効な値ならば</exception>
        public static void Print(string id, LogLevel level, string log)
        {
            // A null id or null text is dropped silently, while an over-long id or text throws.
            // These checks and the level check run outside the try below, so their exceptions
            // reach the caller, including a missing ApLog.xml or key when ApLogManager is first
            // created.
            if (id == null)
            {
                //出力先設定がされていない。
                return;
            }
            if (id.Length > 128)
            {
                //ログ出力場所を特定するIDが128文字を超えたら。
                throw new System.ArgumentException("ID");
            }

            if ((Int32)level > ApLogManager.Instance.GetAsInt("ApLogLevel"))
            {
                //ログ出力レベル外
                return;
            }

            if(null == log)
            {
                //出力先設定がされていない。
                return;
            }
            if (log.Length > 102400)
            {
                //ログ文字列が100Kを超えたら。
                throw new System.ArgumentException("LOG");
            }

            // Any failure while opening, rotating or writing is caught below and sent to Trace, so
            // the line is lost and the caller is not told.
            try
            {
                lock (_lock)
                {
                    // The settings, the path and the file name are read on the first write, and
                    // again on the next write after a rotation that failed before reopening.
                    if (null == _logStream)
                    {
                        // Both limits are read once per open: ApLogSize is compared in whole MiB,
                        // and ApLogFileNumber caps how many rotated files are kept.
                        _eachFileSize = ApLogManager.Instance.GetAsInt("ApLogSize");
                        _maxRecentLogCnt = ApLogManager.Instance.GetAsInt("ApLogFileNumber");

                        try
                        {
                            String logPathName = ApLogManager.Instance.GetAsString("ApLogPath");
                            _logPathName = System.Environment.ExpandEnvironmentVariables(logPathName);
                        }
                        catch
                        {
                            // Any failure reading or expanding ApLogPath, including an absent key,
                            // falls back to a log folder under the entry assembly's directory.
                            // ApLog.xml itself is located from the executing assembly instead.
                            _logPathName = System.IO.Path.GetDirectoryName(
                                System.Reflection.Assembly.GetEntryAssembly().Location) + "\\log\\";
                        }

                        Process p = System.Diagnostics.Process.GetCurrentProcess();
                        _logFileName = p.ProcessName;

						if (_liveMonitorIdx >= 0)
						{
							_logFileName += _liveMonitorIdx.ToString("00");
						}

						if (_liveMonitorIPIdx >= 0)
						{
							_logFileName += _liveMonitorIPIdx.ToString("00");
						}

						// プロセス情報を解放
						p.Close();
						p.Dispose();

                        _logFileExt = "log";
                        _logPathFileName = string.Format("{0}\\{1}.{2}", _logPathName, _logFileName, _logFileExt);
                        // The {0} is inserted as literal text so the rename pattern keeps a
                        // placeholder for the rotation time. For example, process Svc after
                        // SetId(3, 12) logs to Svc0312.log and rotates to Svc0312_<time>.log.
                        _logRenameFileForm = string.Format("{0}\\{1}_{2}.{3}", _logPathName, _logFileName, "{0}", _logFileExt);

                        System.IO.Directory.CreateDirectory(_logPathName);
                        // AppendText continues an existing file from an earlier run, so the
                        // running size below starts from its current length.
                        _logStream = File.AppendText(_logPathFileName);

                        // 現在のファイルサイズを取得する。
                        FileInfo fi = new FileInfo(_logPathFileName);
                        _fileSize = fi.Length;
                        // The terminator length is added to each line's byte count because
                        // WriteLine writes it after the text.
                        _CrLfLen = _logStream.NewLine.Length;
                    }

                    int currentThreadID;

                    currentThreadID = System.Threading.Thread.CurrentThread.GetHashCode();
                
                    // 出力データ編集
                    string logData = string.Format("{0}|{1}|{2}|{3}|{4}",
                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.FFF"),
                            level,
                            currentThreadID,
                            id,
                            log);

                    // The size is counted in UTF-8 bytes, the encoding AppendText writes, plus the
                    // terminator. This lets _fileSize follow the file length without asking the
                    // file system on each write.
                    int logDataLen = System.Text.Encoding.UTF8.GetBytes(logData).Length + _CrLfLen;
                
                    // Integer division floors to whole MiB, so rotation starts once the size after
                    // this line would reach the limit. With ApLogSize 10, a 10485700-byte file and
                    // a 100-byte line give 10485800 / 1048576 = 10, and 10 <= 10 rotates. An
                    // ApLogSize of 0 or less rotates before every line.
                    if (_eachFileSize <= (_fileSize + logDataLen) / 1024 / 1024)
                    {
                        // ファイルを閉じ、リネームしてから新規ログファイルを開く
                        _fileSize = 0;
                        // The stream is closed before the move because an open handle on the file
                        // would block renaming it.
                        _logStream.Close();
                        _logStream = null;

                        // Trimming runs before the rename: with ApLogFileNumber 5 and five rotated
                        // files present, the oldest is deleted and the rename brings the count
                        // back to five.
                        DeleteOldLogFile();
						// The move gets two attempts, and a failed attempt waits 500 ms. If
						// neither succeeds, the stream reopened below keeps appending to the same
						// file while the size count starts again from zero.
						for (int i = 0; i < 2; i++)
						{
							// /２回やる。
							try
							{
								string filename = string.Format(_logRenameFileForm, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss"));
								FileInfo fi = new FileInfo(_logPathFileName);
								fi.MoveTo(filename);
							}
							catch (System.Exception)
							{
								// 失敗したら。500ms 待つ。
								System.Threading.Thread.Sleep(500);
							}
						}

						// 新規作成
						_logStream = File.AppendText(_logPathFileName);
                    }     
                
                    // ファイルへ書いて
                    _logStream.WriteLine(logData);
                    _fileSize += logDataLen;
		            _logStream.Flush();
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.Write(e.ToString());
            }
        }

        /// <summary>
        /// Lists this process's rotated files by the name_*.log pattern and deletes only the
        /// oldest, and only when their count has reached ApLogFileNumber. At most one file goes per
        /// call.
        /// </summary>
        private static void DeleteOldLogFile()
        {
            // とりあえず決め打ち
            string deleteFilename = string.Format("{0}_*.{1}", _logFileName, _logFileExt);

            // 古いファイルネームをゲット
            String[] filenames = System.IO.Directory.GetFiles(_logPathName, deleteFilename);
            if (_maxRecentLogCnt > filenames.Length)
            {
                // 余裕あり
                return;
            }

            // ファイル名でソートしても、時系列は都合がいいのでソートする。
            System.Array.Sort(filenames);

            // ログを消す
            String filename = filenames[0];
            // The yyyy-MM-dd HH-mm-ss stamp sorts as text in time order, so the first name after
            // sorting is the oldest rotation.
            System.IO.File.Delete(filename);
            System.Diagnostics.Debug.WriteLine("deleted file. " + filename);
        }

        #endregion

        #endregion
    }


    /// <summary>
    /// ApLog.xmlの値を管理するクラス
    /// </summary>
    class ApLogManager
    {
        #region private メンバ

        private System.Xml.XmlDocument _reader;
        private Dictionary<string, string> _apLogTable;

        private static object _syncRoot = new object();
        private static ApLogManager _apLogManager;
        /// <summary>
        /// The path is fixed on first use of the type: the folder of the assembly holding this
        /// code, then aplxml\ApLog.xml.
        /// </summary>
        private static string _fileName = GetApplicationXmlPath() + "\\ApLog.xml";

        private ApLogManager()
        {
            Load();
        }
        #endregion

        #region メソッド

        /// <summary>
        /// Rebuilds the table from every constant element anywhere in the document, keyed by its
        /// name attribute. A missing attribute reads as an empty string, and a repeated name makes
        /// Add throw, so Load fails.
        /// </summary>
        public void Load()
        {
            _apLogTable = new Dictionary<string, string>();

            _reader = new System.Xml.XmlDocument();
            _reader.Load(_fileName);

            System.Xml.XmlDocument clone = (System.Xml.XmlDocument)_reader.Clone();
            System.Xml.XmlNodeList nodeList = clone.GetElementsByTagName("constant");


            for (int i = 0; i < nodeList.Count; i++)
            {
                System.Xml.XmlElement elem = (System.Xml.XmlElement)nodeList.Item(i);

                string key = elem.GetAttribute("name");
                string value = elem.GetAttribute("value");

                _apLogTable.Add(key, value);
            }
        }

        /// <summary>
        /// 定数の値を文字列で取得
        /// </summary>
        /// <param name="key">定数キー</param>
        /// <returns></returns>
        public string GetAsString(string key)
        {
            if (_apLogTable.ContainsKey(key))
                return _apLogTable[key];
            else
                throw new ArgumentException("キー名:" + key + "は定数定義xmlに存在しない");
        }

        /// <summary>
        /// 定数の値をint型で取得
        /// </summary>
        /// <param name="key">定数キー</param>
        /// <returns></returns>
        public int GetAsInt(string key)
        {
            string value = GetAsString(key);

            int ret;
            // Int32.TryParse uses the current culture and allows surrounding spaces and a sign,
            // but text such as 2.5 throws here.
            if (Int32.TryParse(value, out ret))
                return ret;
            else
                throw new ArgumentException("キー名:" + key + " 値:" + value + "はint型へ変換できない");
        }

        /// <summary>
        /// 定数の値をbool型で取得
        /// </summary>
        /// <param name="key">定数キー</param>
        /// <returns></returns>
        public bool GetAsBool(string key)
        {
            string value = GetAsString(key);

            // Only the exact text 1 is true; anything else, such as true or yes, gives false.
            if (value == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 定数の値をDateTime型で取得
        /// </summary>
        /// <param name="key">定数キー</param>
        /// <returns></returns>
        public DateTime GetAsDateTime(string key)
        {
            string value = GetAsString(key);

            DateTime ret;
            if (DateTime.TryParse(value, out ret))
                return ret;
            else
                throw new ArgumentException("キー名:" + key + " 値:" + value + "はDateTime型へ変換できない");
        }

        /// <summary>
        /// 定数の値をTimeSpan型で取得
        /// </summary>
        /// <param name="key">定数キー</param>
        /// <returns></returns>
        public TimeSpan GetAsTimeSpan(string key)
        {
            string value = GetAsString(key);

            TimeSpan ret;
            if (TimeSpan.TryParse(value, out ret))
                return ret;
            else
                throw new ArgumentException("キー名:" + key + " 値:" + value + "はTimeSpan型へ変換できない");
        }
        #endregion

        #region publicプロパティ

        /// <summary>
        /// Double-checked creation under _syncRoot builds one instance. If the constructor throws,
        /// the field stays null and the next access loads again.
        /// </summary>
        public static ApLogManager Instance
        {
            get
            {
                if (_apLogManager == null)
                {
                    lock (_syncRoot)
                    {
                        if (_apLogManager == null)
                        {
                            _apLogManager = new ApLogManager();
                        }
                    }
                }
                return _apLogManager;
            }
        }

        #endregion

        #region 共通プロパティ

        /// <summary>
        /// アセンブリパスを返す
        /// </summary>
        public static string GetAssemblyPath()
        {
            //実行モジュールのパス取得
            Assembly myAssembly;
            myAssembly = Assembly.GetExecutingAssembly();
            string strExePath = myAssembly.Location;

            //ファイル名を除去
            int separator = strExePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            // The path is cut at the last separator, so it keeps no trailing separator.
            string strPath = strExePath.Substring(0, separator);

            return strPath;
        }

        /// <summary>
        /// xmlフォルダのパスを返す
        /// </summary>
        public static string GetApplicationXmlPath()
        {
            string xmlPath = GetAssemblyPath() + "\\aplxml";
            return xmlPath;
        }

        #endregion

    }
}
