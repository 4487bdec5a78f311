/*
 * Contract for a service's work: initialize with arguments, execute, stop, report whether it has
 * ended, and expose a name.
 */
namespace Lorvolin.Bus.Asx.FW.Services
{
    /// <summary> 
    /// サービスが実行する処理を表すインターフェースです。
    /// </summary>
    public interface IServiceExecutor
    {
        void Initialize(string[] executeArgs);
        void Execute();
        void Stop();
        bool IsEnd();
        string Name
        {
            get;
        }
    }
}
