namespace Lorvolin.Bus.Asx.FW.SystemManagementLib
{
	/// <summary>
	/// 終了処理種別を表す列挙型です。
	/// </summary>
	public enum ClosedOperationType
	{
		/// <summary>終了処理を行なわない場合の種別を表す値</summary>
		Nothing,
		/// <summary>アプリケーションシャットダウンを行なう場合の種別を表す値</summary>
		ApplicationShutdown,
		/// <summary>システムシャットダウンを行なう場合の種別を表す値</summary>
		SystemShutdown,
		/// <summary>システムリスタートを行なう場合の種別を表す値</summary> 
		SystemRestart
	}
}
