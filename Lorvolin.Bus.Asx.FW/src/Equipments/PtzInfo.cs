namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// PTZ情報を取得するクラス.
    /// </summary>
    public class PtzInfo
    {
        /// <summary>Pan角度.</summary>
        public double Pan;
        /// <summary>Tilt角度.</summary>
        public double Tilt;
        /// <summary>拡大縮小.</summary>
        public double Zoom;
    }
}
