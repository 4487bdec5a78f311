/*
 * Loads every registry key described in the registry XML file once, when the single shared
 * instance is first requested. Each key is loaded with registry reading on, so its values come
 * from the registry where present and from XML defaults otherwise. GetKey then serves each
 * RegistryKey by the XML name attribute.
 */
using System.Collections.Generic;
using System.Xml;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// FaceMatchingPlugin用のレジストリユーティリティクラスです。
    /// </summary>
    public sealed class RegistryUtil
    {
        /// <summary>
        /// レジストリキーのリストです。
        /// </summary>
        private static Dictionary<string, RegistryKey> _keys = new Dictionary<string, RegistryKey>();

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static RegistryUtil Instance
        {
            get
            {
                // The first access builds the instance, and its constructor runs the whole XML and
                // registry load.
                if (_registrUtil == null)
                {
                    if (_registrUtil == null)
                    {
                        _registrUtil = new RegistryUtil();
                    }
                }

                return _registrUtil;
            }
        }
        private static RegistryUtil _registrUtil;

        /// <summary>
        /// サムネイル一覧でのスライド閾値を格納する変数です。
        /// </summary>
        private int _fsThumbSlideValue;

        /// <summary>
        /// コンストラクタは公開しません。
        /// </summary>
        private RegistryUtil()
        {
            loadRegistyData();
        }

        /// <summary>
        /// レジストリファイルから、レジストリのデータを取得します。
        /// </summary>
        private void loadRegistyData()
        {
            // FaceMatchingプラグインの通常メインファイルのXMLノードを取得
            System.Xml.XmlNodeList elemIndoorList = XmlConfig.readRegistryXmlFile();

            for (int i = 0; i < elemIndoorList.Count; i++)
            {
                System.Xml.XmlElement elemIndoor = (XmlElement)elemIndoorList.Item(i);
                string objectName = elemIndoor.GetAttribute("name");
                RegistryKey registryKey = new RegistryKey();

                // レジストリの値をリストに取得
                registryKey.Load(elemIndoor, true);
                // Names must be unique in the XML; a repeated name throws from Dictionary.Add.
                _keys.Add(objectName, registryKey);
            }
        }

        /// <summary>
        /// 指定したレジストリキーを取得します。
        /// </summary>
        /// <param name="name">レジストリキー名</param>
        /// <returns>レジストリキー</returns>
        public RegistryKey GetKey(string name)
        {
            // An unknown name throws KeyNotFoundException instead of returning null.
            return _keys[name];
        }
    }
}
