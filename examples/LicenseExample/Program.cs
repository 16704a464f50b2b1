/*
 * Calls each public License operation once, in a fixed sequence, against a local registration
 * server and prints what it returns. It starts from a deleted licence file in a temp folder, so
 * the first checks run with no file present. Static fields of License are changed on the way, so
 * later calls see those settings.
 */
using System;
using System.IO;
using System.Threading;
using EnvironmentVariables;
using LicenseNS;
using LicenseClass = LicenseNS.License;

namespace LicenseExample
{
    /// <summary>
    /// Runs the licence calls against the registration-service stand-in and prints each result.
    /// Usage: LicenseExample.exe [serial key] [software id]. REG_SERVICE_ADDRESSES names the
    /// service; without it the stand-in's default address on 127.0.0.1:54942 is used.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // An address already set in the environment wins; only an empty or missing one is
            // replaced.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("REG_SERVICE_ADDRESSES")))
                Environment.SetEnvironmentVariable("REG_SERVICE_ADDRESSES", "http://127.0.0.1:54942/RegistrationService/TELVOTRORegistrationService.svc");
            string serial = args.Length > 0 ? args[0] : "EXAMPLEKEY1LD0045";
            string softwareID = args.Length > 1 ? args[1] : "ExampleSoftware";
            string folder = Path.Combine(Path.GetTempPath(), "license_example");
            Directory.CreateDirectory(folder);
            string licenseFile = Path.Combine(folder, "license.lic");
            // The folder is created first, as File.Delete throws if the folder is missing but not
            // if only the file is.
            File.Delete(licenseFile);

            var license = new LicenseClass(softwareID, licenseFile, "1.0", true);
            Console.WriteLine("checkLicense() without a file: " + license.checkLicense());
            Console.WriteLine("checkLicense(true): " + license.checkLicense(true));

            string info;
            bool registered = license.register(serial, softwareID, out info);
            Console.WriteLine("register(" + serial + "): " + registered + ", info " + (info ?? "null") + ", file written: " + File.Exists(licenseFile));

            // Static and global: set before getDaysLeft and left on for the rest of the run.
            LicenseClass.CHECK_LICENSE_EXPIRATION = true;
            Console.WriteLine("days left " + license.getDaysLeft() + "; TrialForm title: " + new TrialForm(softwareID).Text);

            Console.WriteLine("IsValidLicense(" + serial + "): " + license.IsValidLicense(serial) + ", licence key from file: " + (license.getLicenseKey() ?? "none"));

            // Reads TOTAL_DAYS_OF_TRIAL before DynamicTrialDuration runs below, so it uses the
            // value held at this point.
            license.setExpirationDate(serial, softwareID, DateTime.Now.AddDays(LicenseClass.TOTAL_DAYS_OF_TRIAL).ToString("yyyy-MM-dd"));
            Thread.Sleep(3000);
            Console.WriteLine("setExpirationDate sent to " + string.Join(" ", Util.getAvailableRegServiceIPS()) + " (the stand-in logs it)");

            string request = Path.Combine(folder, "activation.req");
            LicenseClass.createRegistrationFile(serial, softwareID, request);
            Console.WriteLine("createRegistrationFile: " + File.Exists(request) + ", judged as licence: " + license.checkLicenseFile(request, out info));

            Console.WriteLine("precheckKey(" + serial + "): " + LicenseClass.precheckKey(serial) + ", precheckKey(\"AB-12\"): " + LicenseClass.precheckKey("AB-12"));

            LicenseClass.DynamicTrialDuration(serial);
            Console.WriteLine("DynamicTrialDuration(" + serial + "): TOTAL_DAYS_OF_TRIAL = " + LicenseClass.TOTAL_DAYS_OF_TRIAL);
        }
    }
}
