using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;

namespace VELDERA
{
    public class MyCertificateHandler:CertificateHandler {
        private static string PUB_KEY = "";

        protected override bool ValidateCertificate(byte[] certificateData)
        {
            try
            {
                // Accepts the certificate only if a chain to a system-trusted root can be built;
                // parse errors count as rejection.
                var certificate = new X509Certificate2(certificateData);
                var chain = new X509Chain();
                return chain.Build(certificate);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
