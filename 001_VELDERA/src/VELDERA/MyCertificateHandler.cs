using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;

namespace VELDERA
{
    public class MyCertificateHandler:CertificateHandler {
        private static string PUB_KEY = "";
        private string url;

        public MyCertificateHandler(string url)
        {
            this.url = url;
        }

        protected override bool ValidateCertificate(byte[] certificateData)
        {
            try
            {
                // Accepts the certificate only if a chain to a system-trusted root can be built and
                // it is issued for the host of the request's url; parse errors count as rejection.
                var certificate = new X509Certificate2(certificateData);
                var chain = new X509Chain();
                return chain.Build(certificate) && certificate.MatchesHostname(new Uri(url).DnsSafeHost);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
