/*
 * Define three XmlSerializer shapes of the face-matching configuration file, told apart by their
 * root element names. All three carry the same FDConfigs and FDCategories lists with the same item
 * types. V5 adds SyncCategoryToASF, and V6 adds CertValidation on top of that. Each constructor
 * sets defaults, so a file that lacks an element still deserializes with empty lists and "0"
 * strings instead of nulls.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lorvolin.FaceMatching
{
    /// <summary>
    /// Faceconfiguser.xml 情報取得クラス(旧仕様)
    /// </summary>
    [Serializable]
    [XmlRoot("ASE231ConfigV4")]
    public class FaceMatchingConfigV4Xml
    {
        /// <summary>
        /// Faceconfiguser.xmlから顔照合設定情報
        /// </summary>
        [XmlArray("FDConfigs")]
        [XmlArrayItem("FDConfig")]
        public List<FaceMatchingConfigDetailV4> FaceMatchingConfigXmls { get; set; }

        /// <summary>
        /// Faceconfiguser.xmlからカテゴリ設定情報
        /// </summary>
        [XmlArray("FDCategories")]
        [XmlArrayItem("FDCategory")]
        public List<FaceCategoryDetail> FaceCategoryXmls { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FaceMatchingConfigV4Xml()
        {
            // Because the lists are created up front, a V4 file without FDConfigs or FDCategories
            // elements yields empty, non-null lists.
            FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV4>();
            FaceCategoryXmls = new List<FaceCategoryDetail>();

        }
    }

    /// <summary>
    /// Faceconfiguser.xml 情報取得クラス(新仕様)
    /// </summary>
    [Serializable]
    [XmlRoot("ASE231ConfigV5")]
    public class FaceMatchingConfigV5Xml
    {
        /// <summary>
        /// Faceconfiguser.xmlから顔照合設定情報
        /// </summary>
        [XmlArray("FDConfigs")]
        [XmlArrayItem("FDConfig")]
        public List<FaceMatchingConfigDetailV4> FaceMatchingConfigXmls { get; set; }

        /// <summary>
        /// Faceconfiguser.xmlからカテゴリ設定情報
        /// </summary>
        [XmlArray("FDCategories")]
        [XmlArrayItem("FDCategory")]
        public List<FaceCategoryDetail> FaceCategoryXmls { get; set; }

        /// <summary>
        /// カテゴリ情報をASFに同期するかどうか
        /// </summary>
        [XmlElement("SyncCategoryToASF")]
        public string SyncCategoryToASF { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FaceMatchingConfigV5Xml()
        {
            FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV4>();
            FaceCategoryXmls = new List<FaceCategoryDetail>();
            // This flag is kept as a string, not a bool, and an absent element leaves it as "0".
            SyncCategoryToASF = "0";

        }
    }

    /// <summary>
    /// ASE231XMLタグ情報(新仕様)
    /// </summary>
    [Serializable]
    [XmlRoot("ASE231ConfigV6")]
    public class FaceMatchingConfigV6Xml
    {
        /// <summary>
        /// 顔照合設定情報
        /// </summary>
        [XmlArray("FDConfigs")]
        [XmlArrayItem("FDConfig")]
        public List<FaceMatchingConfigDetailV4> FaceMatchingConfigXmls { get; set; }

        /// <summary>
        /// カテゴリ設定情報
        /// </summary>
        [XmlArray("FDCategories")]
        [XmlArrayItem("FDCategory")]
        public List<FaceCategoryDetail> FaceCategoryXmls { get; set; }

        /// <summary>
        /// カテゴリ情報をASFに同期するかどうか
        /// </summary>
        [XmlElement("SyncCategoryToASF")]
        public string SyncCategoryToASF { get; set; }

        /// <summary>
        /// サーバー証明書有効性確認動作フラグ
        /// </summary>
        [XmlElement("CertValidation")]
        public string CertValidation { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FaceMatchingConfigV6Xml()
        {
            // The list element names match V4 and V5, so config and category entries are read the
            // same way in every version.
            FaceMatchingConfigXmls = new List<FaceMatchingConfigDetailV4>();
            FaceCategoryXmls = new List<FaceCategoryDetail>();
            SyncCategoryToASF = "0";
            // A V6 file without a CertValidation element reads as "0", the same as an explicit "0"
            // value.
            CertValidation = "0";
        }
    }
}
