namespace Lorvolin.Bus.Asx.FW.Equipments
{
	/// <summary>
	/// ActiveXコントロールの状態を表す列挙型です。
	/// </summary>
	public enum VideoActiveXStatus
	{
		/// <summary>停止状態</summary>
		None = 0,
		/// <summary>ライブ状態</summary>
		Live = 1,
		/// <summary>再生状態</summary>
		Play = 2
	}
}
