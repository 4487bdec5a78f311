namespace Lorvolin.Bus.Asx.FW.Equipments
{
	/// <summary>
	/// 歪み補正受信モード値を表す列挙型
	/// </summary>
	public enum FishEyeReceiveModeValue
	{ 
        /// <summary>魚眼映像</summary>
        FishEye = 0,
        /// <summary>1倍切り取り A手動</summary>
        FishEyeCrop1A = 1,
        /// <summary>1倍切り取り B 手動</summary>
        FishEyeCrop1B = 2,
        /// <summary>1倍切り取り C 手動</summary>
        FishEyeCrop1C = 3,
        /// <summary>1倍切り取り D 手動</summary>
        FishEyeCrop1D = 4,
        /// <summary>1倍切り取り E 手動</summary>
        FishEyeCrop1E = 5,
        /// <summary>1倍切り取り F 手動</summary>
        FishEyeCrop1F = 6,
        /// <summary>4分割切り取り</summary>
        FishEyeCrop4 = 7,
        /// <summary>6分割切り取り</summary>
        FishEyeCrop6 = 8,
        /// <summary>パノラマ分割表示</summary>
        Panorama = 9,
        /// <summary>W高解像度パノラマ分割表示</summary>
        PanoramaW = 10
	}
}
