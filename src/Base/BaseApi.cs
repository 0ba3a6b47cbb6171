using System;
using System.Security.Cryptography;
using System.Text;

namespace CynoNo.Base
{
    /// <summary>
    /// Signs requests to the notebook service. A signature is valid until its expiry time, taken
    /// on the service's clock when useServerTime is set, which is why ApiHelper syncs the clocks
    /// before signing in.
    /// </summary>
    public static class BaseApi
    {
        private const string AccessKeyId = "cynono-office-addin";
        private const string AccessPassword = "c7f3e1a9-notebook-addin-key";

        /// <summary>
        /// Seconds by which this machine's clock is ahead of the service's; set by SyncEpochTime.
        /// </summary>
        public static long _localEpochDifference;

        public static long GetLocalEpochTime()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// Returns the signature parameters to append to a request URL whose query is already
        /// open, so the result begins with an ampersand.
        /// </summary>
        public static string CreateAuthenticationSignatureForApiMethod(string apiMethod, bool useServerTime)
        {
            long expires = GetLocalEpochTime() + 300;
            if (useServerTime)
            {
                expires -= _localEpochDifference;
            }

            string expiresText = expires.ToString();
            string signature;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(AccessPassword)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(AccessKeyId + apiMethod + expiresText)));
            }

            return $@"&akid={Uri.EscapeDataString(AccessKeyId)}" +
                $@"&expires={Uri.EscapeDataString(expiresText)}" +
                $@"&sig={Uri.EscapeDataString(signature)}";
        }
    }
}
