namespace Lorvolin.Bus.Asx.FW.Equipments
{
	/// <summary>
	/// 等倍モード値を表す列挙型
	/// </summary>
	public enum DotByDotModeValue
	{ 
		/// <summary>OFF</summary>
        OFF = 0,
		/// <summary>ON</summary>
        ON  = 1,
	}
}
