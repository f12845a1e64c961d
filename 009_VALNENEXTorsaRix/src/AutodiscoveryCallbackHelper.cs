/*
 * Certificate check used while DoAutodiscoverService runs: accepts a server certificate only without
 * SSL policy errors (as BMDEWSClient's own check does) and writes down every certificate it is shown
 * in _Certificates, and the URL of the request that showed it in _RedirectionUrls.
 */
namespace VALNENEX.TorsaRix {
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    public class AutodiscoveryCallbackHelper {
        public string _Certificates = string.Empty;
        public string _RedirectionUrls = string.Empty;

        public bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            WebRequest lRequest = sender as WebRequest;
            if (lRequest != null)
                this._RedirectionUrls += lRequest.RequestUri + "\r\n";
            if (certificate != null)
                this._Certificates += "Subject: " + certificate.Subject + "\r\nIssuer: " + certificate.Issuer +
                    "\r\nSerial: " + certificate.GetSerialNumberString() + "\r\nValid: " + certificate.GetEffectiveDateString() +
                    " - " + certificate.GetExpirationDateString() + "\r\nPolicyErrors: " + sslPolicyErrors + "\r\n\r\n";
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
