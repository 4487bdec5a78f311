/*
 * Keeps per-camera fisheye and PTZ crop positions in memory and saves them under the current
 * user's registry. Two dictionaries keyed by camera ID hold one set for live view and one for
 * playback; GetRegistry fills both at startup from a key and its Backup subkey, and SetRegistry
 * deletes that key tree and rewrites both at shutdown together with the PTZ control display flag
 * and position. Each entry is stored as one underscore-joined string value named by its camera ID,
 * and each dictionary is cut to the 256 most recently saved entries. Callers use the single
 * Instance and always exchange copies of entries, never the stored objects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Lorvolin.Bus.Asx.FW.APLogLib;
using System.Runtime.InteropServices;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// 魚眼/PTZ用レジストリの管理クラス
    /// </summary>
    public class FishEyeCropPosManager
    {
        #region [定数]

        /// <summary>ソフトウェアキー(32bit)</summary>
        private const String SOFTWARE_PASS_32BIT = "SOFTWARE";
        /// <summary>ソフトウェアキー(64bit)</summary>
        private const String SOFTWARE_PASS_64BIT = @"SOFTWARE\Wow6432Node";
        /// <summary>ソフトウェアキー(MPRD)</summary>
        private const String MPRD_INFO_USE_PASS = @"\Lorvolin\ASM200\FishEyeCropPos";
        /// <summary>ソフトウェアキー(再生用)</summary>
        private const String MPRD_INFO_USE_PASS_BACKUP = @"\Lorvolin\ASM200\FishEyeCropPos\Backup";

        /// <summary>魚眼のPTZ操作表示/非表示</summary>
        private const string FISHEYE_CONTROL_DISPLAY = "FishEyeControlDisplay";
        /// <summary>魚眼のPTZ操作位置X</summary>
        private const string FISHEYE_CONTROL_X = "FishEyeControl_X";
        /// <summary>魚眼のPTZ操作位置Y</summary>
        private const string FISHEYE_CONTROL_Y = "FishEyeControl_Y";

        /// <summary>プレイ状態(0:ライブ、1:再生)</summary>
        private const string PLAY_STATE = "PlayState";

        /// <summary>レジストリ(切り出し座標)格納最大数</summary>
        private const int MAX_NUMBER = 256;
        /// <summary>日時の文字列変換時のフォーマット</summary>
        private const string DATETIME_FORMAT = @"yyyyMMddHHmmss";

        #endregion

        #region [メンバ変数]

        /// <summary>切り出し座標(レジストリ格納値(ライブ用))</summary>
        private Dictionary<int, FishEyeCropPosData> _dicCropPosListLive = new Dictionary<int, FishEyeCropPosData>();
        /// <summary>切り出し座標(レジストリ格納値(再生中用))</summary>
        private Dictionary<int, FishEyeCropPosData> _dicCropPosListPlay = new Dictionary<int, FishEyeCropPosData>();

        /// <summary>レジストリのパス</summary>
        private string _SoftwarePass = string.Empty;

        /// <summary>魚眼のPTZ操作表示/非表示</summary>
        private int _fishEyeControlDisplay = 0;
        /// <summary>魚眼のPTZ操作位置X</summary>
        private int _fishEyeControlX = 0;
        /// <summary>魚眼のPTZ操作位置Y</summary>
        private int _fishEyeControlY = 0;

        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        private FishEyeCropPosManager()
        {
            // The path prefix is picked once here and placed before every key path this class
            // opens, creates or deletes under the current user.
            if (Check64bitOs())
            {
                _SoftwarePass = SOFTWARE_PASS_64BIT;
            }
            else
            {
                _SoftwarePass = SOFTWARE_PASS_32BIT;
            }
        }

        #region 

        /// <summary>
        /// Created on the first read of Instance; every later read returns the same object and its
        /// dictionaries.
        /// </summary>
        private static FishEyeCropPosManager instance;


        /// <summary>
        /// インスタンス
        /// </summary>
        public static FishEyeCropPosManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FishEyeCropPosManager();
                }
                return instance;
            }
        }

        #endregion

        /// <summary>
        /// 魚眼のPTZ操作表示/非表示
        /// </summary>
        public int FishEyeControlDisplay
        {
            get { return _fishEyeControlDisplay; }
            // These setters only change memory; the value reaches the registry at the next
            // SetRegistry.
            set { _fishEyeControlDisplay = value;
            }
        }

        /// <summary>
        /// 魚眼のPTZ操作位置X
        /// </summary>
        public int FishEyeControlX
        {
            get { return _fishEyeControlX; }
            set { _fishEyeControlX = value;
            }
        }

        /// <summary>
        /// 魚眼のPTZ操作位置Y
        /// </summary>
        public int FishEyeControlY
        {
            get { return _fishEyeControlY; }
            set { _fishEyeControlY = value;
            }
        }

        #region [public メソッド]

        /// <summary>
        /// レジストリに格納された座標をメモリに取り込みます(起動時)
        /// </summary>
        public void GetRegistry()
        {
            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetRegistry()");
            // The control values are read from the same key as the live crop positions;
            // GetRegistryCommon skips them because their names are not numbers.
            GetRegistryCommon(_dicCropPosListLive, MPRD_INFO_USE_PASS);
            GetRegistryCommon(_dicCropPosListPlay, MPRD_INFO_USE_PASS_BACKUP);
            GetRegistryFishEyeControl(MPRD_INFO_USE_PASS);
        }

        /// <summary>
        /// メモリに格納された座標をレジストリに書き込みます(終了時)
        /// </summary>
        public void SetRegistry()
        {
            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetRegistry()");
            try
            {
                // The Backup path lies below this key, so deleting the tree removes the playback
                // entries and control values too; any exception, such as the key being absent, is
                // ignored so the rewrite below still runs.
                Registry.CurrentUser.DeleteSubKeyTree(_SoftwarePass + MPRD_INFO_USE_PASS);
            }
            catch
            {
            }
            // The live key is recreated first and the Backup key beneath it second; only entries
            // still in memory come back.
            SetRegistryCommon(_dicCropPosListLive, MPRD_INFO_USE_PASS);
            SetRegistryCommon(_dicCropPosListPlay, MPRD_INFO_USE_PASS_BACKUP);
            SetRegistryFishEyeControl(MPRD_INFO_USE_PASS);
        }

        /// <summary>
        /// レジストリから切り出し座標を削除する（PF取込み前に呼び出し）
        /// </summary>
        public void DeleteRegistry()
        {
            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "DeleteRegistry()");
            try
            {
                // Removes live, playback and control values from the registry alone; the
                // dictionaries keep their entries, so a later SetRegistry writes them back.
                Registry.CurrentUser.DeleteSubKeyTree(_SoftwarePass + MPRD_INFO_USE_PASS);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 引数で指定された切り出し座標を指定のリストに格納します
        /// </summary>
        /// <param name="playState">プレイ状態(0:ライブ、1:再生)</param>
        /// <param name="cameraId">カメラID</param>
        /// <param name="data">切り出し座標</param>
        public void SetCropPos(int playState, int cameraId, FishEyeCropPosData data)
        {
            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetCropPos() state=" + playState + ", id=" + cameraId);
            // Type 0 logs no coordinates, type 1 logs the first crop, type 2 logs all four; any
            // other type is stored without a log of its values.
            if (data.Type == 0)
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetCropPos() 魚眼");
            }
            else if (data.Type == 1)
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetCropPos() 1画PTZ cropNo=1, xyz=(" + data.X[0] + ", " + data.Y[0] + ", " + data.Z[0] + ")");
            }
            else if (data.Type == 2)
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetCropPos() 4画PTZ cropNo=1, xyz=(" + data.X[0] + ", " + data.Y[0] + ", " + data.Z[0] + ")");
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetCropPos() 4画PTZ cropNo=2, xyz=(" + data.X[1] + ", " + data.Y[1] + ", " + data.Z[1] + ")");
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetCropPos() 4画PTZ cropNo=3, xyz=(" + data.X[2] + ", " + data.Y[2] + ", " + data.Z[2] + ")");
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetCropPos() 4画PTZ cropNo=4, xyz=(" + data.X[3] + ", " + data.Y[3] + ", " + data.Z[3] + ")");
            }

            // In live state the entry goes to both lists, so a later playback of that camera
            // starts from the live position; any playState other than 0 counts as playback and
            // touches only the playback list.
            if (playState == 0)
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetCropPos() ライブ状態");
                SetCommon(_dicCropPosListLive, cameraId, data);
                SetCommon(_dicCropPosListPlay, cameraId, data);
            }
            else
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetCropPos() 再生状態");
                SetCommon(_dicCropPosListPlay, cameraId, data);
            }
        }

        /// <summary>
        /// 最後のデータをメモリから削除
        /// </summary>
        public void DleteCropPosListPlay()
        {
            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "DleteCropPosListPlay()");
            // Clears the playback list only; GetCropPos in playback then falls back to live
            // entries until new ones are set.
            _dicCropPosListPlay.Clear();
        }

        /// <summary>
        /// 引数で指定された切り出し座標を指定のリストから取得します
        /// </summary>
        /// <param name="playState">プレイ状態(0:ライブ、1:再生)</param>
        /// <param name="cameraId">カメラID</param>
        /// <returns>切り出し座標</returns>
        public FishEyeCropPosData GetCropPos(int playState, int cameraId)
        {
            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() state=" + playState + ", id=" + cameraId);
            FishEyeCropPosData result = null;
            // Live reads only the live list; playback reads the playback list first and falls back
            // to live.
            if (playState == 0)
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() ライブ状態");
                result = GetCommon(_dicCropPosListLive, cameraId);
            }
            else
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() 再生状態");
                result = GetCommon(_dicCropPosListPlay, cameraId);
                if (result == null)
                {
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() ライブリストから取得");
                    result = GetCommon(_dicCropPosListLive, cameraId);
                }
            }
            // result is null when neither list holds the camera.
            if (result != null)
            {
                if (result.Type == 0)
                {
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() 魚眼");
                }
                else if (result.Type == 1)
                {
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() 1画PTZ cropNo=1, xyz=(" + result.X[0] + ", " + result.Y[0] + ", " + result.Z[0] + ")");
                }
                else if (result.Type == 2)
                {
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() 4画PTZ cropNo=1, xyz=(" + result.X[0] + ", " + result.Y[0] + ", " + result.Z[0] + ")");
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() 4画PTZ cropNo=2, xyz=(" + result.X[1] + ", " + result.Y[1] + ", " + result.Z[1] + ")");
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() 4画PTZ cropNo=3, xyz=(" + result.X[2] + ", " + result.Y[2] + ", " + result.Z[2] + ")");
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCropPos() 4画PTZ cropNo=4, xyz=(" + result.X[3] + ", " + result.Y[3] + ", " + result.Z[3] + ")");
                }
            }
            return result;
        }

        #endregion

        #region [private メソッド]

        /// <summary>
        /// 64bit OSか判定する
        /// </summary>
        /// <returns>Boolean(true:64bit、false:32bit)</returns>
        private Boolean Check64bitOs()
        {
            // カレントOSがWindows NT系か調べる
            if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
            {
                // Reads the machine-level variable, not the one of the current process.
                string archtype = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine);

                // A missing variable or x86 counts as 32-bit; any other value selects the
                // Wow6432Node path.
                if (archtype == null || archtype == "x86")
                {
                    // x86なら、32bit Windows
                    return false;
                }
                else
                {
                    // それ以外なら、64bit Windows
                    return true;
                }
            }
            else
            {
                // Windows 9x系以前なら、32bit Windows
                return false;
            }
        }

        /// <summary>
        /// レジストリから取得する切り出し座標を成型する
        /// </summary>
        /// <param name="data">文字列の切り出し座標</param>
        /// <returns>切り出し座標</returns>
        private FishEyeCropPosData SplitData(string data)
        {
            FishEyeCropPosData info = new FishEyeCropPosData();
            try
            {
                // Expected form is time_type followed by x_y_z for each of four crops, so 2 + 4 ×
                // 3 = 14 fields.
                string[] strData = data.Split('_');
                info.SaveTime = DateTime.ParseExact(strData[0], DATETIME_FORMAT, null);
                info.Type = int.Parse(strData[1]);
                if (strData.Length == 14)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Each crop takes three fields: i = 0 reads fields 2, 3, 4 and i = 3 reads
                        // fields 11, 12, 13.
                        info.X[i] = double.Parse(strData[2 + (i * 3)]);
                        info.Y[i] = double.Parse(strData[3 + (i * 3)]);
                        info.Z[i] = double.Parse(strData[4 + (i * 3)]);
                    }
                }
                else
                {
                    // 切り出し座標が足りない場合
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SplitData() 切り出し座標数NG");
                    // GetRegistryCommon skips null results, so a value with the wrong field count
                    // is dropped rather than loaded with zeros.
                    info = null; //null で返す。
                }
            }
            catch (Exception ex)
            {
                // 例外は無視
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SplitData() 切り出しデータNG ex=" + ex.ToString());
                // A bad time, type or number anywhere in the string drops the whole entry.
                info = null; //null で返す。
            }
            return info;
        }

        /// <summary>
        /// レジストリへ格納する切り出し座標を成型する
        /// </summary>
        /// <param name="info">切り出し座標</param>
        /// <returns>文字列の切り出し座標</returns>
        private string JoinData(FishEyeCropPosData info)
        {
            // Writes the layout SplitData reads back: the time in DATETIME_FORMAT, then the type,
            // then three fields per crop.
            string data = string.Format("{0}_{1}", info.SaveTime.ToString(DATETIME_FORMAT), info.Type);
            for (int i = 0; i < 4; i++)
            {
                // X and Y keep fifteen decimals but Z keeps one, so a zoom of 1.24 is saved as 1.2
                // and reloads as that.
                data += String.Format("_{0}_{1}_{2}", info.X[i].ToString("F15"), info.Y[i].ToString("F15"), info.Z[i].ToString("F1"));
            }
            return data;
        }

        /// <summary>
        /// レジストリ内容を削除（格納最大数を超えているものを削除する）
        /// </summary>
        /// <param name="list">レジストリのリスト</param>
        private void CheckNumber(Dictionary<int, FishEyeCropPosData> list)
        {
            // Example: 258 entries give count 2, so the two oldest by SaveTime are removed; 256 or
            // fewer remove nothing.
            int count = list.Count - MAX_NUMBER;
            if (count > 0)
            {
                // Sorting a copy leaves the dictionary unchanged while the loop below removes keys
                // from it.
                List<KeyValuePair<int, FishEyeCropPosData>> lstDic = new List<KeyValuePair<int, FishEyeCropPosData>>(list);

                // Ascending by SaveTime, so the oldest entries come first; entries with the same
                // time have no fixed order.
                lstDic.Sort(hikaku);

                for (int i = 0; i < count; i++)
                {
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "CheckNumber() × id=" + lstDic[i].Key + ", time=" + lstDic[i].Value.SaveTime);
                    list.Remove(lstDic[i].Key);
                }
            }
        }

        /// <summary>
        /// レジストリ内容を削除（最大数を超えているものを検知するロジック）
        /// </summary>
        /// <param name="kvp1"></param>
        /// <param name="kvp2"></param>
        /// <returns></returns>
        private int hikaku(KeyValuePair<int, FishEyeCropPosData> kvp1, KeyValuePair<int, FishEyeCropPosData> kvp2)
        {
            // Orders two entries by SaveTime alone; camera ID plays no part.
            return kvp1.Value.SaveTime.CompareTo(kvp2.Value.SaveTime);
        }

        /// <summary>
        /// 引数で指定されたレジストリの内容をメモリに搭載
        /// </summary>
        /// <param name="list">レジストリのリスト</param>
        /// <param name="getType">取得元</param>
        private void GetRegistryCommon(Dictionary<int, FishEyeCropPosData> list, String getType)
        {
            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetRegistryCommon() type=" + getType);
            RegistryKey registrykey = null;
            try
            {
                // Opened read-only; a missing key gives null here.
                registrykey = Registry.CurrentUser.OpenSubKey(_SoftwarePass + getType, false);

                // Cleared before reading, so on a missing key the GetValueNames call throws, the
                // catch logs it and the list stays empty.
                list.Clear();
                String[] cropInfos = registrykey.GetValueNames();
                foreach (String info in cropInfos)
                {
                    int id;
                    // Value names that are not numbers, such as the control values, are skipped.
                    if (Int32.TryParse(info, out id) == true)
                    {
                        // Names like "01" and "1" both parse to 1; only the first one read is
                        // kept.
                        if (!list.ContainsKey(id))
                        {
                            // A value that is not a string makes this cast throw, which ends the
                            // loop and skips the trim below.
                            String str = (string)registrykey.GetValue(info);
                            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetRegistryCommon() data=" + str);

                            FishEyeCropPosData data = SplitData(str);
                            if(data != null)
                            {
                                list.Add(id, data);
                            }                            
                        }
                    }
                }
                // Cuts the loaded list to the newest 256 entries, as SetCommon does for each new
                // entry.
                CheckNumber(list);

            }
            catch (Exception ex)
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetRegistryCommon() ★ex=" + ex.ToString());
            }
            finally
            {
                // Closed on every path, including after an exception.
                if (registrykey != null) registrykey.Close();
            }
        }

        /// <summary>
        /// 引数で指定されたレジストリの内容をメモリに搭載
        /// </summary>
        /// <param name="getType">取得元</param>
        private void GetRegistryFishEyeControl(String getType)
        {
            RegistryKey registrykey = null;
            try
            {
                registrykey = Registry.CurrentUser.OpenSubKey(_SoftwarePass + getType, false);

                // Only the three control names are looked at; any that is missing leaves its field
                // as it was, 0 at first.
                String[] cropInfos = registrykey.GetValueNames();
                foreach (String info in cropInfos)
                {
                    if (info == FISHEYE_CONTROL_DISPLAY)
                    {
                        // The cast needs a DWORD value; any other kind throws, and the catch skips
                        // the remaining names.
                        _fishEyeControlDisplay = (int)registrykey.GetValue(info);
                        APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetRegistryFishEyeControl() _fishEyeControlDisplay=" + _fishEyeControlDisplay);
                    }
                        
                    else if (info == FISHEYE_CONTROL_X)
                    {
                        _fishEyeControlX = (int)registrykey.GetValue(info);
                        APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetRegistryFishEyeControl() _fishEyeControlX=" + _fishEyeControlX);
                    }
                    
                    else if (info == FISHEYE_CONTROL_Y)
                    {
                        _fishEyeControlY = (int)registrykey.GetValue(info);
                        APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetRegistryFishEyeControl() _fishEyeControlY=" + _fishEyeControlY);
                    }
                }
            }
            catch (Exception ex)
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetRegistryFishEyeControl() ★ex=" + ex.ToString());
            }
            finally
            {
                if (registrykey != null) registrykey.Close();
            }
        }

        /// <summary>
        /// 引数で指定されたメモリの内容をレジストリに搭載
        /// </summary>
        /// <param name="list">メモリのリスト</param>
        /// <param name="setType">設定先</param>
        private void SetRegistryCommon(Dictionary<int, FishEyeCropPosData> list, String setType)
        {
            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetRegistryCommon() type=" + setType);
            RegistryKey key = null;

            try
            {
                // CreateSubKey opens the key writable, creating it and any missing parents first.
                key = Registry.CurrentUser.CreateSubKey(_SoftwarePass + setType);
                foreach (KeyValuePair<int, FishEyeCropPosData> kvp in list)
                {
                    String data = JoinData(kvp.Value);
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetRegistryCommon() data=" + data);
                    // The value name is the camera ID in decimal, which GetRegistryCommon parses
                    // back with Int32.TryParse.
                    key.SetValue(kvp.Key.ToString(), data, RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetRegistryCommon() ex=" + ex.ToString());
            }
            finally
            {
                if(key != null) key.Close(); 
            }
        }

        /// <summary>
        /// 引数で指定されたメモリの内容をレジストリに搭載
        /// </summary>
        /// <param name="setType">設定先</param>
        private void SetRegistryFishEyeControl(String setType)
        {
            APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetRegistryFishEyeControl()");
            RegistryKey key = null;

            try
            {
                key = Registry.CurrentUser.CreateSubKey(_SoftwarePass + setType);
                key.SetValue(FISHEYE_CONTROL_DISPLAY, _fishEyeControlDisplay, RegistryValueKind.DWord);
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetRegistryFishEyeControl() _fishEyeControlDisplay=" + _fishEyeControlDisplay);

                // X and Y are written only when the display flag is 1; since SetRegistry deleted
                // the tree, they are then absent, and the next GetRegistry keeps the fields at
                // their in-memory values.
                if (_fishEyeControlDisplay == 1)
                {
                    key.SetValue(FISHEYE_CONTROL_X, _fishEyeControlX, RegistryValueKind.DWord);
                    key.SetValue(FISHEYE_CONTROL_Y, _fishEyeControlY, RegistryValueKind.DWord);

                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetRegistryFishEyeControl() _fishEyeControlX=" + _fishEyeControlX);
                    APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetRegistryFishEyeControl() _fishEyeControlY=" + _fishEyeControlY);
                }
            }
            catch (Exception ex)
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "SetRegistryFishEyeControl() ex=" + ex.ToString());
            }
            finally
            {
                if(key != null) key.Close(); 
            }
        }

        /// <summary>
        /// 引数で指定された切り出し座標を指定のリストに格納
        /// </summary>
        /// <param name="list">切り出し座標のリスト</param>
        /// <param name="cameraId">カメラID</param>
        /// <param name="data">切り出し座標</param>
        private void SetCommon(Dictionary<int, FishEyeCropPosData> list, int cameraId, FishEyeCropPosData data)
        {
            // Stores copies of the arrays, so later changes to the caller's arrays do not reach
            // the stored entry.
            FishEyeCropPosData tempData = new FishEyeCropPosData();
            tempData.SaveTime = data.SaveTime;
            tempData.Type = data.Type;
            tempData.X = (double[])data.X.Clone();
            tempData.Y = (double[])data.Y.Clone();
            tempData.Z = (double[])data.Z.Clone();
            // Removing then adding replaces any entry this camera had.
            if (list.ContainsKey(cameraId))
            {
                list.Remove(cameraId);
            }
            list.Add(cameraId, tempData);
            // Trimming after the add can remove the new entry itself when its SaveTime is older
            // than those of the 256 others.
            CheckNumber(list);
        }

        /// <summary>
        /// 引数で指定された切り出し座標を指定のリストから取得
        /// </summary>
        /// <param name="list">切り出し座標のリスト</param>
        /// <param name="cameraId">カメラID</param>
        /// <returns>切り出し座標</returns>
        private FishEyeCropPosData GetCommon(Dictionary<int, FishEyeCropPosData> list, int cameraId)
        {
            FishEyeCropPosData result = null;
            if (list.ContainsKey(cameraId))
            {
                // Returns a new object with copied arrays, so the caller cannot change the stored
                // entry through it.
                result = new FishEyeCropPosData();
                result.SaveTime = list[cameraId].SaveTime;
                result.Type = list[cameraId].Type;
                result.X = (double[])list[cameraId].X.Clone();
                result.Y = (double[])list[cameraId].Y.Clone();
                result.Z = (double[])list[cameraId].Z.Clone();
            }
            else
            {
                APLog.Print("FishEyeCropPosManager", APLog.LogLevel.Debug, "GetCommon() データなし");
            }
            return result;
        }

        #endregion
    }
}
