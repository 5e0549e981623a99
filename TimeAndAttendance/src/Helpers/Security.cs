using System;
using System.Security.Cryptography;

namespace TimeAndAttendance.Helpers
{
    public static class Security
    {
        /// <summary>
        /// The AES-256 key the setup QR code is encrypted with.
        /// </summary>
        private static readonly byte[] ms_abytKey = Convert.FromBase64String("q3Tz8w1kV9cR2mN5pL7xY0bH4jF6gD8sA2eW1uK3tQo=");

        /// <summary>
        /// Decrypts AES-CBC data whose first 16 bytes are the IV; throws when it does not decrypt.
        /// </summary>
        public static byte[] DecryptBytes(byte[] abytData)
        {
            using (Aes aAes = Aes.Create())
            {
                byte[] abytIV = new byte[16];
                Array.Copy(abytData, abytIV, abytIV.Length);

                using (ICryptoTransform ictDecryptor = aAes.CreateDecryptor(ms_abytKey, abytIV))
                {
                    return ictDecryptor.TransformFinalBlock(abytData, abytIV.Length, abytData.Length - abytIV.Length);
                }
            }
        }
    }
}
