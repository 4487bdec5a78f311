namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// PresetInfo.
    /// </summary>
    /// <remarks>
    /// Roll
    /// Pitch
    /// Yaw
    /// Zoom<br />
    /// 角度はradianで保持する.<br />
    /// </remarks>
    public class PresetInfo
    {
        /// <summary>回転角度.</summary>
        public double Roll = 0;
        /// <summary>Pan角度.</summary>
        public double Pitch = 0;
        /// <summary>Tilt角度.</summary>
        public double Yaw = 0;
        /// <summary>拡大縮小.</summary>
        public double Zoom = 0;
    }
}
