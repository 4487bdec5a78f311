using System;
using System.Net;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// SSLサーバ証明書の利用: the check of a camera's certificate before its stream is opened.
    /// </summary>
    partial class CertValidation
    {
        /// <summary>
        /// カメラ接続と証明書検証: connects to the camera over HTTPS with the user's credentials, so that the server
        /// certificate goes through ValidateServerCertificate. False, with customSslPolicyError set, when the
        /// certificate fails the policy or the camera refuses the connection; any answer of the camera (also an
        /// HTTP error) passes.
        /// </summary>
        public bool ConnectCameraAndCheck(string ipAddr, int port, string userName, string password)
        {
            var request = (HttpWebRequest)WebRequest.Create(new UriBuilder(Uri.UriSchemeHttps, ipAddr, port).Uri);
            request.Credentials = new NetworkCredential(userName, password);
            try
            {
                request.GetResponse().Close();
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    ex.Response.Close();
                }
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    customSslPolicyError = (int)SslPolicyErrorsJsonCustom.HttpsConnectionRefused;
                }
            }
            return customSslPolicyError == 0;
        }
    }
}
