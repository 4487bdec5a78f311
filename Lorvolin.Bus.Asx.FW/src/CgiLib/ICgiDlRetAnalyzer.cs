using System.Net;

namespace Lorvolin.Bus.Asx.FW.CgiLib
{
    /// <summary>
    /// CGI(DLコマンド)実行結果解析クラスのインターフェース。
    /// </summary>
    /// <remarks>
    /// CGI(DLコマンド)実行結果解析クラスが継承するインターフェース。
    /// </remarks>
    public interface ICgiDlRetAnalyzer
    {
        /// <summary>
        /// CGI(DLコマンド)実行結果を解析するメソッド。
        /// </summary>
        object Analyze(string cgi, byte[] aryHttpBody, HttpStatusCode statusCode);
    }
}
