/*
 * Decides per host whether a request's query string is encrypted and its response decrypted. The
 * set of such hosts lives in a named memory-mapped file that several processes share under a named
 * mutex. The shared block holds one binary-serialized Hashtable keyed by host:
 * InitializeUidAndAs60Err writes an empty one when the block is all zeros, UidCtl adds a host
 * through AddUidAndAs60Err when a response reports AS60_ERR "98", and IsEnCrypt looks the host up.
 * GetUri rewrites a URL into the ASPECIAL form and records that in _current_encrypt, which
 * DecodResponse reads to choose decryption, so GetUri has to run before DecodResponse for the same
 * exchange. The mapping and mutex must already exist, since only OpenExisting is called.
 */
using System;
using System.Collections;
using System.IO.MemoryMappedFiles;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Lorvolin.Bus.Asx.FW.APLogLib;
using Lorvolin.Bus.Asx.FW.Common;
using System.Text.RegularExpressions;

namespace Lorvolin.Bus.Asx.FW.CgiLib
{
    /// <summary>
    /// セキュリティクラス
    /// </summary>
    public class HsSecurity
    {
        #region =================================================== Property

        /// <summary>
        /// AS60エラー
        /// </summary>
        public string AS60ERR
        {
            get { return _as60err; }
            set { _as60err = value; }
        }
        /// <summary>
        /// 暗号化モード
        /// </summary>
        public string CryptMode
        {
            get { return _crypt_mode; }
            set { _crypt_mode = value; }
        }

        #endregion
        #region =================================================== 定数

        /// <summary>
        /// 暗号化文字リテラル
        /// </summary>
        private const string ASPECIAL = "?ASPECIAL=";

        /// <summary>
        /// AS60エラー文字リテラル
        /// </summary>
        private const string AS60_ERR = "AS60_ERR=";

        /// <summary>
        /// AS60定数：99
        /// </summary>
        public const string AS60_ERR_99 = "\"99\"";

        /// <summary>
        /// AS60定数：98
        /// </summary>
        private const string AS60_ERR_98 = "\"98\"";

        /// <summary>
        /// HS_MODEの有効化値(ON) [public]
        /// </summary>
        public const string HSMOD_ON = "1";

        /// <summary>
        /// HS_MODEの有効化値(OFF)
        /// </summary>
        private const string HSMOD_OFF = "0";

        /// <summary>
        /// HS_MODEのキー文字
        /// </summary>
        public const string HSMOD = "HSMode";

        /// <summary>
        /// システム起動中
        /// </summary>
        private const string CRYPT_MODE_START = "0";

        /// <summary>
        /// ログイン中
        /// </summary>
        private const string CRYPT_MODE_LOGIN = "1";

        /// <summary>
        /// システムの情報取得要求中
        /// </summary>
        private const string CRYPT_MODE_STATUS = "2";

        /// <summary>暗号化なしモード</summary>
        public const string CRYPT_MODE_HTTP_DL = "3";

        /// <summary>共有メモリ名</summary>
        public const string MMF_NAME = "ASM200D9A0C118099C4586B891F1359C3699C1";

        /// <summary>ミューテックス名</summary>
        public const string MUTEX_NAME = "MUTEXD9A0C118099C4586B891F1359C3699C1";


        #endregion
        #region =================================================== フィールド

        /// <summary>
        /// AS60エラー情報
        /// </summary>
        private string _as60err = "\"99\"";

        /// <summary>暗号化モード</summary>
        private string _crypt_mode = "";

        /// <summary>現在の暗号化状態</summary>
        private bool _current_encrypt = false;

        #endregion
        #region =================================================== [public]メソッド

