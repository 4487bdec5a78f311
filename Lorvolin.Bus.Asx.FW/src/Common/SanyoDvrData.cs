namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// SanyoDvrデータクラス
    /// </summary>
    public class SanyoDvrData
    {
        /// <summary>
        /// ホスト名
        /// </summary>
        public string HostName;

        /// <summary>
        /// ポート番号
        /// </summary>
        public int Port;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name;

        /// <summary>
        /// SanyoDvrデータ
        /// </summary>
        /// <param name="host">ホスト名</param>
        /// <param name="port">ポート番号</param>
        /// <param name="name">名称</param>
        public SanyoDvrData(string host, int port, string name)
        {
            // Values are stored as given. ReadCsvFile passes ports already checked to 0–65535, and
            // host and name untrimmed.
            HostName = host;
            Port = port;
            Name = name;
        }
    }
}
