/*
 * Reads capabilitytarget.xml from the application XML folder and collects the product attribute of
 * every name element into a list of strings. Instance returns a lazily created shared object, but
 * the constructor is also public. Neither loads anything: ProductTypeCollection returns null until
 * Load has been called.
 */
using System.Collections.ObjectModel;
using System.Xml;
using Lorvolin.Bus.Asx.FW.Common;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// ProductTypecapabilitytarget.xmlを読み込むクラス
    /// </summary>
    public class ProductType
    {
        /// <summary>ファイルパス</summary>
        private static string _fileName = ConstantManager.GetApplicationXmlPath() + @"\capabilitytarget.xml";

        /// <summary>Collection</summary>
        private Collection<string> _products;

        private XmlDocument _reader;

        private static object _syncRoot = new object();
        private static ProductType _ProductType;

        public ProductType()
        {
        }

        /// <summary>
        /// capabilitytarget.xmlをロード
        /// </summary>
        public void Load()
        {
            _products = new Collection<string>();
            _reader = new XmlDocument();
            // With no resolver, external resources the file refers to, such as DTDs, are not
            // fetched.
            _reader.XmlResolver = null;

            // A missing or malformed file throws out of Load. By then _products has already been
            // replaced by an empty collection.
            _reader.Load(_fileName);

            XmlDocument copy = (XmlDocument)_reader.Clone();

            XmlNodeList nodes;
            string value;
            // Matches name elements at any depth. An element without a product attribute adds an
            // empty string.
            nodes = copy.GetElementsByTagName("name");

            for (int count = 0; count < nodes.Count; count++)
            {
                XmlElement element = (XmlElement)nodes.Item(count);

                value = element.GetAttribute("product");

                _products.Add(value);
            }

        }

        /// <summary>
        /// ファイルの機能対象KEY名リストを返す。
        /// </summary>
        public Collection<string> ProductTypeCollection()
        {
            // Returns the live collection, not a copy. Each Load call assigns a new collection, so
            // lists returned earlier keep their old contents.
            return _products;
        }

        /// <summary>INSTANCE</summary>
        public static ProductType Instance
        {
            get
            {
                if (_ProductType == null)
                {
                    lock (_syncRoot)
                    {
                        if (_ProductType == null)
                        {
                            _ProductType = new ProductType();
                        }
                    }
                }

                return _ProductType;
            }
        }
    }
}
