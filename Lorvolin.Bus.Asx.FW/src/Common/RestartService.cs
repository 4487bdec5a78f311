/*
 * Brings up the AutoDeleter service and then the LorvolinAlarmReceiver service. Each one is
 * started only when it is neither running nor starting, and its status is then polled until it
 * reports Running. The second service is touched only after the first reached Running in time. The
 * result is false when both did, and true on a timeout or on any exception.
 */
using System.Threading;
using System.ServiceProcess;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// サービスを再起動するクラス
    /// </summary>
    public static class RestartService
    {
        /// <summary>
        /// サービスを再起動する
        /// </summary>
        /// <returns>成功時:false 失敗時:true</returns>
        public static bool restart()
        {
            try
            {
                //autodleter処理
                ServiceController autodleter = new ServiceController("AutoDeleter");

                //stop状態だったら起動する
                if (autodleter.Status != ServiceControllerStatus.Running && autodleter.Status != ServiceControllerStatus.StartPending)
                {
                    // Start only sends the request; the loop below waits for the actual state
                    // change.
                    autodleter.Start();
                }

                //最大10秒間待つ
                int tryCount = 0;
                bool isTimeout = false;
                while (autodleter.Status != ServiceControllerStatus.Running)
                {
                    Thread.Sleep(10);
                    // The controller caches Status, so without Refresh the loop would keep seeing
                    // the old state and could only end through the timeout.
                    autodleter.Refresh();

                    tryCount++;
                    // 1000 polls of a 10 ms sleep give the roughly ten-second limit, not counting
                    // the time spent in Refresh.
                    if (tryCount == 1000)
                    {
                        isTimeout = true;
                        break;
                    }
                }

                //再起動エラーの時はRunning状態になった場合のみ、Running状態に変更する
                if (!isTimeout)
                {
                    //アラレシ処理
                    ServiceController alarecie = new ServiceController("LorvolinAlarmReceiver");

                    //stop状態だったら起動する
                    if (alarecie.Status != ServiceControllerStatus.Running && alarecie.Status != ServiceControllerStatus.StartPending)
                    {
                        alarecie.Start();
                    }

                    //最大10秒間待つ
                    tryCount = 0;
                    while (alarecie.Status != ServiceControllerStatus.Running)
                    {
                        Thread.Sleep(10);
                        alarecie.Refresh();
                        tryCount++;
                        if (tryCount == 1000)
                        {
                            isTimeout = true;
                            break;
                        }
                    }
                }

                // isTimeout doubles as the result, so false means both services are running.
                return isTimeout;
            }
            catch (System.Exception)
            {
                return true;
            }
        }
    }
}
