/*
 * Classifies exceptions against type-name lists read from Exceptions.xml and logs them. It also
 * rethrows exceptions on a UI thread, restarts the application, and passes a user ID through the
 * registry. Instance creates a single object lazily; its constructor creates a control on the
 * calling thread and then calls Load, which fills the critical and illegal lists that
 * HandleException compares against. ThrowException posts an exception to that control's thread,
 * where RethrowException throws it wrapped in AsRethrowException. RebootMe and the registry
 * helpers are static and do not use the instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Lorvolin.Bus.Asx.FW.APLogLib;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using Lorvolin.Bus.Asx.FW.Common;
using Microsoft.Win32;

namespace Lorvolin.Bus.Asx.FW.Exceptions
{
    /// <summary>
    /// 例外マネージャ
    /// </summary>
    public class ExceptionManager : IDisposable
    {
        private static object _syncRoot = new object();
        /// <summary>
        /// Fixed at type initialization; setting XmlPathName only affects Load calls made after it,
        /// including the first one run by Instance.
        /// </summary>
        private static string _fileName = ConstantManager.GetApplicationXmlPath() + "\\Exceptions.xml";

        private List<string> _criticalExceptionNames;
        private List<string> _illegalExceptionNames;
        private XmlDocument _reader;

        private static ExceptionManager _exceptionManager;

        /// <summary>
        /// Gives ThrowException a thread to post to: BeginInvoke runs delegates on the thread that
        /// created this control's handle, which is the thread that first read Instance.
        /// </summary>
        private ThrowExceptionControl _ctrl;

        /// <summary>
        /// ExceptionManagerのImplementationです
        /// </summary>
        private ExceptionManager()
        {
            if (_ctrl == null)
            {
                _ctrl = new ThrowExceptionControl();
            }
            Load();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~ExceptionManager()
        {
            Dispose(false);
        }
        #region Methods

        /// <summary>
        /// データの初期化
        /// </summary>
        public void Load()
        {
            // Both lists are rebuilt on each call, so Load can be run again to pick up an edited
            // file; a missing file or malformed XML throws from XmlDocument.Load.
            _criticalExceptionNames = new List<string>();
            _illegalExceptionNames = new List<string>();
            _reader = new XmlDocument();

			_reader.Load( _fileName );
            XmlDocument doc = ( XmlDocument )_reader.Clone();

            // 重大エラー名を取得してリスト化する
            XmlElement criticalElement = ( XmlElement )doc.GetElementsByTagName( "critical" ).Item( 0 );
            XmlNodeList criticalList = criticalElement.GetElementsByTagName( "type" );
            for( int i = 0; i < criticalList.Count; i++ )
            {
                XmlElement type = ( XmlElement )criticalList.Item( i );
                string name = type.GetAttribute( "name" );
                _criticalExceptionNames.Add( name );
            }

            // 不正エラー名を取得してリスト化する
            XmlElement illegalsElement = ( XmlElement )doc.GetElementsByTagName( "illegal" ).Item( 0 );
            XmlNodeList illegalList = illegalsElement.GetElementsByTagName( "type" );
            for ( int i = 0; i < illegalList.Count; i++ )
            {
                XmlElement type = ( XmlElement )illegalList.Item( i );
                string name = type.GetAttribute( "name" );
                _illegalExceptionNames.Add( name );
            }
        }

        /// <summary>
        /// 例外を処理する
        /// </summary>
        /// <param name="exception">例外</param>
        /// <returns>例外処理結果</returns>
        public ExceptionHandleResult HandleException( Exception exception )
        {
            // Stays Normal for a null exception, for a type in neither list, and when the code
            // below throws before a match is found.
            ExceptionHandleResult result = ExceptionHandleResult.Normal;
            try
            {
                if ( exception == null )
                {
                    APLog.Print( "ExceptionManager", APLog.LogLevel.Debug, "パラメータ:Exceptionがnull" );
                }
                else
                {
                    APLog.Print( "ExceptionManager", APLog.LogLevel.Error, exception.ToString() ); // ログに出力

                    // 例外オブジェクトのタイプを求める
                    Exception ex = exception;
                    // Classification uses the innermost exception. For a TargetInvocationException
                    // wrapping an IOException, type becomes "System.IO.IOException", the full name
                    // that Exceptions.xml entries must match exactly, including case.
                    while ( ex.InnerException != null )
                    {
                        ex = ex.InnerException;
                    }
                    string type = ex.GetType().ToString();

                    // 重大エラーかどうかチェックする
                    for ( int i = 0; i < _criticalExceptionNames.Count; i++ )
                    {
                        if ( type.Equals( _criticalExceptionNames[ i ] ) )
                        {
                            result = ExceptionHandleResult.Critical;
                            break;
                        }
                    }
                    // 不正エラーかどうかチェックする
                    for (int i = 0; i < _illegalExceptionNames.Count; i++)
                    {
                        if (type.Equals(_illegalExceptionNames[i]))
                        {
                            result = ExceptionHandleResult.Illegal;
                            break;
                        }
                    }

                    // Only for unclassified exceptions: builds the same restart command as
                    // RebootMe and logs it. For an entry assembly at C:\App\Foo.exe, the command
                    // is asm200rst.exe in the assembly folder with the argument Foo.exe.
                    if (result == ExceptionHandleResult.Normal)
                    {
                        
                        // EXEファイル名を取得
                        Assembly entryassembly = System.Reflection.Assembly.GetEntryAssembly();
                        string fullPath = entryassembly.Location;
                        int index = fullPath.LastIndexOf('\\');

                        string appPath = ConstantManager.GetAssemblyPath();
                        string exeName = fullPath.Substring(index + 1);

                        // リブート指示プログラムの起動情報を設定する
                        Process p = new Process();
                        p.StartInfo.FileName = string.Format( "{0}\\asm200rst.exe", appPath );
                        p.StartInfo.Arguments = exeName;
                        APLog.Print( "ExceptionManager", APLog.LogLevel.Debug, "Release版なら" + exeName + "を再起動する" );
                    }
                }
            }
            catch ( Exception ex )
            {
                // Any failure above, such as GetEntryAssembly returning null in an unmanaged host,
                // is only logged, and the result reached so far is returned.
                APLog.Print( "ExceptionManager inner Exception", APLog.LogLevel.Error, ex.Message );
            }
            return result;
        }

        /// <summary>
        /// システムを再起動する。
        /// </summary>
        public static void RebootMe()
        {
            APLog.Print( "TRACE", APLog.LogLevel.Debug, "ExceptionManager.RebootMe()");

            Assembly entryassembly = System.Reflection.Assembly.GetEntryAssembly();
            string fullPath = entryassembly.Location;
            // exeName is the text after the last backslash, e.g. Foo.exe from C:\App\Foo.exe; with
            // no backslash the index is -1 and the whole path is used.
            int index = fullPath.LastIndexOf('\\');

            string appPath = ConstantManager.GetAssemblyPath();
            string exeName = fullPath.Substring(index + 1);

            // リブートプログラムを起動する
            Process p = new Process();
            p.StartInfo.FileName = string.Format("{0}\\asm200rst.exe", appPath);
            p.StartInfo.Arguments = exeName;
            // The restart program gets the exe name as its only argument; Environment.Exit(0) then
            // ends this process without returning, so no code after a RebootMe call runs.
            p.Start();

            // アプリケーション終了
            Environment.Exit(0);
        }

        /// <summary>
        /// 例外をスローする
        /// </summary>
        /// <param name="exception">スローする例外</param>
        public void ThrowException( Exception exception )
        {
            // Without a handle the exception is only logged as a warning and nothing is thrown; a
            // null exception still goes through RethrowException and becomes an AsRethrowException
            // with an empty message.
            if ( _ctrl.IsHandleCreated )
            {
                // BeginInvoke returns at once; the throw happens later on the control's thread,
                // not in this caller.
                _ctrl.BeginInvoke( new RethrowExceptionDelegate( RethrowException ), exception );
            }
            else
            {
                APLog.Print( "ExceptionManager.ThrowException", APLog.LogLevel.Warning, 
                    exception != null ? exception.ToString() : "exception == null" );
            }
        }
        /// <summary>
        /// 例外保存用のレジストリからユーザーIDを取得する
        /// </summary>
        /// <returns></returns>
        public static string ReadLogOnInfoFromRegistry()
        {
            // Returns null when the key cannot be opened, the data value is missing, or decoding
            // fails; the catch only logs.
            string userId = null;
            RegistryKey key = null;
            try
            {
                // レジストリにアクセスする
                if (Check64bitOs())
                {
                    // CreateSubKey opens the key under HKEY_CURRENT_USER and creates it if absent,
                    // so a missing key is created rather than reported.
                    key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Wow6432Node\\Lorvolin\\ASM200");
                }
                else
                {
                    key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Lorvolin\\ASM200");
                }
                userId = TdesConverter.Decode("YOUR_ENCRYPTION_KEY", (string)key.GetValue("data"));
            }
            catch (Exception ex)
            {
                APLog.Print("ExceptionManager.ReadLogOnInfoFromRegistry()", APLog.LogLevel.Debug, ex.Message);
                // 何もしない
            }

            // Whenever the key was opened, the data value is deleted after the read attempt,
            // successful or not, so a value written by WriteLogOnInfoToRegistry can be read only
            // once.
            try
            {
                if (key != null)
                {
                    key.DeleteValue("data");
                }
            }
            catch (Exception ex)
            {
                APLog.Print("ExceptionManager.ReadLogOnInfoFromRegistry() delete", APLog.LogLevel.Debug, ex.Message);
            }

            return userId;
        }

        /// <summary>
        /// 取得に失敗した場合の例外保存用レジストリにリモート監視中のユーザーIDを書き込む
        /// </summary>
        /// <param name="userId"></param>
        public static void WriteLogOnInfoToRegistry(string userId)
        {
            try
            {
                RegistryKey key = null;
                // レジストリにアクセスする
                if (Check64bitOs())
                {
                    key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Wow6432Node\\Lorvolin\\ASM200");
                }
                else
                {
                    key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Lorvolin\\ASM200");
                }
                // Overwrites any earlier data value with the string from TdesConverter.Encode,
                // which ReadLogOnInfoFromRegistry reverses with TdesConverter.Decode using the
                // same key text.
                key.SetValue("data", TdesConverter.Encode("YOUR_ENCRYPTION_KEY", userId), RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                APLog.Print("ExceptionManager.WriteLogOnInfoToRegistry()", APLog.LogLevel.Debug, ex.Message);
            }
        }

        # endregion

        # region Property
        /// <summary>
        /// インスタンス取得プロパティ
        /// </summary>
        public static ExceptionManager Instance
        {
            get
            {
                if ( _exceptionManager == null )
                {
                    lock ( _syncRoot )
                    {
                        if ( _exceptionManager == null )
                        {
                            _exceptionManager = new ExceptionManager();
                        }
                    }
                }
                return _exceptionManager;
            }
        }

        /// <summary>
        /// XMLパス名
        /// </summary>
        public static string XmlPathName
        {
            set
            {
                _fileName = value;
            }
            get
            {
                return _fileName;
            }
        }
        #endregion
        #region Implementation
        private delegate void RethrowExceptionDelegate( Exception e );

        private void RethrowException( Exception e )
        {
            throw new AsRethrowException( e );
        }

        /// <summary>
        /// OSのビット数チェック
        /// </summary>
        /// <returns>64bit：true  32bit：false</returns>
        private static Boolean Check64bitOs()
        {
            // On a Windows NT platform, returns true unless the machine-level
            // PROCESSOR_ARCHITECTURE variable is missing or exactly "x86"; any other platform
            // counts as 32-bit. The result picks the Wow6432Node registry path.
            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                String path
                  = System.Environment.GetEnvironmentVariable(
                      "PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine);
                if ((path == null) || (path == "x86"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// ThrowExceptionControl
        /// </summary>
        private class ThrowExceptionControl : Control
        {
            public ThrowExceptionControl()
            {
                // Creates the window handle on the constructing thread so IsHandleCreated becomes
                // true and BeginInvoke has a thread to run on.
                CreateControl();
            }
        }
        #endregion
        #region Dispose パターン

        /// <summary>
        /// 必要に応じて明示的に破棄できるようにする
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// 破棄できる入れ物
        /// </summary>
        /// <param name="disposing">リソリースを解放するかどうか</param>
        protected virtual void Dispose( bool disposing )
        {
                // Only explicit disposal releases the control; afterwards _ctrl is null, so
                // ThrowException must not be called after Dispose.
                if ( disposing )
                {
                    if ( _ctrl != null )
                    {
                        _ctrl.Dispose();
                        _ctrl = null;
                    }
                }
        }
        #endregion
    }
}
