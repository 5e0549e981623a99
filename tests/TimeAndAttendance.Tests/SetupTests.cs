/*
 * Drives the app's first-run setup screen through AppOnDevice; each test starts a fresh app and
 * checks both the screen text and the saved AppSettings. The tests that fill in the form by hand
 * share FillIn, then check when Accept is enabled and what a failed Accept leaves behind. The QR
 * tests build a scan payload with Payload, which encrypts JSON with the key read by reflection
 * from Security, and feed it in after the scan prompt.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using TimeAndAttendance.Helpers;
using Xunit;

namespace TimeAndAttendance.Tests
{
    /// <summary>
    /// First-run setup, by hand and from the setup QR code.
    /// </summary>
    public class SetupTests
    {
        /// <summary>
        /// Types the device name into the field found by its sample text, and the address and key
        /// into the fields after their labels.
        /// </summary>
        private static void FillIn(AppOnDevice aodApp, string strUri, string strKey)
        {
            aodApp.Do("type", "John's Phone", "Kiosk1");
            aodApp.DoAfter("type", "Server Address:", strUri);
            aodApp.DoAfter("type", "Access Key:", strKey);
        }

        [Fact]
        public void AcceptNeedsANameAnAbsoluteAddressAndAKey()
        {
            using AppOnDevice aodApp = new AppOnDevice().Start();

            FillIn(aodApp, "127.0.0.1", "key");
            Assert.Contains("[button] Accept (disabled)", aodApp.Read());

            FillIn(aodApp, aodApp.Url, "key");
            Assert.DoesNotContain("Accept (disabled)", aodApp.Read());

            // Clearing only the name disables Accept again, even though the address and key are
            // still valid.
            aodApp.Do("type", "John's Phone", "");
            Assert.Contains("[button] Accept (disabled)", aodApp.Read());
        }

        [Theory]
        [InlineData("http://127.0.0.1:1", "kiosk-demo-key", "Could not contact server.")]
        [InlineData(null, "wrong-key", "The API key is not valid.")]
        public void AFailedAcceptShowsWhyAndSavesNothing(string strUri, string strKey, string strAlert)
        {
            using AppOnDevice aodApp = new AppOnDevice().Start();

            // A null address in the data means the app's own server URL, so in that case only the
            // key is wrong. Port 1 on the loopback address is the unreachable case.
            FillIn(aodApp, strUri ?? aodApp.Url, strKey);
            aodApp.Do("tap", "[button] Accept");

            aodApp.WaitFor("ALERT Error: " + strAlert);
            // ApiUri stays empty and the setup screen remains, so nothing was saved.
            Assert.Equal("", AppSettings.ApiUri);
            Assert.Contains("== Initial Setup ==", aodApp.Read());
        }

        private static string Payload(object objBarcode)
        {
            // Reads the private static AES key by reflection, so the test encrypts with the same
            // key the app decrypts with.
            byte[] abytKey = (byte[])typeof(Security).GetField("ms_abytKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            using Aes aAes = Aes.Create();
            aAes.Key = abytKey;
            byte[] abytCipher = aAes.EncryptCbc(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(objBarcode)), aAes.IV);
            // The random IV goes in front of the ciphertext and the whole is Base64-encoded, the
            // form the scan step accepts in the next test.
            return Convert.ToBase64String(aAes.IV.Concat(abytCipher).ToArray());
        }

        [Fact]
        public void TheSetupQrCodeSavesTheSettingsAndOpensLogOn()
        {
            using AppOnDevice aodApp = new AppOnDevice().Start();

            aodApp.Do("tap", "Scan Setup QR Code");
            aodApp.WaitFor("Scan your setup QR code now.");
            aodApp.Say("scan " + Payload(new { DeviceName = "Gate Kiosk", ApiUri = aodApp.Url, ApiKey = aodApp.Server.Data.ApiKey, SettingsPassword = "2468", EmployeeCodes = new[] { "1001", "1003" } }));

            aodApp.WaitFor("== Log On ==");
            Assert.Equal("Gate Kiosk", AppSettings.DeviceName);
            Assert.Equal("2468", AppSettings.SettingsPassword);
            // EmployeeCodes from the payload become EmployeeFilter.
            Assert.Equal(new[] { "1001", "1003" }, AppSettings.EmployeeFilter);
        }

        [Fact]
        public void ACodeThatDoesNotDecryptIsRefused()
        {
            using AppOnDevice aodApp = new AppOnDevice().Start();

            aodApp.Do("tap", "Scan Setup QR Code");
            aodApp.WaitFor("Scan your setup QR code now.");
            // Base64 of zero bytes is not a payload made by Payload, so the app must show the
            // barcode error and keep ApiUri empty.
            aodApp.Say("scan " + Convert.ToBase64String(new byte[48]));

            aodApp.WaitFor("ALERT Barcode Error: This doesn't appear to be a valid setup barcode.");
            Assert.Equal("", AppSettings.ApiUri);
        }
    }
}
