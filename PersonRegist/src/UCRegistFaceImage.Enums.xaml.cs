using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using PersonRegist.Properties;


namespace PersonRegist
{
    /// <summary>
    /// 顔写真登録画面
    /// </summary>
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {

        /// <summary>
        /// 登録方法
        /// </summary>
        public enum REGIST_CLASS
        {
            /// <summary>
            /// 新規登録（表示画像）
            /// </summary>
            DISP_NEW = 0,
            /// <summary>
            /// 新規登録（ファイル選択）
            /// </summary>
            FILE_NEW,
            /// <summary>
            /// 追加登録（ファイル選択）
            /// </summary>
            FILE_ADD,
            /// <summary>
            /// 追加登録（表示画像）
            /// </summary>
            DISP_ADD
        }
        /// <summary>
        /// サーバ状態
        /// </summary>
        public enum SERVER_STATUS
        {
            /// <summary>
            /// サーバ-OK
            /// </summary>
            SERVER_OK = 0,
            /// <summary>
            /// サーバ切断
            /// </summary>
            DISCONNECT,
            /// <summary>
            /// 登録上限オーバー
            /// </summary>
            REGIST_MAX,
            /// <summary>
            /// 表示上限オーバー
            /// </summary>
            DISPLAY_MAX
        }
    }
}
