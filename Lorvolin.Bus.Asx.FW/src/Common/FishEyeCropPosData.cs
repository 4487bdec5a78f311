using System;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// 座標情報
    /// </summary>
    public class FishEyeCropPosData
    {
        /// <summary>
        /// 保存時間
        /// </summary>
        public DateTime SaveTime;

        /// <summary>
        /// 魚眼 or PTZ
        /// </summary>
        public int Type;

        /// <summary>
        /// X座標
        /// </summary>
        public double[] X = new double[4];

        /// <summary>
        /// Y座標
        /// </summary>
        public double[] Y = new double[4];

        /// <summary>
        /// Z座標(倍率)
        /// </summary>
        public double[] Z = new double[4];

        /// <summary>
        /// constructor
        /// </summary>
        public FishEyeCropPosData()
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="saveTime">保存時間</param>
        /// <param name="type">魚眼 or PTZ</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="z">Z座標(倍率)</param>
        public FishEyeCropPosData(DateTime saveTime, int type, double[] x, double[] y, double[] z)
        {
            // Arrays are cloned so later changes to the caller's arrays never reach a stored
            // position. A null x, y or z throws here. The arrays keep whatever length the caller
            // passed, while the rest of the manager reads indexes 0 to 3.
            this.SaveTime = saveTime;
            this.Type = type;
            this.X = (double[])x.Clone();
            this.Y = (double[])y.Clone();
            this.Z = (double[])z.Clone();
        }
    }
}
