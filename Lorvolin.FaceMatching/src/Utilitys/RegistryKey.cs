/*
 * Builds an in-memory copy of one registry key from an XML element. Load reads the root type and
 * subkey, opens the key read-only, and fills separate int, string and binary maps, taking each
 * value from the registry when asked and present, and otherwise from the XML default. Callers then
 * read values by name, change int values within the XML max and min bounds, and call Save to write
 * every held value back under the same root and subkey. Load must run first, because the maps
 * start empty and Save needs the type and subkey it sets.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// レジストリ操作ユーティリティのKeyクラスです。
    /// </summary>
    public class RegistryKey
    {
        /// <summary>
        /// ルートキーのタイプを格納する変数です。
        /// </summary>
        private string _type = "";

        /// <summary>
        /// サブキーを格納する変数です。
        /// </summary>
        private string _subkey = "";

        /// <summary>
        /// 値の最大値を格納する変数です。
        /// </summary>
        private Dictionary<string, int> _maxValue = new Dictionary<string, int>();

        /// <summary>
        /// 値の最小値を格納する変数です。
        /// </summary>
        private Dictionary<string, int> _minValue = new Dictionary<string, int>();

        /// <summary>
        /// 値の設定可/不可を格納する変数です。
        /// </summary>
        private Dictionary<string, string> _checkValue = new Dictionary<string, string>();

        /// <summary>
        /// int型の値を格納するマップです。
        /// </summary>
        private Dictionary<string, int> _dictionaryInt = new Dictionary<string, int>();

        /// <summary>
        /// string型の値を格納するマップです。
        /// </summary>
        private Dictionary<string, string> _dictionaryString = new Dictionary<string, string>();

        /// <summary>
        /// byte[]型の値を格納するマップです。
        /// </summary>
        private Dictionary<string, byte[]> _dictionaryBinary = new Dictionary<string, byte[]>();

        /// <summary>
        /// 与えられたXMLノードの情報を基にレジストリキーの読み込みを行います。
        /// </summary>
        /// <param name="navigableKey">XMLファイルのノード</param>
        /// <param name="getRegistryFlag">レジストリから値を取得するかどうか</param>
        public void Load(IXPathNavigable navigableKey, bool getRegistryFlag)
        {
            if (navigableKey == null)
            {
                throw new ArgumentNullException("navigableKey");
            }

            // The cast needs an XmlElement; any other IXPathNavigable throws InvalidCastException
            // here.
            System.Xml.XmlElement elemKey = (System.Xml.XmlElement)navigableKey;
            _type = elemKey.GetAttribute("type");
            // GetAttribute returns an empty string for a missing attribute, so a missing type and
            // an empty type are both rejected.
            if (string.IsNullOrEmpty(_type))
            {
                throw new ArgumentNullException("type");
            }

            // On a 64-bit OS only subkey64 is read, and otherwise only subkey, so the XML must
            // supply the attribute that matches the running OS or Load throws.
            var pc64Flag = CommonUtil.Check64bitOs();
            if (pc64Flag)
            {
                _subkey = elemKey.GetAttribute("subkey64");
            }
            else
            {
                _subkey = elemKey.GetAttribute("subkey");
            }
            if (string.IsNullOrEmpty(_subkey))
            {
                throw new ArgumentNullException("subkey");
            }

            Microsoft.Win32.RegistryKey regKey = null;
            // ConfirmRegKey yields null both for an unknown type code and for a subkey that does
            // not exist yet.
            ConfirmRegKey(out regKey);
            if (regKey == null)
            {
                // With no key to read, registry reading is forced off so every value comes from
                // the XML defaults.
                DataSetting(elemKey, regKey, false);
            }
            else
            {
                DataSetting(elemKey, regKey, getRegistryFlag);
                // The key is only read here, so it is closed once the values are copied; Save
                // opens its own writable key.
                regKey.Close();
            }
        }

        /// <summary>
        /// int型の値を取得します。
        /// </summary>
        /// <param name="key">値の名前</param>
        /// <returns>値</returns>
        public int GetIntValue(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // Only names loaded from int_value elements are found here; a string or binary value
            // name also throws.
            if (_dictionaryInt.ContainsKey(key))
            {
                return _dictionaryInt[key];
            }
            else
            {
                throw new ArgumentException("設定ファイルに存在しないKEYが指定されました。");
            }
        }

        /// <summary>
        /// int型の値を設定します。
        /// </summary>
        /// <param name="key">値の名前</param>
        /// <param name="value">値</param>
        public void SetIntValue(string key, int value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // New names cannot be added; only int values that Load created can be changed.
            if (!_dictionaryInt.ContainsKey(key))
            {
                throw new ArgumentException("設定ファイルに存在しないKEYが指定されました。");
            }

            // Both bounds are inclusive and each is optional: with max 10 and min 1, the value 10
            // is stored, while 11 or 0 throws and keeps the old value.
            bool rangeFlag = true;

            // 最大値のチェック
            if (_maxValue.ContainsKey(key))
            {
                int max = _maxValue[key];
                if (max < value)
                {
                    rangeFlag = false;
                }
            }

            // 最小値のチェック
            if (_minValue.ContainsKey(key))
            {
                int min = _minValue[key];
                if (value < min)
                {
                    rangeFlag = false;
                }
            }

            if (rangeFlag)
            {
                // The change lives only in memory until Save writes it to the registry.
                _dictionaryInt[key] = value;
            }
            else
            {
                throw new ArgumentException("範囲外の値が指定されました。");
            }
        }

        /// <summary>
        /// string型の値を取得します。
        /// </summary>
        /// <param name="key">値の名前</param>
        /// <returns>値</returns>
        public string GetStringValue(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // Only names loaded from string_value elements are found here.
            if (_dictionaryString.ContainsKey(key))
            {
                return _dictionaryString[key];
            }
            else
            {
                throw new ArgumentException("設定ファイルに存在しないKEYが指定されました。");
            }
        }

        /// <summary>
        /// XMLノードとレジストリから値を読み込みます。
        /// </summary>
        /// <param name="elemKey">XMLのノード</param>
        /// <param name="regKey">レジストリキー</param>
        /// <param name="registryFlag">レジストリValueを取り込む</param>
        private void DataSetting(System.Xml.XmlElement elemKey, Microsoft.Win32.RegistryKey regKey, bool registryFlag)
        {
            // Int情報の登録
            System.Xml.XmlNodeList elemlistInt = elemKey.GetElementsByTagName("int_value");
            // Each int_value element adds one entry through Dictionary.Add, so a repeated name
            // throws ArgumentException. The maps are never cleared, so a second Load on the same
            // instance also throws for the first name.
            for (int i = 0; i < elemlistInt.Count; i++)
            {
                System.Xml.XmlElement elemInt = (System.Xml.XmlElement)elemlistInt.Item(i);
                string intName = elemInt.GetAttribute("name");
                object registryObj = null;

                // レジストリから値取得
                if (registryFlag)
                {
                    // Convert.ToInt32 accepts a DWORD value directly and parses a string value; a
                    // string that is not a number throws FormatException.
                    registryObj = regKey.GetValue(intName);
                    if (registryObj != null)
                    {
                        _dictionaryInt.Add(intName, Convert.ToInt32(registryObj));
                    }
                }

                // The && binds tighter than ||, so this reads (registryFlag && registryObj ==
                // null) || !registryFlag: the XML default is used when the registry was not read
                // or had no value with this name.
                if (registryFlag && registryObj == null || !registryFlag)
                {
                    // XMLファイルから値取得
                    string intValue = elemInt.GetAttribute("value");
                    // A missing or non-numeric value attribute makes Int32.Parse throw, which ends
                    // Load part way through.
                    _dictionaryInt.Add(intName, Int32.Parse(intValue));
                }

                // 最大値が指定されている場合
                string maxValue = elemInt.GetAttribute("max");
                if (!string.IsNullOrEmpty(maxValue))
                {
                    int max = 0;
                    // A max that does not parse is skipped without error, so that side of the
                    // range stays unbounded.
                    if (Int32.TryParse(maxValue, out max))
                    {
                        this._maxValue.Add(intName, max);
                    }
                }

                // 最小値が指定されている場合
                string minValue = elemInt.GetAttribute("min");
                if (!string.IsNullOrEmpty(minValue))
                {
                    int min = 0;
                    // Same rule as max: an unparsable min leaves the lower side unbounded.
                    if (Int32.TryParse(minValue, out min))
                    {
                        this._minValue.Add(intName, min);
                    }
                }
            }

            // String情報の登録
            System.Xml.XmlNodeList elemListString = elemKey.GetElementsByTagName("string_value");
            for (int i = 0; i < elemListString.Count; i++)
            {
                System.Xml.XmlElement elemString = (System.Xml.XmlElement)elemListString.Item(i);
                string stringName = elemString.GetAttribute("name");

                object registryObj = null;

                if (registryFlag)
                {
                    // Any registry value type is accepted here and stored as its ToString text.
                    registryObj = regKey.GetValue(stringName);
                    if (registryObj != null)
                    {
                        _dictionaryString.Add(stringName, registryObj.ToString());
                    }
                }

                // registryObj is still null when the registry was not read, so this single test
                // covers both fallback cases that the int loop spells out.
                if (registryObj == null)
                {
                    string stringValue = elemString.GetAttribute("value");
                    _dictionaryString.Add(stringName, stringValue);    
                }

                string chackFlag = elemString.GetAttribute("check");
                // A non-empty check attribute is kept in _checkValue under the value's name; a
                // repeated name throws from Dictionary.Add.
                if (chackFlag.Length != 0 )
                {
                    _checkValue.Add(stringName, chackFlag.ToString());
                }
            }

            // バイナリ情報の登録
            System.Xml.XmlNodeList elemListBinary = elemKey.GetElementsByTagName("binary_value");
            for (int i = 0; i < elemListBinary.Count; i++)
            {
                System.Xml.XmlElement elemString = (System.Xml.XmlElement)elemListBinary.Item(i);
                string binaryName = elemString.GetAttribute("name");
                object registryObj = null;

                // レジストリから値取得
                if (registryFlag)
                {
                    registryObj = regKey.GetValue(binaryName);
                    if (registryObj != null)
                    {
                        // The cast needs a REG_BINARY value; a registry value of another type
                        // under this name throws InvalidCastException.
                        _dictionaryBinary.Add(binaryName, (byte[])registryObj);
                    }
                }

                if (registryFlag && registryObj == null || !registryFlag)
                {
                    // XMLファイルから値取得
                    string binaryValue = elemString.GetAttribute("value");

                    // byte型行列の設定
                    string[] strValues = binaryValue.Split(',');
                    byte[] byteValue = new byte[strValues.Length];
                    for (int n = 0; n < strValues.Length; n++)
                    {
                        // The attribute is a comma-separated list of decimal bytes, for example
                        // "1,2,255" gives {1, 2, 255}. An empty attribute splits into one empty
                        // item and throws, and a number above 255 throws OverflowException.
                        byteValue[n] = byte.Parse(strValues[n]);
                    }

                    _dictionaryBinary.Add(binaryName,  byteValue);
                }
            }
        }

        /// <summary>
        /// ルートキーをチェックして、レジストリにキーがあるかどうかを確認して
        /// キーオブジェクトを取得します。
        /// </summary>
        /// <param name="regKey">レジスト入るキーのサブキー</param>
        private void ConfirmRegKey(out Microsoft.Win32.RegistryKey regKey)
        {
            // Type codes are compared case-sensitively, and only these five are known; any other
            // code returns null.
            if (_type == "HKCU")
            {
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_subkey);
            }
            else if (_type == "HKLM")
            {
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_subkey);
            }
            else if (_type == "HKCR")
            {
                regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(_subkey);
            }
            else if (_type == "HKUS")
            {
                regKey = Microsoft.Win32.Registry.Users.OpenSubKey(_subkey);
            }
            else if (_type == "HKCF")
            {
                regKey = Microsoft.Win32.Registry.CurrentConfig.OpenSubKey(_subkey);
            }
            else
            {
                regKey = null;
            }
        }

        /// <summary>
        /// 保持している値をレジストリに設定します。
        /// </summary>
        public void Save()
        {
            // ルートキーを確認して、キーオブジェクトを作成します。
            Microsoft.Win32.RegistryKey regKey = null;
            if (_type == "HKCU")
            {
                // CreateSubKey opens the key for writing and creates it when it is missing, so
                // Save also works after Load fell back to XML defaults.
                regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_subkey);
            }
            else if (_type == "HKLM")
            {
                regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(_subkey);
            }
            else if (_type == "HKCR")
            {
                regKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(_subkey);
            }
            else if (_type == "HKUS")
            {
                regKey = Microsoft.Win32.Registry.Users.CreateSubKey(_subkey);
            }
            else if (_type == "HKCF")
            {
                regKey = Microsoft.Win32.Registry.CurrentConfig.CreateSubKey(_subkey);
            }

            // This branch runs for an unknown type code, and then no value is written.
            if (regKey == null)
            {
                throw new ArgumentNullException("regKey");
            }

            // 整数値の登録
            Dictionary<string, int>.Enumerator dicEnumInt = _dictionaryInt.GetEnumerator();
            // Every held value is written, unchanged XML defaults included, so after Save the
            // registry holds every name listed in the XML.
            while (dicEnumInt.MoveNext())
            {
                string intName = dicEnumInt.Current.Key;
                int intValue = dicEnumInt.Current.Value;

                // SetValue infers the registry type from the .NET type: int is written as DWORD,
                // string as REG_SZ, and byte[] as REG_BINARY.
                regKey.SetValue(intName, intValue);
            }

            // 文字列の登録
            Dictionary<string, string>.Enumerator dicEnumString = _dictionaryString.GetEnumerator();
            while (dicEnumString.MoveNext())
            {
                string stringName = dicEnumString.Current.Key;
                string stringValue = dicEnumString.Current.Value;

                regKey.SetValue(stringName, stringValue);
            }

            // バイナリの登録
            Dictionary<string, byte[]>.Enumerator dicEnumBinary = _dictionaryBinary.GetEnumerator();
            while (dicEnumBinary.MoveNext())
            {
                string binaryName = dicEnumBinary.Current.Key;
                byte[] bytenValue = dicEnumBinary.Current.Value;

                regKey.SetValue(binaryName, bytenValue);
            }
        }
    }
}
