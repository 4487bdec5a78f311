namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// コマンドのステータスを表現する列挙型です。
    /// </summary>
    public enum CommandStatus
    {
        /// <summary>処理成功を表すステータス</summary>
        Ok = 0,
        /// <summary>コマンド未サポートで処理が失敗したことを表すステータス</summary>
        NotImplemented = -1,
        /// <summary>状態から不許可で処理が失敗したことを表すステータス</summary>
        NotPermitted = -2
    }
}
