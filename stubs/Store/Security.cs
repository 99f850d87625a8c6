// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) (Unity can't run here): the tangles hold the
// stand-in store's public key; CrossPlatformValidator accepts only receipts signed by that key for this application.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() => (byte[])StandInStore.PublicKey.Clone();
    }

    public static class AppleTangle
    {
        public static byte[] Data() => (byte[])StandInStore.PublicKey.Clone();
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class CrossPlatformValidator
    {
        private readonly byte[] _googlePublicKey;
        private readonly string _appBundleId;

        /// <summary>
        /// appleRootCert is ignored here, so no App Store receipt can pass; Unity IAP's validator
        /// uses it to check App Store receipts.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _googlePublicKey = googlePublicKey;
            _appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject receipt, payload;
            byte[] signature;
            try
            {
                receipt = JObject.Parse(unityIAPReceipt);
                payload = JObject.Parse((string)receipt["Payload"]);
                signature = Convert.FromBase64String((string)receipt["Signature"]);
            }
            catch (Exception e)
            {
                throw new IAPSecurityException("Malformed receipt: " + e.Message);
            }
            if ((string)receipt["Store"] != GooglePlay.Name)
                throw new IAPSecurityException("Receipt of an unknown store");

            // The signature is checked as ECDSA over SHA-256; the Google Play receipts that Unity
            // IAP validates carry RSA signatures.
            using (var key = ECDsa.Create())
            {
                try
                {
                    key.ImportSubjectPublicKeyInfo(_googlePublicKey, out _);
                }
                catch (Exception e)
                {
                    throw new IAPSecurityException("Invalid public key: " + e.Message);
                }
                var data = Encoding.UTF8.GetBytes((string)receipt["Payload"]);
                if (!key.VerifyData(data, signature, HashAlgorithmName.SHA256))
                    throw new IAPSecurityException("Invalid receipt signature");
            }
            if ((string)payload["packageName"] != _appBundleId)
                throw new IAPSecurityException("Receipt of another application");

            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt
                {
                    productID = (string)payload["productId"],
                    transactionID = (string)payload["orderId"],
                    purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds((long)payload["purchaseTime"]).UtcDateTime
                }
            };
        }
    }
}
