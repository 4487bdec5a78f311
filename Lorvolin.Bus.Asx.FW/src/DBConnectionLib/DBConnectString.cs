/*
 * Builds a SQL Server connection string from one named Connection element of connection.xml in the
 * application XML folder. The constructor loads the file, and Load finds the element whose name
 * attribute matches. SerializaConnectionDictionary then copies the value attribute of five child
 * elements into a dictionary. ConnectionString assembles the string from that dictionary, decoding
 * the stored user ID and password with TdesConverter, and returns it through
 * SecureStringConverter.Encode. An element with a DataSource child produces a Data Source= string;
 * otherwise the result is a Server= string.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Security;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.DBConnectionLib
{
		/// <summary>
		/// 設定ファイルから接続文字列を作成するクラスです。
		/// </summary>
    public sealed class DBConnectString
    {
        /// <summary>
        /// Key passed to TdesConverter.Decode for both the UserID and the Password values.
        /// </summary>
        private const string USER_KEY = "0123456789012345678";
        /// <summary>
        /// Resolved once, when the class is first used, and shared by every instance.
        /// </summary>
        private static string _fileName = ConstantManager.GetApplicationXmlPath() + @"\connection.xml";
        private XmlDocument _reader;
        /// <summary>
        /// Filled once by the constructor. Its keys are the five tag names that were read, so it
        /// holds either DataSource or Server, never both.
        /// </summary>
        private Dictionary<string, string> _connectionDictionary = new Dictionary<string, string>();


		public DBConnectString(string name)
        {
            _reader = new XmlDocument();
            _reader.Load(_fileName);

            Load(name);
		}


		/// <summary>
		/// ファイルからデータを取得して文字列辞書を再構成する
		/// </summary>
        private void Load(string connectionName)
        {
            XmlDocument myData = (XmlDocument)_reader.Clone();
            XmlNodeList nodeList = myData.GetElementsByTagName("Connection");

            int i = 0;
            for (; i < nodeList.Count; i++)
            {
                XmlElement elem;
                elem = (XmlElement)nodeList.Item(i);

                string name = elem.GetAttribute("name");

                // The first element with a matching name wins; later elements with the same name
                // are ignored.
                if (name == connectionName)
                {
                    SerializaConnectionDictionary(elem);
                    break;
                }
            }

            // i reaches Count only when no element matched, which includes a file with no
            // Connection elements at all.
            if( i == nodeList.Count ) throw new ArgumentException("指定されたコネクションネイムが見つかりません。");
        }

        
		/// <summary>
        /// 文字列解析
		/// </summary>
        /// <param name="elemKey"></param>
        private void SerializaConnectionDictionary(XmlElement elemKey)
        {
            XmlNodeList serverNodeList = elemKey.GetElementsByTagName("DataSource");
            string[] tagConnection;

            // Any DataSource element under this Connection selects the DataSource key set; without
            // one, the Server key set is read.
            if (serverNodeList.Count > 0)
            {
                tagConnection = new string[5] {"DataSource", "InitialCatalog", "Access", "UserID", "Password"};
            }
            else
            {
                tagConnection = new string[5] { "Server", "InitialCatalog", "Access", "UserID", "Password" };
            }

            for (int i = 0; i < tagConnection.Length; i++)
            {
                XmlNodeList nodeList = elemKey.GetElementsByTagName(tagConnection[i].ToString());
                // Only the first element of each tag is read. If a tag is absent, Item(0) returns
                // null and GetAttribute on the next lines throws NullReferenceException.
                XmlElement elem = (XmlElement)nodeList.Item(0);

                string strKey = tagConnection[i];
                string strValue = elem.GetAttribute("value");

                _connectionDictionary.Add(strKey, strValue);
            }
        }
             
		/// <summary>
		/// コネクションストリングを設定から作成する
		/// </summary>
        public SecureString ConnectionString
		{
			get
			{
                string strDataSource = "";
                // Whichever TryGetValue succeeds shows which key set was loaded; the lookup that
                // fails sets its out value to null.
                bool bValid = _connectionDictionary.TryGetValue("DataSource", out strDataSource);
                string strInitialCatalog = _connectionDictionary["InitialCatalog"].ToString();

                string strAccess = _connectionDictionary["Access"].ToString();

                string strServer = "";
                bool bValid2 = _connectionDictionary.TryGetValue("Server", out strServer);
                

                //TDES復号化
				string strUserId = TdesConverter.Decode(USER_KEY , _connectionDictionary["UserID"].ToString());
				string strPassword = TdesConverter.Decode(USER_KEY , _connectionDictionary["Password"].ToString());

                // Access 1 selects Windows authentication (SSPI). Any other value embeds the
                // decoded user ID and password after Integrated Security=false.
                if (strAccess == "1")
                {
                    strAccess = "SSPI;";
                }
                else
                {
                    strAccess = "false;User ID=" + strUserId + ";Password=" + strPassword + ";";
                }


                string strConnectString = "";
                if (bValid == true)
                {
                    // Example: DataSource db01, InitialCatalog Sales and Access 1 give Data
                    // Source=db01;Initial Catalog=Sales;Integrated Security=SSPI;
                    strConnectString = "Data Source=" + strDataSource + ";Initial Catalog=" + strInitialCatalog + ";Integrated Security=" + strAccess;
                }
                else
                {
                    // The Server form appends the fixed \ASM200 suffix to the configured name, so
                    // Server host01 becomes Server=host01\ASM200.
                    strConnectString = "Server=" + strServer + @"\ASM200" + ";Initial Catalog=" + strInitialCatalog + ";Integrated Security=" + strAccess;
                }
                return SecureStringConverter.Encode(strConnectString);
			}
		}

    }
}
