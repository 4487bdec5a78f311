/*
 * Pairs a catalog name for display with a decode type number; both are set in the constructor and
 * can be changed afterwards through the properties.
 */
namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// デコード方式表示インターフェース
    /// </summary>
    public class DecoderInfomation
    {
        #region [メンバ]

        /// <summary>表示用カタログ名</summary>
        private string _dispCatalog;

        /// <summary>デコード方式</summary>
        private int _decodeType;

        #endregion

        #region [プロパティ]

        /// <summary>
        ///  表示用カタログ名
        /// </summary>
        public string DispCatalog
        {
            get { return _dispCatalog; }
            set { _dispCatalog = value; }
        }

        /// <summary>
        /// デコード方式
        /// </summary>
        public int DecodeType
        {
            get { return _decodeType; }
            set { _decodeType = value; }
        }
        #endregion

        #region [コンストラクタ]

        /// <summary>
        /// constructor
        /// </summary>
        public DecoderInfomation(string dispCatalogName, int decodeType)
        {
            // Both values are stored as given; the constructor checks neither, so a null name or
            // any integer type is kept.
            _dispCatalog = dispCatalogName;
            _decodeType = decodeType;
        }

        #endregion
    }
}
