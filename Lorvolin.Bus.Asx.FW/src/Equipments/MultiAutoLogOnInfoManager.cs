/*
 * Keeps logon data in one process-wide dictionary, reached through the lazily created Instance.
 * MakeKey joins the equipment ID, stream type and child ID into one string key. Every public
 * method logs its call at Debug level before working on that key. Add overwrites, GetValue returns
 * null when absent, Search tests presence, and Delete and DeleteAll remove entries.
 */
using System.Collections.Generic;
using Lorvolin.Bus.Asx.FW.APLogLib;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// Multi Auto Logon追加情報を管理するクラス.<br />
    /// ログオン情報を管理するためのクラス.
    /// </summary>
    /// <remarks>
    /// ライブ再生のログオン情報を入れておき、マルチ画面での<br />
    /// Auto Logon情報として利用する.
    /// </remarks>
    public class MultiAutoLogOnInfoManager
    {
        /// <summary>
        /// Created lazily by Instance. The constructor is private, so Instance is the only way to
        /// obtain an object.
        /// </summary>
        private static MultiAutoLogOnInfoManager _multiAutoLogonManager;
        /// <summary>
        /// Guards only creation in Instance. Add, GetValue, Delete, DeleteAll and Search take no
        /// lock.
        /// </summary>
        private static object _syncRoot = new object();
        private Dictionary<string, object> _InfoDictionary;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        private MultiAutoLogOnInfoManager()
        {
            _InfoDictionary = new Dictionary<string, object>();
        }

        /// <summary>
        /// デストラクタ.
        /// </summary>
        ~MultiAutoLogOnInfoManager()
        {
        }

        /// <summary>
        /// インスタンスのプロパティ.
        /// </summary>
        public static MultiAutoLogOnInfoManager Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists.
                // The inner test stops two threads that both passed the outer test from creating
                // two instances.
                if (_multiAutoLogonManager == null)
                {
                    lock (_syncRoot)
                    {
                        if (_multiAutoLogonManager == null)
                        {
                            _multiAutoLogonManager = new MultiAutoLogOnInfoManager();
                        }
                    }
                }

                return _multiAutoLogonManager;
            }
        }

        /// <summary>
        /// Dictionaryに追加.
        /// </summary>
        /// <param name="equipmentId">機器ID.</param>
        /// <param name="streamType">ストリームのタイプ.</param>
        /// <param name="childId">チャネルID.</param>
        /// <param name="data">情報.</param>
        public void Add(string equipmentId, string streamType, string childId, object data)
        {
            APLog.Print("FW", APLog.LogLevel.Debug, "MultiAutoLogonInfoManager.Add()");

            string key = MakeKey(equipmentId, streamType, childId);

            // Removing first makes Add overwrite: a second Add with the same three IDs replaces
            // the stored data instead of throwing as Dictionary.Add would.
            if (_InfoDictionary.ContainsKey(key))
            {
                _InfoDictionary.Remove(key);
            }

            _InfoDictionary.Add(key, data);
        }

        /// <summary>
        /// Dictionaryから値を引く.
        /// </summary>
        /// <param name="equipmentId">機器ID.</param>
        /// <param name="streamType">ストリームのタイプ.</param>
        /// <param name="childId">チャネルID.</param>
        /// <returns>ログオン情報.</returns>
        public object GetValue(string equipmentId, string streamType, string childId)
        {
            APLog.Print("FW", APLog.LogLevel.Debug, "MultiAutoLogonInfoManager.GetValue()");

            string key = MakeKey(equipmentId, streamType, childId);

            object obj = null;

            // TryGetValue leaves obj null for a missing key. A null result can therefore mean no
            // entry or stored null data; Search tells the two apart.
            _InfoDictionary.TryGetValue(key, out obj);

            return obj;
        }

        /// <summary>Dictionaryから値を削除(Single監視用).</summary>
        /// <param name="equipmentId">機器ID.</param>
        /// <param name="streamType">ストリームのタイプ.</param>
        /// <param name="childId">チャネルID.</param>
        public void Delete(string equipmentId, string streamType, string childId)
        {
            APLog.Print("FW", APLog.LogLevel.Debug, "MultiAutoLogonInfoManager.Delete()");

            string key = MakeKey(equipmentId, streamType, childId);

            // Deleting a key that is not present does nothing.
            if (_InfoDictionary.ContainsKey(key))
            {
                _InfoDictionary.Remove(key);
            }
        }

        /// <summary>
        /// Dictionaryの値を全削除.
        /// </summary>
        public void DeleteAll()
        {
            APLog.Print("FW", APLog.LogLevel.Debug, "MultiAutoLogonInfoManager.DeleteAll()");

            if (_InfoDictionary.Count > 0)
            {
                _InfoDictionary.Clear();
            }

        }

        /// <summary>Dictionaryに該当keyがあるか.</summary>
        /// <param name="equipmentId">機器ID.</param>
        /// <param name="streamType">ストリームのタイプ.</param>
        /// <param name="childId">チャネルID.</param>
        /// <returns>True:keyあり<br />False:keyなし</returns>
        public bool Search(string equipmentId, string streamType, string childId)
        {
            APLog.Print("FW", APLog.LogLevel.Debug, "MultiAutoLogonInfoManager.Search()");

            string key = MakeKey(equipmentId, streamType, childId);
            if (_InfoDictionary.ContainsKey(key))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// キー情報作成.
        /// </summary>
        /// <param name="equipmentId">機器ID.</param>
        /// <param name="streamType">ストリームのタイプ.</param>
        /// <param name="childId">チャネルID.</param>
        /// <returns>キー名.</returns>
        private string MakeKey(string equipmentId, string streamType, string childId)
        {
            // Joins the parts with underscores: ("10", "Live", "2") gives "10_Live_2", and a null
            // part becomes empty, as in "_Live_2". Because the separator can occur inside a part,
            // ("a_b", "c", "d") and ("a", "b_c", "d") both give "a_b_c_d" and share one entry.
            return string.Format("{0}_{1}_{2}", equipmentId, streamType, childId);
        }
    }
}
