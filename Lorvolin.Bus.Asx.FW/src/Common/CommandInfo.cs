/*
 * Bundles a command status, the command and an extra object into one value for command listeners.
 * All three are set once by the constructor and are only read afterwards. None is checked, so any
 * of them may be null.
 */
namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// コマンド情報を持つクラス.
    /// </summary>
    /// <remarks>コマンドリスナーへCommandStatus、command、AdditionalInfoをセットで渡すための型.</remarks>
    public class CommandInfo
    {
        /// <summary>
        /// Assigned only in the constructor. No setters exist, so an instance never changes after
        /// creation.
        /// </summary>
        CommandStatus _commandStatus;
        ICommand _command;
        object _additionalInfo;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="commandStatus">コマンドステータス</param>
        /// <param name="command">コマンド</param>
        /// <param name="additionalInfo">追加情報</param>
        public CommandInfo(CommandStatus commandStatus, ICommand command, object additionalInfo)
        {
            // Values are stored as given, with no validation, so callers must not rely on
            // CommandInfo to reject missing data.
            _commandStatus = commandStatus;
            _command = command;
            _additionalInfo = additionalInfo;
        }

        /// <summary>
        /// コマンドステータス.<br />
        /// プロパティ.
        /// </summary>
        public CommandStatus CommandStatus
        {
            get
            {
                return _commandStatus;
            }
        }

        /// <summary>
        /// コマンド.<br />
        /// プロパティ.
        /// </summary>
        public ICommand Command
        {
            get
            {
                return _command;
            }
        }

        /// <summary>
        /// 追加情報.<br />
        /// プロパティ.</summary>
        public object AdditionalInfo
        {
            get
            {
                return _additionalInfo;
            }
        }
    }
}
