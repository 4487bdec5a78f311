/*
 * Reads recorder entries (host, port, name) from a Shift_JIS CSV file into a table keyed by
 * sequential ids. The table is used to open a browser window on a recorder's web page or to hand
 * out id-to-name lists. A single instance, created lazily under a lock, loads the file in its
 * constructor, and Load can be called later to rebuild the table from scratch. The CSV path comes
 * from the CSVFilePath setting with environment variables expanded, and falls back to the copy in
 * the aplxml folder when that file does not exist.
 */
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using Lorvolin.Bus.Asx.FW.APLogLib;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// SanyoDvr管理クラス
    /// </summary>
    /// <remarks>
    /// CSVファイルにある情報でDictionaryを作る
    /// </remarks>
    public class SanyoDvrManager
    {
        private static string _fileSanyoDvrNameDef = ConstantManager.GetApplicationXmlPath() + @"\" + @"sanyodvr.csv";
        /// <summary>
        /// Environment variables in this path are expanded only when the file is read, not here.
        /// </summary>
        private static string _fileSanyoDvrNameTmp = ConstantManager.Instance.GetAsString("CSVFilePath") + @"\" + @"sanyodvr.csv";

        /// <summary>
        /// Filled by ReadCsvFile and keyed by the order of accepted rows starting at 0, so an id
        /// only means the same recorder while the file content stays the same.
        /// </summary>
        private Dictionary<int, SanyoDvrData> _sanyoDvrDataTable = null;
        private string _fileSanyoDvrName = null;

        //=========================================================================
        //Singleton
        //=========================================================================
        private static SanyoDvrManager _SanyoDvrManager = null;
        private static object _syncRoot = new object();

        /// <summary>
        /// SanyoDvrマネージャー
        /// </summary>
        private SanyoDvrManager()
        {
            APLog.Print("SanyoDvrManager", APLog.LogLevel.Debug, "SanyoDvrManager()");
            Load();
        }

        /// <summary>
        /// SanyoDvrマネージャのインスタンスを返す
        /// </summary>
        public static SanyoDvrManager Instance
        {
            get
            {
                if (_SanyoDvrManager == null)
                {
                    lock (_syncRoot)
                    {
                        // The second null check inside the lock stops two threads that both passed
                        // the first check from each constructing an instance and loading the file
                        // twice.
                        if (_SanyoDvrManager == null)
                            _SanyoDvrManager = new SanyoDvrManager();
                    }
                }
                return _SanyoDvrManager;
            }
        }

        //=========================================================================
        //Main I/F
        //=========================================================================
        /// <summary>
        /// 読込
        /// </summary>
        public void Load()
        {
            APLog.Print("SanyoDvrManager", APLog.LogLevel.Debug, "Load()");

            ReadCsvFile();
        }

        /// <summary>
        /// 操作ウインドウ開始
        /// </summary>
        /// <param name="sanyoDvrId">SanyoDvr ID</param>
        public void StartOperatingWindow(int sanyoDvrId)
        {
            // An id missing from the table, which includes every id when no file was found, does
            // nothing.
            if (_sanyoDvrDataTable.ContainsKey(sanyoDvrId))
            {
                SanyoDvrData sanyoDvrData = _sanyoDvrDataTable[sanyoDvrId];

                //URL生成
                object nullObject = null;
                object flagsObject = null;
                object targetFrameNameObject = null;
                object postDataObject = null;
                object headersObject;
                string url = "http://" + sanyoDvrData.HostName;

                // Port 80 is left out of the URL; for example, host dvr1 with port 8080 gives
                // "dvr1:8080" after the http scheme, while port 80 gives just "dvr1".
                if (sanyoDvrData.Port != 80)//Default
                    url = url + ":" + sanyoDvrData.Port;

                try
                {
                    // Navigate2 takes every argument by ref as object, so the URL is passed in
                    // through this object variable.
                    headersObject = url;
                    SHDocVw.InternetExplorer webBrowser = new SHDocVw.InternetExplorerClass();
                    webBrowser.Visible = true;
                    webBrowser.Navigate2(
                        ref headersObject,
                        ref nullObject,
                        ref flagsObject,
                        ref targetFrameNameObject,
                        ref postDataObject);
                }
                catch (Exception ex)
                {
                    // Failures to create or drive the browser are only logged, so the caller gets
                    // no signal that the window did not open.
                    APLog.Print("SanyoDvrManager", APLog.LogLevel.Debug, "StartOperatingWindow() ex=" + ex);
                }
            }
        }

        /// <summary>
        /// 録画機名称リストを取得
        /// </summary>
        /// <returns>録画機名称リスト</returns>
        public Dictionary<int, string> GetRecorderNameList()
        {
            // A separate dictionary holding only the names, so callers cannot change the loaded
            // table through it.
            Dictionary<int, string> recorderNameList = new Dictionary<int, string>();

            foreach (KeyValuePair<int, SanyoDvrData> pair in _sanyoDvrDataTable)
            {
                recorderNameList.Add(pair.Key, pair.Value.Name);
            }

            return recorderNameList;
        }

        //=========================================================================
        //Internal Function
        //=========================================================================
        /// <summary>
        /// CSVファイル読込
        /// </summary>
        private void ReadCsvFile()
        {
            char[] CsvSplitPattern = { ',' };
            string read;
            string[] splitResult;
            int id = 0;                

            // The table is replaced before reading, so a reload that finds no file or fails
            // part-way leaves it empty or partly filled rather than holding the old entries.
            _sanyoDvrDataTable = new Dictionary<int, SanyoDvrData>();

            //環境変数処理
            _fileSanyoDvrName = System.Environment.ExpandEnvironmentVariables(_fileSanyoDvrNameTmp);

            try
            {

                //新しいCSVファイルがなければデフォルト版を使用
                if ( ! File.Exists( _fileSanyoDvrName ))
                {
                    _fileSanyoDvrName = _fileSanyoDvrNameDef;
                }

                if (File.Exists(_fileSanyoDvrName))
                {
                    Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");
                    StreamReader sr = new StreamReader(_fileSanyoDvrName, sjisEnc);

                    while (sr.Peek() >= 0)
                    {
                        read = sr.ReadLine();
                        splitResult = read.Split(CsvSplitPattern);

                        // A plain comma split with no quoting, so a name containing a comma yields
                        // more than three fields and the line is skipped; a blank line is skipped
                        // the same way.
                        if (splitResult.Length != 3)
                            continue;

                        string Host = splitResult[0];

                        int Port;
                        if (!int.TryParse(splitResult[1], out Port))
                            continue;

                        // Ports outside 0 to 65535 are dropped, while the host and name are taken
                        // exactly as they appear.
                        if (Port < 0 || 65535 < Port)
                            continue;

                        string Name = splitResult[2];

                        SanyoDvrData sanyoDvrData = new SanyoDvrData(Host, Port, Name);

                        _sanyoDvrDataTable.Add(id, sanyoDvrData);
                        // The id grows only for accepted lines; for example, with the lines
                        // "a,80,X", "junk" and "b,8080,Y" the two entries get ids 0 and 1.
                        id++;
                    }

                    sr.Close();
                }
                else
                {
                    APLog.Print("SanyoDvrManager", APLog.LogLevel.Debug, "FileNotFound:" + _fileSanyoDvrName);
                }
            }
            catch (Exception ex)
            {
                // Any I/O or encoding error is logged and swallowed, leaving whatever rows were
                // read before it.
                APLog.Print("SanyoDvrManager", APLog.LogLevel.Error, "ex:" + ex.ToString() );
            }
        }
    }
}