        /// <summary>
        /// 共有メモリを初期化する
        /// </summary>
        public void InitializeUidAndAs60Err()
        {
            MemoryMappedViewStream mmvs = null;
            try
            {
                MemoryMappedFile mmf =
                    MemoryMappedFile.OpenExisting(MMF_NAME);
                mmvs = mmf.CreateViewStream();
                mmvs.Position = 0;
                // Scans the whole view; any nonzero byte means a table was already serialized
                // there, so the method returns without touching it.
                for (int i = 0; i < mmvs.Capacity; i++)
                {
                    if (0 != mmvs.ReadByte())
                    {
                        return;
                    }
                }
                // Rewinds because the scan left the position at the end, and every reader
                // deserializes from offset 0.
                mmvs.Position = 0;

                // 新規のとき初期化
                BinaryFormatter formatter = new BinaryFormatter();
                Hashtable ht = Hashtable.Synchronized(new Hashtable());
                formatter.Serialize(mmvs, ht);
                APLog.Print("HsSecurity", APLog.LogLevel.Debug,
                    "InitializeUidAndAs60Err " +
                    "共有メモリを初期化しました。");
            }
            catch (Exception e)
            {
                APLog.Print("HsSecurity", APLog.LogLevel.Debug,
                    "InitializeUidAndAs60Err " +
                            "例外: " + e.Message);
                // Rethrows after logging, so a missing mapping still reaches the caller.
                throw;
            }
        }
        /// <summary>
        /// 本装置Ipにアクセスする場合はそのままのURLを返す
        /// 外部Ipにアクセスする場合特別な形式に変換されたURLを返す
        /// （認証エラー時のリダイレクトURLとして使用する）
        /// </summary>
        /// <param name="strUri"></param>
        /// <returns></returns>
        public Uri GetUri(string strUri)
        {
            // Cleared on every call so that DecodResponse only decrypts the response to a URL that
            // this call actually rewrote.
            _current_encrypt = false;
            Uri specialUri = new Uri(strUri);
            // Encrypts when the host is already in the shared table, or in mode "1"
            // (CRYPT_MODE_LOGIN) once the AS60 error holds "98".
            if (IsEnCrypt(specialUri.Host) ||
                (("1" == _crypt_mode) && (AS60_ERR_98 == _as60err)))
            {
                //クエリ文字列の取得
                string query = specialUri.Query;
                // Uri.Query keeps its leading '?', which is removed so only the parameters reach
                // the encoder; unlike GetParamUri, an empty query is still encoded here.
                query = query.TrimStart('?');
                query = TripleDESCrypt.Encode(query);
                string uri = specialUri.Scheme;
                uri += "://";
                uri += specialUri.Host;
                uri += ":" + specialUri.Port.ToString();
                uri += specialUri.AbsolutePath;
                uri += ASPECIAL;
                uri += query;
                uri += specialUri.Fragment;

                specialUri = new Uri(uri);
                _current_encrypt = true;
                APLog.Print("HsSecurity", APLog.LogLevel.Debug, "GetUri " +
                    "暗号化有");
            }
            return specialUri;
        }
        /// <summary>
        /// 本装置Ipにアクセスする場合はそのままのURLを返す
        /// 外部Ipにアクセスする場合特別な形式に変換されたURLを返す
        /// （認証エラー時のリダイレクトURLとして使用する）
        /// </summary>
        /// <param name="strUri"></param>
        /// <returns></returns>
        public string GetParamUri(string strUri)
        {
            Uri specialUri = new Uri(strUri);
            // Only the shared-table lookup decides here; the mode "1"/"98" rule from GetUri does
            // not apply and _current_encrypt is left unchanged.
            if (IsEnCrypt(specialUri.Host))
            {
                //クエリ文字列の取得
                string query = specialUri.Query;
                query = query.TrimStart('?');
                // With no parameters there is nothing to encode, so the original string is
                // returned unchanged.
                if (!String.IsNullOrEmpty(query))
                {
                    query = TripleDESCrypt.Encode(query);
                    string uri = specialUri.Scheme;
                    uri += "://";
                    uri += specialUri.Host;
                    uri += ":" + specialUri.Port;
                    uri += specialUri.AbsolutePath;
                    uri += ASPECIAL;
                    uri += query;
                    uri += specialUri.Fragment;
                    return uri;
                }
            }
            return strUri;
        }
        /// <summary>
        /// 必要であれは復号化する
        /// </summary>
        /// <param name="aryResBody"></param>
        /// <returns></returns>
        public string DecodResponse(byte[] aryResBody, string host, System.Text.Encoding codePage)
        {
            if (null == aryResBody || 0 == aryResBody.Length)
            {
                return "";
            }
            // Mode "3" (CRYPT_MODE_HTTP_DL) yields an empty string for any body.
            if ("3" == _crypt_mode)
            {
                return "";
            }

            int iStart = 0;
            // A leading UTF-8 byte order mark EF BB BF is skipped for plain decoding, and a body
            // that is only the mark counts as empty.
            if (aryResBody.Length >= 3)
            {
                if (aryResBody[0] == 0xEF && aryResBody[1] == 0xBB && aryResBody[2] == 0xBF)
                {
                    if (aryResBody.Length == 3)
                    {
                        return "";
                    }
                    iStart = 3;
                }
            }

            // Hosts not in the shared table are decoded as plain text from iStart. In modes "0"
            // and "2" IsEnCrypt always returns false, so those modes take this path too.
            if (!IsEnCrypt(host))
            {
                return codePage.GetString(aryResBody, iStart, aryResBody.Length - iStart);
            }
            //暗号化されているならば復号化する
            if (_current_encrypt)
            {
                APLog.Print("HsSecurity", APLog.LogLevel.Debug,
                    "DecodResponse " + "復号化有");
                return TripleDESCrypt.Decode(aryResBody);
            }
            // The host is registered but the last request was not rewritten, so the body is read
            // as plain text.
            return codePage.GetString(aryResBody, iStart, aryResBody.Length - iStart);
        }
        /// <summary>
        /// AS60エラーとUIDの管理
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="sResBody"></param>
        public void UidCtl(Uri prefix, string sResBody)
        {
            // Only mode "0" (CRYPT_MODE_START) tracks the error; every other mode returns at once.
            if ("0" == _crypt_mode)
            {
                int index = sResBody.IndexOf(AS60_ERR);
                // A marker at position 0 is treated like no marker, so it must follow some other
                // text.
                if (0 >= index)
                {
                    return;
                }
                string str = sResBody.Substring(index);

                // tmp[1] is the text after the first '='; for example, a body x;AS60_ERR="98";
                // gives tmp[1] = "98"; which starts with the quoted "98".
                string[] tmp = str.Split('=');
                if (2 > tmp.Length)
                {
                    return;
                }

                if (tmp[1].Trim().StartsWith(AS60_ERR_98))
                {
                    _as60err = AS60_ERR_98;
                }

                // _as60err is never reset here, so once it holds "98", any later body with an
                // AS60_ERR marker also registers its host.
                if (AS60_ERR_98 != _as60err)
                {
                    return;
                }

                // The host is the key, and the value stored is always "98" at this point.
                AddUidAndAs60Err(prefix.Host, _as60err);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// パスワードの形式をチェックする
        /// </summary>
        /// <param name="sPassword"></param>
        /// <returns></returns>
        public static bool IsPassword(string sPassword)
        {
            if (String.IsNullOrEmpty(sPassword))
            {
                return false;
            }
            // Length must be 8 to 32 characters inclusive.
            if ((8 > sPassword.Length) || (sPassword.Length > 32))
            {
                return false;
            }

            bool bSmall = Regex.IsMatch(sPassword, "[a-z]");
            bool bLarge = Regex.IsMatch(sPassword, "[A-Z]");
            bool bNum = Regex.IsMatch(sPassword, "[0-9]");
            // Any character outside ASCII letters and digits, such as a space or '!', rejects the
            // password.
            bool bSymbol = Regex.IsMatch(sPassword, "[^A-Za-z0-9]");

            // Needs at least one of each class: "Abcdefg1" passes, while "abcdefg1" lacks an
            // uppercase letter and fails.
            if ((bSmall && bLarge && bNum) && !bSymbol)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region =================================================== [private,protected]メソッド

        /// <summary>
        /// UIDを追加する
        /// </summary>
        /// <param name="host"></param>
        /// <param name="as60err"></param>
        private void AddUidAndAs60Err(string host, string as60err)
        {
            MemoryMappedViewStream mmvs = null;
            Mutex mut = null;
            try
            {
                // The named mutex serializes this read-modify-write of the table across processes,
                // and IsEnCrypt takes the same lock.
                mut = Mutex.OpenExisting(MUTEX_NAME);
                mut.WaitOne();

                MemoryMappedFile mmf =
                    MemoryMappedFile.OpenExisting(
                    MMF_NAME, MemoryMappedFileRights.FullControl);
                mmvs = mmf.CreateViewStream();
                BinaryFormatter formatter = new BinaryFormatter();
                // Reads the table from offset 0, where InitializeUidAndAs60Err or an earlier write
                // left it.
                Hashtable ht =
                    (Hashtable)formatter.Deserialize(mmvs);

                // A host that is already present keeps its first value, and the block is not
                // rewritten.
                if (!ht.Contains(host))
                {
                    ht.Add(host, as60err);
                    APLog.Print("HsSecurity", APLog.LogLevel.Debug,
                        "AddUidAndAs60Err " +
                        "追加 IP=[" + host + "] " +
                        "AS60_ERR=[" + as60err + "]");

                    mmvs.Position = 0;
                    // The whole view is zeroed before writing, so no bytes from a longer previous
                    // serialization remain past the end of the new one.
                    for (int i = 0; i < mmvs.Capacity; i++)
                    {
                        mmvs.WriteByte(0);
                    }
                    mmvs.Position = 0;
                    formatter.Serialize(mmvs, ht);
                }
            }
            catch (Exception e)
            {
                APLog.Print("HsSecurity", APLog.LogLevel.Debug,
                    "AddUidAndAs60Err " +
                    "例外: " + e.Message);
                throw;
            }
            finally
            {
                // Closes the view and releases the lock on every path, including after a rethrown
                // exception. If opening the mutex failed, mut stays null and nothing is released.
                if (null != mmvs)
                {
                    mmvs.Close();
                }
                if (null != mut)
                {
                    mut.ReleaseMutex();
                }
            }
        }
        /// <summary>
        /// 暗号化する必要があるか調べる
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public bool IsEnCrypt(string host)
        {
            // Modes "0" and "2" never encrypt; they return before any lock is taken or the shared
            // memory is read.
            if ("0" == _crypt_mode)
            {
                return false;
            }
            if ("2" == _crypt_mode)
            {
                return false;
            }

            Mutex mut = null;
            MemoryMappedViewStream mmvs = null;
            try
            {
                mut = Mutex.OpenExisting(MUTEX_NAME);
                mut.WaitOne();

                MemoryMappedFile mmf =
                    MemoryMappedFile.OpenExisting(
                    MMF_NAME, MemoryMappedFileRights.FullControl);
                mmvs = mmf.CreateViewStream();
                BinaryFormatter formatter = new BinaryFormatter();
                Hashtable ht =
                    (Hashtable)formatter.Deserialize(mmvs);
                // Membership of the host key is the whole test; the stored value is not checked.
                if (ht.Contains(host))
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                APLog.Print("HsSecurity", APLog.LogLevel.Debug,
                    "IsEnCrypt " +
                    "例外: " + e.Message);
                throw;
            }
            finally
            {
                // The finally block still runs after a return inside try, so the view is closed
                // and the lock released.
                if (null != mmvs)
                {
                    mmvs.Close();
                }
                if (null != mut)
                {
                    mut.ReleaseMutex();
                }
            }
        }
        #endregion
    }
}
