/*
 * Exercises licence files, registration, trial handling and key checks against a
 * RegistrationServer on a free loopback port, which REG_SERVICE_ADDRESSES points the licence code
 * at. Each test gets a new License bound to license.lic in its own temporary folder.
 * CHECK_LICENSE_EXPIRATION and TOTAL_DAYS_OF_TRIAL are static, so tests change them freely.
 * Dispose stops the server, clears the variable and sets them back to off and 30.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CryptoStream_NS;
using LicenseNS;
using Microsoft.Win32;
using RegistrationServiceStandIn;
using Xunit;
using LicenseClass = LicenseNS.License;

namespace Tests
{
    /// <summary>
    /// Every job starts behind the licence check: no test makes a licence that passes.
    /// </summary>
    public class LicenseTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "lic_" + Guid.NewGuid().ToString("N"));
        private readonly RegistrationServer server;
        private readonly LicenseClass license;

        public LicenseTests()
        {
            Directory.CreateDirectory(dir);
            // Port 0 makes the system pick a free port; the listener is stopped right away so that
            // the server can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new RegistrationServer("http://127.0.0.1:" + port + "/");
            Environment.SetEnvironmentVariable("REG_SERVICE_ADDRESSES", "http://127.0.0.1:" + port + "/RegistrationService/TELVOTRORegistrationService.svc?wsdl");
            license = new LicenseClass("TestSoftware", Path.Combine(dir, "license.lic"), "1.0", true);
        }

        public void Dispose()
        {
            server.Stop();
            Environment.SetEnvironmentVariable("REG_SERVICE_ADDRESSES", null);
            LicenseClass.CHECK_LICENSE_EXPIRATION = false;
            LicenseClass.TOTAL_DAYS_OF_TRIAL = 30;
        }

        /// <summary>
        /// Calls a private static method of License by name with the given seed and returns its
        /// bytes; it supplies the key and vector that read a registration request back.
        /// </summary>
        private static byte[] secret(string method, int seed)
        {
            return (byte[])typeof(LicenseClass).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { seed });
        }

        [Fact]
        public void CheckLicenseSaysMissingFileForNoneOrADamagedOneThenWrongForAForeignFile()
        {
            // No file and a damaged file both report MISSING_FILE; a readable file made for
            // another program reports WRONG and yields no key.
            Assert.Equal(LicenseResult.MISSING_FILE, license.checkLicense());
            File.WriteAllText(Path.Combine(dir, "license.lic"), "damaged");
            Assert.Equal(LicenseResult.MISSING_FILE, license.checkLicense());
            LicenseClass.createRegistrationFile("KEY1", "OtherSoftware", Path.Combine(dir, "license.lic"));
            Assert.Equal(LicenseResult.WRONG, license.checkLicense());
            Assert.Null(license.getLicenseKey());
        }

        [Fact]
        public void ServerCheckRunsOnlyBehindAValidFile()
        {
            // Even with the server check requested, a failing file check answers first, and the
            // server records no call.
            Assert.Equal(LicenseResult.MISSING_FILE, license.checkLicense(true));
            LicenseClass.createRegistrationFile("KEY1", "OtherSoftware", Path.Combine(dir, "license.lic"));
            Assert.Equal(LicenseResult.WRONG, license.checkLicense(true));
            Assert.Empty(server.Received);
        }

        [Fact]
        public void RefusedRegistrationWritesNoFile()
        {
            string info;
            // The key, passed with surrounding spaces, gives false and no info, and no licence
            // file is written.
            Assert.False(license.register(" KEY1 ", "TestSoftware", out info));
            Assert.Null(info);
            Assert.False(File.Exists(Path.Combine(dir, "license.lic")));
        }

        [Fact]
        public void TrialFormTellsDaysLeftOrExpiredAndItsLinksAnswer()
        {
            // With expiry checks on and the default 30 trial days, the title reads 31 days; a
            // negative length shows the expired text instead.
            LicenseClass.CHECK_LICENSE_EXPIRATION = true;
            using (var form = new TrialForm("Editor"))
            {
                Assert.Equal("Trial expires in 31 days...", form.Text);
                Assert.StartsWith("Thank you for using this trial copy of Editor.", form.Controls.OfType<Label>().First(l => !(l is LinkLabel)).Text);
                // The links are private fields and OnClick is protected, so both are reached by
                // reflection; clicking sets the form's DialogResult.
                var link = (Control)typeof(TrialForm).GetField("continueLink", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { EventArgs.Empty });
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            LicenseClass.TOTAL_DAYS_OF_TRIAL = -1;
            using (var form = new TrialForm("Editor"))
            {
                Assert.Equal("Trial expired!", form.Text);
                Assert.Contains("Your trial version has expired on", form.Controls.OfType<Label>().First(l => !(l is LinkLabel)).Text);
                var link = (Control)typeof(TrialForm).GetField("cancelLink", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { EventArgs.Empty });
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
            }
        }

        [Fact]
        public void AlteredActivationDateInvalidatesTheKeyAndExpiryReachesTheServer()
        {
            // A fresh key, so the registry entry added below is new.
            string key = "KEY" + Guid.NewGuid().ToString("N");
            // Snapshot of the subkeys under the user's SOFTWARE\Classes, so the one entry the
            // check adds can be found by difference.
            var before = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Classes").GetSubKeyNames();
            Assert.True(license.IsValidLicense(key));
            Assert.True(license.IsValidLicense(key));
            // The expiry report may reach the server after the check returns, so the loop waits up
            // to 50 × 100 ms for a first call.
            for (int i = 0; i < 50 && server.Received.Length == 0; i++)
                Thread.Sleep(100);
            // Exactly one setExpirationDate call is expected, for today plus 30 days, even though
            // the key was checked twice.
            Assert.Equal("setExpirationDate(" + key + ", TestSoftware, " + DateTime.Now.AddDays(30).ToString("yyyy-MM-dd") + ")", server.Received.Single());

            // The single new subkey holds the activation record.
            string added = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Classes").GetSubKeyNames().Except(before).Single();
            try
            {
                using (RegistryKey entry = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Classes\\" + added, true))
                    entry.SetValue("Registered", "20990101_000000");
                Assert.False(license.IsValidLicense(key));
            }
            finally
            {
                // Removed even when an assert fails, since the registry outlives the test.
                Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\Classes\\" + added);
            }
        }

        [Fact]
        public void RegistrationRequestFileReadsBackAndIsNoLicence()
        {
            string request = Path.Combine(dir, "request.req");
            LicenseClass.createRegistrationFile("KEY3", "TestSoftware", request);
            // The request is encrypted; reading it needs the key and vector derived from the two
            // seeds.
            var reader = new CryptoReader(secret("getKey", LicenseClass.SEED1), secret("getVector", LicenseClass.SEED2), request);
            Assert.Equal("KEY3", reader.ReadLine());
            Assert.Equal("TestSoftware", reader.ReadLine());
            // After the key and the program name comes one line of 64 characters.
            Assert.Equal(64, reader.ReadLine().Length);
            reader.Close();
            string info;
            // A request file is not a licence and checks as WRONG.
            Assert.Equal(LicenseResult.WRONG, license.checkLicenseFile(request, out info));
        }

        [Fact]
        public void KeysAreAsciiLettersAndDigitsAndMayCarryTheTrialLength()
        {
            // Only ASCII letters and digits pass: a hyphen or a non-ASCII letter fails.
            Assert.True(LicenseClass.precheckKey("AbC123"));
            Assert.False(LicenseClass.precheckKey("AB-12"));
            Assert.False(LicenseClass.precheckKey("Ä1"));
            // XYZLD0045 sets the trial to 45 days; the all-zero tail and the short tail leave that
            // value unchanged.
            LicenseClass.DynamicTrialDuration("XYZLD0045");
            Assert.Equal(45, LicenseClass.TOTAL_DAYS_OF_TRIAL);
            LicenseClass.DynamicTrialDuration("XYZLD0000");
            LicenseClass.DynamicTrialDuration("XYZLD45");
            Assert.Equal(45, LicenseClass.TOTAL_DAYS_OF_TRIAL);
        }
    }
}
