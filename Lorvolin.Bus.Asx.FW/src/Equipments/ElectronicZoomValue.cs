namespace Lorvolin.Bus.Asx.FW.Equipments
{
	/// <summary>
	/// 電子ズーム値を表す列挙型
	/// </summary>
	public enum ElectronicZoomValue
	{ 
		/// <summary>等倍表示</summary>
		X1 = 0,
		/// <summary>2倍表示</summary>
		X2 = 1,
		/// <summary>4倍表示</summary>
		X4 = 2,
  		/// <summary>8倍表示</summary>
		X8 = 3,
	}
}
