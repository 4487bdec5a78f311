namespace Lorvolin.Bus.Asx.FW.Equipments
{
    /// <summary>
    /// TimeInfo.SummertimeType の値です。
    /// </summary>
    public static class SummertimeType
    {
        /// <summary>サマータイムを適用しない</summary>
        public const byte NotExist = 0;
    }
}
