/*
 * Holds the values of one registry key in memory, split into int, string and binary dictionaries.
 * Load reads an XML element that names the hive, the subkey and each value with its default and
 * optional min, max or regex check. It fills the dictionaries from the registry when the key
 * exists and the flag asks for it, and otherwise from the XML defaults. The Get and Set methods
 * work only on names loaded this way, and Set enforces the range or pattern. Save writes every
 * held value back under the same hive and subkey, creating the key if needed. Load must run first,
 * because the dictionaries start empty and the hive is blank.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;

namespace Lorvolin.Bus.Asx.FW.RegistryLib
{
	/// <summary>
	/// レジストリクラス
	/// </summary>
	public class RegistryKey
	{
		#region メンバ変数

		/// <summary>int型の値を格納するディクショナリ</summary>
		private Dictionary<string, int> _dictionaryInt;
		/// <summary>string型の値を格納するディクショナリ</summary>
		private Dictionary<string, string> _dictionaryString;
		/// <summary>binary型の値を格納するディクショナリ</summary>
		private Dictionary<string, byte[]> _dictionaryBinary;
		/// <summary>レジストリエレメント</summary>
		private string _type;
		/// <summary>サブキー</summary>
		private string _subkey;
		/// <summary>maxの値を格納するディクショナリ</summary>
		private Dictionary<string, int> _maxValue;
		/// <summary>minの値を格納するディクショナリ</summary>
		private Dictionary<string, int> _minValue;
		/// <summary>値チェックのための文字列を格納するディクショナリ</summary>
		private Dictionary<string, string> _checkValue;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Every dictionary starts empty and the hive and subkey start blank, so until Load has run
		/// each Get or Set call throws ArgumentException and Save throws ArgumentNullException.
		/// </summary>
		public RegistryKey()
		{
			//int型の値を格納するディクショナリの作成
			this._dictionaryInt = new Dictionary<string, int>();

			//string型の値を格納するディクショナリの作成
			this._dictionaryString = new Dictionary<string, string>();

			//binary型の値を格納するディクショナリの作成
			this._dictionaryBinary = new Dictionary<string, byte[]>();

			//レジストリエレメントの初期化
			this._type = "";

			//サブキーの初期化
			this._subkey = "";

			//	maxの値を格納するディクショナリの作成
			this._maxValue = new Dictionary<string, int>();

			//	minの値を格納するディクショナリの作成
			this._minValue = new Dictionary<string, int>();

			//チェック用文字列を格納するディクショナリの作成
			this._checkValue = new Dictionary<string, string>();
		}
		#endregion

		#region publicメソッド
		/// <summary>
		/// バイナリ値を取得
		/// </summary>
		public byte[] GetBinaryValue(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			//キーの存在確認
			if (this._dictionaryBinary.ContainsKey(key))
			{
				// Returns the held array itself, not a copy, so changes the caller makes to it
				// reach what Save writes.
				return this._dictionaryBinary[key];
			}
			else
			{
				throw new ArgumentException("設定ファイルに存在しないKEYが指定されました。");
			}
		}

		/// <summary>
		/// バイナリ値の設定
		/// </summary>
		public void SetBinaryValue( string key, byte[] value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			//キーの存在確認
			if (this._dictionaryBinary.ContainsKey(key))
			{
				this._dictionaryBinary[key] = value;
			}
			else
			{
				// Set methods never add a name; only names declared in the loaded XML can be
				// changed.
				throw new ArgumentException("設定ファイルに存在しないKEYが指定されました。");
			}
		}
		
		/// <summary>
		/// 数値を取得
		/// </summary>
		public int GetIntValue(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			//キーの存在確認
			if (this._dictionaryInt.ContainsKey(key))
			{
				return this._dictionaryInt[key];
			}
			else
			{
				throw new ArgumentException("設定ファイルに存在しないKEYが指定されました。");
			}
		}

		/// <summary>
		/// 数値の設定
		/// </summary>
		public void SetIntValue( string key, int value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			//キーの存在確認
			if (!this._dictionaryInt.ContainsKey(key))
			{
				throw new ArgumentException("設定ファイルに存在しないKEYが指定されました。");
			}
			//	データ範囲チェック
			bool _euDiskCheck = true;
			// Bounds are inclusive and each one is optional: with max 10 and min 1, the values 10
			// and 1 are stored while 11 or 0 throw. A name with no parsable min or max attribute
			// accepts any int.
			if (this._maxValue.ContainsKey(key))
			{
				int maxValue = this._maxValue[key];
				if (maxValue < value)
				{
					_euDiskCheck = false;
				}
			}
			if (this._minValue.ContainsKey(key))
			{
				int minValue = this._minValue[key];
				if (value < minValue)
				{
					_euDiskCheck = false;
				}
			}
			//	データ範囲内なら
			if (_euDiskCheck)
			{
				this._dictionaryInt[key] = value;
			}
			else
			{
				throw new ArgumentException("範囲外の値が指定されました。");
			}
		}

		/// <summary>
		/// 文字列を取得
		/// </summary>
		public string GetStringValue(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			//キーの存在確認
			if (this._dictionaryString.ContainsKey(key))
			{
				return this._dictionaryString[key];
			}
			else
			{
				throw new ArgumentException("設定ファイルに存在しないKEYが指定されました。");
			}
		}

		/// <summary>
		/// 文字列の設定
		/// </summary>
		public void SetStringValue(string key, string value)
		{
			// Unlike the other accessors, this one rejects an empty key as well as a null one, and
			// it throws ArgumentException rather than ArgumentNullException.
			if (String.IsNullOrEmpty(key))
			{
				throw new ArgumentException("パラメータkeyに設定された値が無効です。");
			}

			//正規表現チェック
			string checkString = "";
			if (this._checkValue.ContainsKey(key))
			{
				checkString = this._checkValue[key];
			}

			// When the XML gave a check pattern, the value must match it somewhere in the string,
			// since IsMatch is unanchored unless the pattern itself is anchored. A value that
			// fails the pattern falls through to the same ArgumentException that an unknown key
			// gets.
			if (!String.IsNullOrEmpty(checkString))
			{
				Regex regex = new Regex(checkString);
				if (this._dictionaryString.ContainsKey(key))
				{
					if (regex.IsMatch(value))
					{
						this._dictionaryString[key] = value;
						return;
					}
				}
			}
			else if (this._dictionaryString.ContainsKey(key))
			{
				this._dictionaryString[key] = value;
				return;
			}
			throw new ArgumentException("設定ファイルに存在しないKEYが指定されました。");
        }

		/// <summary>
		/// レジストリの読み込み
		/// </summary>
		/// <param name="navigableKey">navigableKey</param>
		/// <param name="getRegistryFlag">レジストリから値を取得するフラグ</param>
		public void Load(IXPathNavigable navigableKey, bool getRegistryFlag)
		{
			if (navigableKey == null)
			{
				throw new ArgumentNullException("navigableKey");
			}

			// The navigable node must be an XmlElement; any other implementation throws
			// InvalidCastException.
			XmlElement elemKey  = (XmlElement)navigableKey;

			//レジストリエレメントの取得
			this._type = elemKey.GetAttribute("type");
			// The type attribute picks the hive: HKCU, HKLM, HKCR, HKUS or HKCF. Any other
			// non-empty text passes this check but later opens no key.
			if (String.IsNullOrEmpty(this._type))
			{
				throw new ArgumentNullException("type");
			}

			//サブキーの取得
			if (Check64bitOs())
			{
				// On a 64-bit OS the subkey64 attribute is used in place of subkey, and whichever
				// attribute applies must be present.
				this._subkey = elemKey.GetAttribute("subkey64");
			}
			else
			{
				this._subkey = elemKey.GetAttribute("subkey");
			}
				
			if (String.IsNullOrEmpty(this._subkey))
			{
				throw new ArgumentNullException("subkey");
			}
			//レジストリキーの取得
			Microsoft.Win32.RegistryKey regKey = null;
			ConfirmRegKey(out regKey);
			
			// A missing subkey or an unknown hive gives null here, and every value then takes its
			// XML default whatever getRegistryFlag says.
			if (regKey == null)
			{
				//レジストリが存在しない場合、整合性のチェックを行わない
				DataSetting(elemKey, regKey, false);
			}
			else
			{
				//整合性のチェック
				DataSetting(elemKey, regKey, getRegistryFlag);

				//レジストリキーの解放
				regKey.Close();
			}
		}
		
		/// <summary>
		///  レジストリ保存
		/// </summary>
		public void Save()
		{
			Microsoft.Win32.RegistryKey regKey = null;
			
			// CreateSubKey opens the subkey for writing and creates it if it is absent. With an
			// unknown hive, regKey stays null and the throw below follows.
			if (this._type == "HKCU")
			{
				regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this._subkey);
			}
			else if (this._type == "HKLM")
			{
				regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(this._subkey);
			}
			else if (this._type == "HKCR")
			{
				regKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(this._subkey);
			}
			else if (this._type == "HKUS")
			{
				regKey = Microsoft.Win32.Registry.Users.CreateSubKey(this._subkey);
			}
			else if (this._type == "HKCF")
			{
				regKey = Microsoft.Win32.Registry.CurrentConfig.CreateSubKey(this._subkey);
			}
			
			if (regKey == null)
			{
				throw new ArgumentNullException("regKey");
			}
			
			// SetValue picks the registry kind from the .NET type: an int is stored as a DWORD, a
			// string as a string value and a byte[] as a binary value.
			foreach (KeyValuePair<string, int> kvp in this._dictionaryInt)
			{
				string key = kvp.Key;
				int iValue = kvp.Value;

				regKey.SetValue(key, iValue);
			}

			foreach (KeyValuePair<string, string> kvp in this._dictionaryString)
			{
				string key = kvp.Key;
				string sValue = kvp.Value;

				regKey.SetValue(key, sValue);
			}

			foreach (KeyValuePair<string, byte[]> kvp in this._dictionaryBinary)
			{
				string key = kvp.Key;
				byte[] byValue = kvp.Value;

				regKey.SetValue(key, byValue);
			}
		}

		#region レジストリからKEYの存在確認
		/// <summary>
		/// レジストリから存在確認
		/// </summary>
		/// <param name="key">レジストリ.キー</param>
		/// <returns>存在の有無</returns>
		public bool ConfirmRegistryUsage(string key)
		{
			// Tells whether the named value exists under the key, whichever dictionary holds that
			// name. A missing key or an unknown hive gives false.
			Microsoft.Win32.RegistryKey regKey = null;
			ConfirmRegKey(out regKey);

			if (regKey == null)
			{
				return false;
			}
			
			object recordedData = null;
			recordedData = regKey.GetValue(key);
			if (recordedData != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
		#endregion

		#region privateメソッド
		/// <summary>
		/// レジストリの整合性チェック
		/// </summary>
		private void DataSetting(XmlElement elemKey, Microsoft.Win32.RegistryKey regKey, bool registryFlag)
		{
			//NodeListの取得
			XmlNodeList nodeIntList = elemKey.GetElementsByTagName("int_value");

			// For each int_value element, the registry value wins when registryFlag is set and the
			// value exists; otherwise the value attribute is parsed. Dictionary.Add throws on a
			// repeated name, so each name may appear once per kind, and a second Load on the same
			// instance throws for the same reason.
			for (int i=0; i < nodeIntList.Count; i++)
			{
				XmlElement elemInt = (XmlElement)nodeIntList.Item(i);

				//名前
				string strName = elemInt.GetAttribute("name");

				//レジストリから値を取得
				object registryValue = null;
				if (registryFlag)
				{
					registryValue = regKey.GetValue(strName);

					if (registryValue != null)
					{
						// Convert.ToInt32 accepts the boxed DWORD and also numeric text, so a
						// string stored under this name is parsed; text that is not a number
						// throws FormatException.
						this._dictionaryInt.Add( strName, Convert.ToInt32(registryValue));
					}
				}

				if ((!registryFlag) || registryValue == null)
				{
					//値
					string strValue = elemInt.GetAttribute("value");
					// GetAttribute returns an empty string for an absent attribute, so a missing
					// or non-numeric value attribute makes int.Parse throw.
					this._dictionaryInt.Add( strName, int.Parse(strValue));
				}
				
				//最大
				string strMax = elemInt.GetAttribute("max");
				if (!String.IsNullOrEmpty(strMax))
				{
					int iMax = 0;
					// A min or max that does not parse is ignored rather than rejected, which
					// leaves that side of the range open.
					bool bMax = int.TryParse(strMax, out iMax);
					if (bMax)
					{
						this._maxValue.Add(strName, iMax);
					}
				}
				//最小
				string strMin = elemInt.GetAttribute("min");
				if (!String.IsNullOrEmpty(strMin))
				{
					int iMin = 0;
					bool bMin = int.TryParse(strMin, out iMin);
					if (bMin)
					{
						this._minValue.Add(strName, iMin);
					}
				}
			}


			//NodeListの取得
			XmlNodeList nodeStringList = elemKey.GetElementsByTagName("string_value");
			
			for (int i=0; i < nodeStringList.Count; i++)
			{
				XmlElement elemString = (XmlElement)nodeStringList.Item(i);

				//名前
				string strName = elemString.GetAttribute("name");

				//レジストリから値を取得
				object registryValue = null;
				if (registryFlag)
				{
					registryValue = regKey.GetValue(strName);

					if (registryValue != null)
					{
						// Any registry kind is taken through ToString, so a DWORD of 5 is held as
						// "5".
						this._dictionaryString.Add(strName, registryValue.ToString());
					}
				}

				if ((!registryFlag) || registryValue == null)
				{
					//値
					string strValue = elemString.GetAttribute("value");
					this._dictionaryString.Add(strName, strValue);
				}

				//チェック
				string strCheck = elemString.GetAttribute("check");
				// The pattern is stored only for later calls to SetStringValue; the values loaded
				// here are not tested against it.
				if (strCheck.Length > 0)
				{
					//チェック用文字列の追加
					this._checkValue.Add(strName, strCheck.ToString());
				}
			}

			//NodeListの取得
			XmlNodeList nodeBinaryList = elemKey.GetElementsByTagName("binary_value");

			for (int i=0; i < nodeBinaryList.Count; i++)
			{
				XmlElement elemBinary = (XmlElement)nodeBinaryList.Item(i);

				//名前
				string strName = elemBinary.GetAttribute("name");

				//レジストリから値を取得
				object registryValue = null;
				if (registryFlag)
				{
					registryValue = regKey.GetValue(strName);

					if (registryValue != null)
					{
						// The cast needs a binary registry value; a value of any other kind throws
						// InvalidCastException.
						this._dictionaryBinary.Add(strName, (byte[])registryValue);
					}
				}

				if ((!registryFlag) || registryValue == null)
				{
					//バイナリを分割
					string strValue = elemBinary.GetAttribute("value");
					// The default is a list of decimal bytes separated by commas: "1,2,255"
					// becomes {1, 2, 255}. An entry above 255 throws OverflowException, and an
					// empty attribute splits into one empty entry that fails to parse.
					string[] arrayStrValue = strValue.Split(',');
					byte[] bytes = new byte[arrayStrValue.Length];
					for ( int j = 0; j < arrayStrValue.Length; j++ )
					{
						bytes[j] = byte.Parse(arrayStrValue[j]);
					}
					this._dictionaryBinary.Add( strName, bytes);
				}
			}
		}
		#endregion

		#region レジストリ取得
		/// <summary>
		/// レジストリからKEYの取得
		/// </summary>
		/// <param name="regKey">レジストリ.KEY</param>
		private void ConfirmRegKey(out Microsoft.Win32.RegistryKey regKey)
		{
			// The key is opened read-only. OpenSubKey returns null when the subkey is absent, and
			// an unrecognized hive also leaves null.
			if (this._type == "HKCU")
			{
				regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(this._subkey);
			}
			else if (this._type == "HKLM")
			{
				regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(this._subkey);
			}
			else if (this._type == "HKCR")
			{
				regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(this._subkey);
			}
			else if (this._type == "HKUS")
			{
				regKey = Microsoft.Win32.Registry.Users.OpenSubKey(this._subkey);
			}
			else if (this._type == "HKCF")
			{
				regKey = Microsoft.Win32.Registry.CurrentConfig.OpenSubKey(this._subkey);
			}
			else
			{
				regKey = null;
			}
		}
		#endregion
		
		/// <summary>
		/// OSの判断
		/// 32bitはfalse,64bitはtrue
		/// </summary>
		private bool Check64bitOs()
		{
			// Reads the machine-wide PROCESSOR_ARCHITECTURE variable: null or "x86" means 32-bit,
			// and any other value, such as "AMD64", means 64-bit. Platforms other than NT count as
			// 32-bit.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				string is64BitOs = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine);
				if (is64BitOs == null || "x86" == is64BitOs)
				{
					return (false);
				}
				else
				{
					return (true);
				}
			}
			else
			{
				return (false);
			}
		}
	}
}
