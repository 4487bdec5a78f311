/*
 * Maps a configuration document rooted at ASE231ConfigV2 for XmlSerializer: FDConfig items sit
 * under FDConfigs and FDCategory items under FDCategories, and each category has a CateID
 * attribute plus CateName and CateColor elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Lorvolin.FaceMatching
{
    [Serializable]
    [XmlRoot("ASE231ConfigV2")]
    public class FaceMatchingConfigV2Xml
    {
        [XmlArrayItem("FDConfig")]
        [XmlArray("FDConfigs")]
        public List<FaceMatchingConfigDetail> FaceMatchingConfigXmls { get; set; }

        [XmlArray("FDCategories")]
        [XmlArrayItem("FDCategory")]
        public List<FaceCategoryDetail> FaceCategoryXmls { get; set; }


        public FaceMatchingConfigV2Xml()
        {
            // Because both lists start empty, a document without either array still gives an empty
            // list rather than null.
            FaceMatchingConfigXmls = new List<FaceMatchingConfigDetail>();
            FaceCategoryXmls = new List<FaceCategoryDetail>();
        }

    }

    [Serializable]
    public class FaceCategoryDetail
    {
        [XmlAttribute("CateID")]
        public string CateID { get; set; }
        [XmlElement("CateName")]
        public string CateName { get; set; }
        [XmlElement("CateColor")]
        public string CateColor { get; set; }

        public FaceCategoryDetail()
        {
            // A category element missing any of these values then deserializes to empty strings
            // rather than null.
            CateID = string.Empty;
            CateName = string.Empty;
            CateColor = string.Empty;
        }
    }
}
