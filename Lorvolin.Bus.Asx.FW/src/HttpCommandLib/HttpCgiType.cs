namespace Lorvolin.Bus.Asx.FW.HttpCommandLib
{
	/// <summary>
	/// HTTPコマンドのCGI種別を表す列挙型です。
	/// </summary>
	public enum HttpCgiType
	{
        /// <summary>表示コントロール関係のCGI</summary>
        DisplayControl,
        /// <summary>アプリケーションコントロール関係のCGI</summary>
        ApplicationControl,
        /// <summary>システムコントロール関係のCGI</summary>
        SystemControl,
        /// <summary>該当なしを表すCGI</summary>
        None
	}
}
