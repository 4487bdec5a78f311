/*
 * Hosts a Windows Forms UserPsapi camera viewer inside gridBack through a WindowsFormsHost,
 * building it once from the constructor or Loaded and disposing it on Unloaded. StartLiveCamera
 * stops any current stream, sets up the connection, optionally checks the server certificate
 * through CertValidation first, then opens and plays live video, reporting any failure as false.
 * StopVideo, DispFaceFrame and SaveJpeg all work on the same _psapi instance. After Unloaded it is
 * null, so those calls return false or do nothing until a later Loaded rebuilds it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Forms.Integration;
using Lib_CFaceDetect;
using LIBFacePluginCmn;
using Lib_ipropsapi;
using System.Diagnostics;
using System.ComponentModel;

namespace PersonRegist
{
    /// <summary>
    /// PsapiView.xaml の相互作用ロジック
    /// </summary>
    public partial class UCPsapiView : UserControl
    {
        /// <summary>
        /// Null means the component is not built yet or was disposed; StartLiveCamera, StopVideo
        /// and SaveJpeg test for this, while DispFaceFrame relies on its catch.
        /// </summary>
        private UserPsapi _psapi = null;
        /// <summary>
        /// Kept so that Unloaded removes the same host it added to gridBack.
        /// </summary>
        private WindowsFormsHost _whost = null;

        /// <summary>
        /// http以外のエラー
        /// (サーバ証明書検証エラーの種別)
        /// </summary>
        public int certValidationErr { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCPsapiView()
        {
            InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                CreatePSAPI();
            }

            certValidationErr = 0;
        }

        /// <summary>
        /// PSAPIコンポーネント生成
        /// </summary>
        void CreatePSAPI()
        {
            // The null guard stops the constructor and Loaded from adding two hosts; once Unloaded
            // has nulled _psapi, a later Loaded builds a fresh one.
            if (_psapi == null)
            {
                WindowsFormsHost whost = new WindowsFormsHost();
                _psapi = new UserPsapi();
                _psapi.OnError += new EventHandler<OnErrorArgs>(_psapi_OnError);
                _psapi.OnErrorEnable = 1;
                whost.Child = (System.Windows.Forms.Control)_psapi;
                _whost = whost;
                // Grid配置
                gridBack.Children.Add(whost);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // PSAPIコンポーネント生成
                CreatePSAPI();
            }
        }
        void _psapi_OnError(object sender, OnErrorArgs e)
        {
            Trace.WriteLine("_psapi_OnError:" + e.errorCode + ":" + e.description);

            if (e.errorCode < 0)
            {
                // The code is read by text position: the first two characters give the class ("-2"
                // or "-3") and characters 6 to 8 give the detail; a negative code shorter than
                // nine characters gives detail 0.
                string codeText = e.errorCode.ToString();
                string errtype = codeText.Substring(0, 2);
                // Example: -20012345 has nine characters, so errtype is "-2" and errCode comes
                // from "345"; -1 gives errtype "-1" and errCode 0.
                int errCode = codeText.Length >= 9 ? CommonUtil.GetInt(codeText.Substring(6, 3)) : 0;

                // PSAPIエラー
                if (errtype == "-2")
                {
                }
                else if (errtype == "-3")
                {
                    if (errCode != 709)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// ストリーミング開始
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <param name="port"></param>
        /// <param name="channel"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="fUseSSL"></param>
        /// <returns></returns>
        public bool StartLiveCamera(string ipAddr, int port, int channel, string userName, string password, bool fUseSSL)
        {
            try
            {
                if (_psapi == null)
                {
                    return false;
                }

                // Closing any earlier stream first lets a second call switch cameras without
                // leaving the previous connection open.
                this.StopVideo();

                // The converted address is used for both the PSAPI connection and the certificate
                // check, so both reach the same host.
                ipAddr = CommonUtil.ConvertHostNameToIpAddress(ipAddr);

                _psapi.DeviceType = 2; // dsNetworkCamera
                _psapi.IPAddr = ipAddr;
                _psapi.HttpPort = port;
                _psapi.HttpTimeout = 30;
                _psapi.UserName = userName;
                _psapi.Password = password;
                _psapi.StreamFormat = 0;
                _psapi.JPEGResolution = 640;
                _psapi.MPEG4Resolution = 640;
                _psapi.H264Resolution = 640;
                _psapi.PictureFitMode = 0;
                _psapi.SecureCommunicationMode = fUseSSL ? 1 : 0;

                // Reset on every attempt, so after a false return it holds a certificate error
                // only when this call's check failed; Open, PlayLive or non-SSL failures leave it
                // 0.
                this.certValidationErr = 0;

                if (fUseSSL == true)
                {
                    // サーバ証明書検証（PSAPI接続エラー回避の為）
                    var certValid = CertValidation.Instanse;
                    // Cleared before the check so that the value copied into certValidationErr
                    // below comes from this check.
                    certValid.customSslPolicyError = 0; //エラー初期化
                    if (!certValid.ConnectCameraAndCheck(ipAddr, port, userName, password))
                    {
                        // エラーあり
                        // サーバ証明書エラーを保持しておく
                        this.certValidationErr = certValid.customSslPolicyError;
                        return false;
                    }
                }

                int ret = _psapi.Open();
                // Open signals failure with a negative value, while PlayLive below treats any
                // non-zero value as failure.
                if (ret < 0)
                {
                    System.Diagnostics.Trace.WriteLine("PSAPI:Open Error. ret=" + ret);
                    return false;
                }

                // Channel 0 is mapped to 1, and every other value is passed through unchanged.
                if (channel == 0)
                {
                    channel = 1; //最初のチャンネルは1から
                }

                ret = _psapi.PlayLive(channel, 0);
                if (ret != 0)
                {
                    System.Diagnostics.Trace.WriteLine("PSAPI:PlayLive Error. ret=" + ret);
                    return false;
                }
            }
            catch
            {
                // Any exception, including one from the certificate check, is turned into false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 人物枠表示設定
        /// </summary>
        /// <param name="frameOn"></param>
        /// <returns></returns>
        public bool DispFaceFrame(bool frameOn)
        {
            try
            {
                int setValue = frameOn == true ? 1 : 0;    // 0:OFF　1:ON

                // There is no null test here, so after Unloaded the resulting exception is caught
                // and false is returned.
                int ret = _psapi.SetIntelligentView(5, setValue); // Face認証枠表示
                if (ret != 0)
                {
                    System.Diagnostics.Trace.WriteLine("PSAPI:SetIntelligentView Error. ret=" + ret);
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_psapi != null)
            {
                // The stream is stopped before its host is removed and the component disposed.
                this.StopVideo();

                if (_whost != null)
                {
                    gridBack.Children.Remove(_whost);
                    _whost = null;
                }

                _psapi.Dispose();
                // Nulling lets a later Loaded recreate the component and makes the other methods
                // skip their work.
                _psapi = null;
            }
        }

        /// <summary>
        /// ストリーミング停止
        /// </summary>
        public void StopVideo()
        {
            if (_psapi != null)
            {
                int status = _psapi.GetPlayStatus;
                // A negative status skips PlayControl, but ClearImage and Close still run.
                if (status == 0)
                {
                    // 一時停止中なら再生に戻す
                    _psapi.PlayControl(1, 1, 0);
                }
                else if (status >= 1)
                {
                    // 動画再生中なら停止する
                    _psapi.PlayControl(0, 1, 0);
                }

                // 映像をクリアする
                _psapi.ClearImage();

                // Close runs even when nothing was opened, since StartLiveCamera calls StopVideo
                // before each Open.
                _psapi.Close();
            }
        }


        public bool SaveJpeg(string filename)
        {
            // Short-circuit evaluation keeps SaveJpegImage from running on a null component, and
            // any non-zero result counts as failure.
            if ((_psapi != null) && (_psapi.SaveJpegImage(filename) == 0))
            {
                return true;
            }
            return false;
        }
    }
}
