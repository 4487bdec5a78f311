/*
 * Declares two contracts: a set of certificate and connection error codes, and the interface a
 * face-matching view exposes to its host. Each code is a distinct bit value, so a single int can
 * carry several codes at once. The interface covers size and window-geometry exchange, display
 * toggles, culture and date formatting, and several ways of showing the view. It also declares two
 * events that the host can subscribe to.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// Each named code has its own bit, so ExpiredDate | NameMismatch gives 6, and None (0) means
    /// no bit is set. The enum has no Flags attribute, so a combined value such as 6 formats as its
    /// number rather than as names.
    /// </summary>
    public enum SslPolicyErrorsJsonCustom
    {
        //
        // 概要:
        //     System.Net.Security.SslStream サーバー証明書で、エラーがない場合は None を使用します。
        None = 0,
        //
        // 概要:
        //     System.Net.Security.SslStream ではリモート証明書のチェーンが使用不可能です。これは、X509Chain で返される
        //     ChainStatus プロパティをチェックした結果、リモート証明書に関する次の情報が見つかった場合に発生します。
        //     * ChainStatus.PartialChain
        //     * ChainStatus.UntrustedRoot
        //     * ChainStatus.RevocationStatusUnknown
        //     * ChainStatus.RevocationFailure
        CertificateErrors = 1,
        //
        // 概要:
        //     有効期限が切れています。
        ExpiredDate = 2,
        //
        // 概要:
        //     SslStreams ServerCertificateValidationCallback は、名前が一致しないことがあることを示します。
        NameMismatch = 4,
        //
        // 概要:
        //     接続するときに使用された IP アドレスタイプが除外されました。
        ExclusionIpAddressType = 8,
        // 概要:
        //     常時接続HTTPSでHTTP接続を受信しました。
        HttpsConnectionRefused = 16
    }
}

namespace Lorvolin.FaceMatching
{
    public interface IFaceMatchingBase
    {
        double Width { get; set; }

        /// <summary>
        /// Both events use plain EventHandler, so any detail has to travel in the sender or in an
        /// EventArgs subclass.
        /// </summary>
        event EventHandler onMsgDisplay;

        event EventHandler onOpeLogWrite;

        bool AlarmAutoChange { get;set; }  

        bool SimilarityVisibled { get; set; }

        bool ReportPageVisibled { get; set; }

        int StartPage { get; set; }

        int ThumbSlideValue { get; }

        bool GetLatestAlarm { get; set; }

        bool ConfirmAlmDel { get; set; }

        bool IsAlarmDeletePerfectry { get; set; }

        string OpeLogStartUpParameter { get; set; }

        void SetupDataFromXML();

        void Close();

        void Show(bool def, int settingWidth);

        void ShowByAlarm(bool def, int settingWidth);

        void ShowByAlarmListClick(bool def, int settingWidth);

        void SetWidth(double wd, bool def);

        void SelectAlarmTab();

        void Dispose();

        void ThisFaceTo1Click(object sender, UserControls.TimelineIconContextMenuEventArgs e);

        void ThisFaceTo2Click(object sender, UserControls.TimelineIconContextMenuEventArgs e);

        void SetDayFormat(int dayType, int timeType);

        void SetCulture(int langType);

        void SetFaceData(System.Collections.Generic.Dictionary<string, int> setting);

        #region SetDispDataとGetDispDataのメンバ定義
        //メインウィンドウ画面サイズデータ変更
        void SetDispData(int top, int left, int width, int height, int maximized);

        //メインウィンドウ画面サイズデータ取得
        bool GetDispData(out int top, out int left, out int width, out int height, out int maximized);
        #endregion

        /// <summary>
        /// The minimum sizes are whole ints, while Width is a double.
        /// </summary>
        int MinWidth { get; }

        int MinHeight { get; }
    }
}
