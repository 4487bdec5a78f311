using System;
using System.Xml.Serialization;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// ドラッグ情報
    /// Dragded infomation.
    /// </summary>
    class DropInfo
    {
        /// <summary>
        /// 動画ドラッグ情報
        /// Video dragded infomation.
        /// </summary>
        public VideoDropInfo V_info;

        /// <summary>
        /// 個人ドラッグ情報
        /// Person dragded infomation.
        /// </summary>
        public PersonDropInfo P_info;

    }

    /// <summary>
    /// 動画ドラッグ情報
    /// Video dragded infomation.
    /// </summary>
    public class VideoDropInfo
    {
        /// <summary>
        /// カメラGUID情報
        /// Camera GUID.
        /// </summary>
        public string guid { get; set; }
        /// <summary>
        /// 静止画再生日時
        /// Played time.
        /// </summary>
        public DateTime playDateTime { get; set; }

        /// <summary>
        /// 表示領域（Height）
        /// Maximum height.
        /// </summary>
        public double maxHeight { get; set; }
        /// <summary>
        /// 表示領域（Width）
        /// Maximum width.
        /// </summary>
        public double maxWidth { get; set; }
        /// <summary>
        /// 表示オフセット
        /// Offset by width.
        /// </summary>
        public double addWidth { get; set; }

    }
}
