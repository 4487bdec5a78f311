namespace Lorvolin.Bus.Asx.FW.Exceptions
{
	/// <summary>
	/// PLogControllerSupportクラスの例外処理の際の返却列挙型です。 
	/// </summary>
	public enum  ExceptionHandleResult
	{
		/// <summary>正常終了を表す列挙値</summary>
		Normal,
		/// <summary>重大なエラーを表す列挙値</summary>
		Critical,
		/// <summary>発生を想定されていない例外を表す列挙値</summary>
		Illegal
	}
}
