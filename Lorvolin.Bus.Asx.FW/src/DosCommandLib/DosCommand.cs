/*
 * Runs a single command line through the command interpreter named by the ComSpec environment
 * variable and returns what it wrote to standard output. Callers reach it through the lazily
 * created shared instance. Execute blocks until the child process has ended, so calls from one
 * thread run strictly one after another. Any exception while starting or reading the process is
 * logged at debug level and turned into a null result.
 */
namespace Lorvolin.Bus.Asx.FW.DosCommandLib
{
    using System;
    using System.Diagnostics;
    using Lorvolin.Bus.Asx.FW.APLogLib;

    /// <summary>
    /// システムコマンド制御ラッパークラス
    /// ※このクラスは生成しないでください
    /// </summary>
    public class DosCommand
    {
        /// <summary>
        /// NoInstance Designパターン 特殊Singletonアクセス
        /// </summary>
        static DosCommand _dosCommand;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DosCommand()
        {
            
        }

        /// <summary>
        /// NoInstance Designパターン 特殊Singletonアクセス
        /// クラスのインスタンス・アクセス
        /// </summary>
        public static DosCommand Instance
        {
            get
            {
                // The instance is created on first access, and the same object is returned from
                // then on.
                if ( _dosCommand == null )
                {
                    _dosCommand = new DosCommand();
                }

                return _dosCommand;
            }
        }

        /// <summary>
        /// システムコマンドのメソッド
        /// 指定されたシステムコマンドを発行する
        /// </summary>
        /// <param name="dosCommand">発行するシステムコマンド</param>
        public string Execute( string dosCommand )
        {
            APLog.Print( "TRACE", APLog.LogLevel.Debug, "DosCommand.Execute()" );

            try
            {
                // コマンドプロンプトを起動するプロセス情報の作成  
                ProcessStartInfo psi = new ProcessStartInfo();
                // コマンドプロンプトを起動する
                psi.FileName = Environment.GetEnvironmentVariable( "ComSpec" );
                // 起動時の標準入力の受付を「なし」にする
                psi.RedirectStandardInput = false;
                // 起動時の標準出力の受付を「あり」にする
                psi.RedirectStandardOutput = true;
                // 起動時のシェルの使用を「なし」にする
                psi.UseShellExecute = false;
                // コマンドプロンプトを表示しない
                psi.CreateNoWindow = true;

                // コマンドプロンプトの引数に”/c [実行するコマンド]"を指定  
                psi.Arguments = "/c " + dosCommand;
                // プロセスを起動する
                Process tryRegister = Process.Start( psi );
                // Standard output is read to its end before waiting for exit, because waiting
                // first could stall if the child fills the output pipe and blocks on writing.
                string readString = tryRegister.StandardOutput.ReadToEnd();

                // コマンドが終了するまで待つ. プロセスが終了するまで次の処理を行わない
                tryRegister.WaitForExit();

                return ( readString );
            }
            catch ( Exception e )
            {
                APLog.Print( "TRACE", APLog.LogLevel.Debug, "DosCommand.Execute() Error = " + e.ToString() );
                // Null means the process could not be started or read; a command that runs but
                // fails still returns its captured text, which may be empty.
                return ( null );
            }
        }
    }
}
