/*
 * Registers a fixed list of .ax and .ocx component files with the system by running regsvr32 in
 * silent mode for each one through the shared DosCommand instance. Each path starts with .\, so it
 * is resolved against the working directory that the spawned command interpreter inherits from
 * this process. The registrations run one after another, each waiting for its process to end. The
 * returned output is discarded, so a file that fails to register does not stop the rest.
 */
namespace Lorvolin.Bus.Asx.FW.DosCommandLib
{
    using Lorvolin.Bus.Asx.FW.APLogLib;

    /// <summary>
    /// システムコマンド制御ラッパークラス
    /// ※このクラスは生成しないでください
    /// </summary>
    public class RegisterCommand
    {
        /// <summary>
        /// NoInstance Designパターン 特殊Singletonアクセス
        /// </summary>
        static RegisterCommand _registerCommand;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private RegisterCommand()
        {
            
        }

        /// <summary>
        /// NoInstance Designパターン 特殊Singletonアクセス
        /// クラスのインスタンス・アクセス
        /// </summary>
        public static RegisterCommand Instance
        {
            get
            {
                // Created on first access; later calls return the same object.
                if ( _registerCommand == null )
                {
                    _registerCommand = new RegisterCommand();
                }

                return _registerCommand;
            }
        }

        public void RegisterComponent()
        {
            // This trace entry is written once per call, before any registration, and
            // DosCommand.Execute adds its own trace line for each of the 22 commands that follow.
            APLog.Print( "TRACE", APLog.LogLevel.Debug, "RegisterCommand.RegisterComponent()" );

            //Component Registration from DLL
            // regsvr32の”/s”は、サイレントモードでの登録
            DosCommand.Instance.Execute( @"regsvr32 /s .\G726HTTPReceiverAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\G726HTTPReceiverPlayAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\G726HttpSenderAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\G726RTPRPHAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\G726RTPSPHAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\H264RTPRPH.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\HTTPReceiverAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\HTTPReceiverPushAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\MP4RTPRPHAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\MPEG4VideoDecoder2AS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\MSRLRTPReceiverAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\MSRLRTPReceiverAudioAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\MSRLRTPSenderAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\pg726dec.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\pg726enc.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\PlaybackAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\PMCK264DecodeFilterAS.ax" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\RTSPReceiverAS.ax" );


            //Component Registration from OCX
            DosCommand.Instance.Execute( @"regsvr32 /s .\HDVideo.ocx" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\WebAudioAS.ocx" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\WebMediaAS.ocx" );
            DosCommand.Instance.Execute( @"regsvr32 /s .\WebVideoAS.ocx" );
        }
    }
}
