using System.Net;

namespace Lorvolin.Bus.Asx.FW.CgiLib
{
    /// <summary>
    /// CGI実行結果解析クラスのインターフェース。
    /// </summary>
    /// <remarks>
    /// CGI実行結果解析クラスが継承するインターフェース。
    /// </remarks>
    public interface ICgiRetAnalyzer
    {
        /// <summary>
        /// CGI実行結果を解析するメソッド。
        /// </summary>
        object Analyze(string cgi, HttpStatusCode statusCode);
    }
}
