namespace Lorvolin.Bus.Asx.FW.Equipments
{
	/// <summary>
	/// 機能判定用CGIの取得結果を表す列挙型です。
	/// </summary>
	public enum CapabilityCgiResult
	{
		/// <summary>機能判定用CGIの存在しないことを表す値</summary>
		NoOperation,
		/// <summary>指定の設備にて指定の機能が存在することを表す値</summary>
		Ok,
		/// <summary>指定の設備にて指定の機能が存在しないことを表す値</summary>
		Ng,
		/// <summary>機能判定用CGIのフォーマットが不正であることを表す値</summary>
		FormatError
	}
}
