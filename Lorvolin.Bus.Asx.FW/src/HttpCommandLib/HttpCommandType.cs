namespace Lorvolin.Bus.Asx.FW.HttpCommandLib
{
	/// <summary>
	/// HTTPコマンドの種別を表す列挙型です。
	/// </summary>
	public enum HttpCommandType
	{
        /// <summary>先頭モニター画面の再起動コマンドの指定情報</summary>
        Pos,
        /// <summary>指定されたモニター画面の再起動コマンドの指定情報</summary>
        Screen,
        /// <summary>指定されたグループモニターの再起動コマンドの指定情報</summary>
        Group,
        /// <summary>シーケンス開始コマンドの指定情報</summary>
        SequenceStart,
        /// <summary>シーケンスリスタートコマンドの指定情報</summary>
        SequenceRestart,
        /// <summary>シーケンス一時停止コマンドの指定情報</summary>
        SequencePause,
        /// <summary>シーケンス終了コマンドの指定情報</summary>
        SequenceStop,
        /// <summary>アプリケーション再起動コマンドの指定情報</summary>
        ApplicationRestart,
        /// <summary>アプリケーション終了コマンドの指定情報</summary>
        ApplicationStop,
        /// <summary>システム再起動コマンドの指定情報</summary>
        SystemRestart,
        /// <summary>システムシャットダウンコマンドの指定情報</summary>
        SystemShutdown,
        /// <summary>該当なしを表すCGIの指定情報</summary>
        None,
        /// <summary>落下物検知の指定情報</summary>
        AlarmFrame
	}
}
