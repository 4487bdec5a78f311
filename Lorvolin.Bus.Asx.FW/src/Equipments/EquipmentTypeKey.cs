/*
 * Pairs an equipment catalog name with a version string, refuses null for either one in the
 * constructor, and exposes both through get-only properties.
 */
namespace Lorvolin.Bus.Asx.FW.Equipments
{
    using System;
    using System.Xml.XPath;
    using Lorvolin.Bus.Asx.FW.Common;

    public class EquipmentTypeKey
    {
        private string _catalogName;
        private string _version;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="catalogName">カタログ名</param>
        /// <param name="version">バージョン</param>
        public EquipmentTypeKey(string catalogName, string version)
        {
            // Only null is refused, so empty strings pass both checks. Because catalogName is
            // checked first, a call with both values null reports catalogName.
            if (catalogName == null)
            {
                throw new ArgumentNullException("catalogName");
            }
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }

            _catalogName = catalogName;
            _version = version;
        }

        /// <summary>
        /// カタログ名
        /// </summary>
        public string CatalogName
        {
            get { return _catalogName; }
        }

        /// <summary>
        /// バージョン
        /// </summary>
        public string Version
        {
            get { return _version; }
        }
    }
}
