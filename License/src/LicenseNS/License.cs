/*
 * Licenses software to one machine. A machine fingerprint, built from WMI hardware values or from
 * a removable drive when USB keys are enabled, is combined with the software ID through Encryptor
 * to give a key. register sends the serial to each registration service address in turn. When the
 * reply equals the serial encrypted with that key, it writes serial, reply and key as three lines
 * of an encrypted file, which checkLicenseFile and checkLicense read back and recompute for this
 * machine. With CHECK_LICENSE_EXPIRATION set, days left are counted from an activation timestamp
 * and checksum kept under HKCU. Hardware IDs, trial length and the last constructed instance are
 * static and shared process-wide.
 */
using System;
using System.IO;
using System.Management;
using EncryptionFramework;
using CryptoStream_NS;
using Microsoft.Win32;
using EnvironmentVariables;
using License.TELVOTRORegistrationService;
using System.Windows.Forms;
using License.Properties;
using System.Linq;
using System.Text.RegularExpressions;

namespace LicenseNS
{
    public enum LicenseResult
    {
        VALID,
        EXPIRED,
        WRONG,
        MISSING_FILE,
        NO_CONNECTION
    }

    public class License
    {
        /// <summary>
        /// Matches serials that end in "LD" and four digits; DynamicTrialDuration reads those four
        /// digits as the trial length.
        /// </summary>
        private static readonly Regex TRIALDURATIONREGEX = new Regex(@".*LD[0-9]{4}$",RegexOptions.Compiled);
        private static readonly bool ENABLE_DYNAMIC_LICENSE_DURATION = true;

        /// <summary>
        /// SEED1 and SEED2 seed getKey and getVector, which produce the license file's cipher key
        /// and IV; changing either makes existing license files unreadable.
        /// </summary>
        public static readonly int SEED1 = -709099972;
        public static readonly int SEED2 = 1908397704;

        /// <summary>
        /// Only checkLicense takes this lock, so concurrent checks run one at a time but other
        /// public methods are not serialized.
        /// </summary>
        private static readonly object LOCKOBJECT = new object();

        /// <summary>
        /// When false, checkLicense skips the days-left test and register skips the registry
        /// checksum test.
        /// </summary>
        public static bool CHECK_LICENSE_EXPIRATION = false;
        /// <summary>
        /// Static, so a value set by DynamicTrialDuration applies to every instance, to getDaysLeft
        /// and to TrialForm.
        /// </summary>
        public static int TOTAL_DAYS_OF_TRIAL = 30;
        /// <summary>
        /// Overwritten by every constructor call, so Instance is the most recently constructed
        /// License.
        /// </summary>
        private static License instance = null;

        /// <summary>
        /// While false, tryGetUSBKeyID returns false at once, so the file path and machine ID come
        /// from LICENSEFILE and hardware.
        /// </summary>
        private static readonly bool ALLOW_USB_LICENSE_KEYS = false;

        /// <summary>
        /// Registry value names inside the per-license subkey: the activation timestamp and its
        /// encrypted checksum.
        /// </summary>
        private static string REGISTEREDKEY = "Registered";
        private static string CHECKSUMKEY = "Checksum";

        /// <summary>
        /// Hardware ID cache: null means not looked up yet, an empty string means the lookup
        /// failed; once non-null it is not queried again.
        /// </summary>
        private static string SYSID1 = null;
        private static string SYSID2 = null;
        private static string SYSID3 = null;
        private static string SYSID4 = null;


        private readonly string LICENSEFILE;
        private string softwareID;
        /// <summary>
        /// When supplied, register sends and stores this value as the machine key instead of
        /// deriving it from the software ID and machine ID.
        /// </summary>
        private string encryptedSoftwareHardwareID;
        private string versionNr = null;
        private bool isTrial = false;

        /// <summary>
        /// Besides storing its arguments, the constructor makes this object the static Instance
        /// that TrialForm reads.
        /// </summary>
        public License(string softwareID, string licensePath, string versionNr, bool isTrial, string encryptedSoftwareHardwareID = null)
        {
            this.softwareID = softwareID;
            this.LICENSEFILE = licensePath;
            this.encryptedSoftwareHardwareID = encryptedSoftwareHardwareID;
            this.versionNr = versionNr;
            this.isTrial = isTrial;

            instance = this;
            
        }

        public static License Instance
        {
            get
            {
                return instance;
            }
        }

        public LicenseResult checkLicense(bool checkValidityWithServer = false)
        {
            LicenseResult result = LicenseResult.WRONG;

            lock (LOCKOBJECT)
            {
                string licenseInfo = null;
                // The local file must first check as VALID; any other result is returned as it is,
                // apart from the expiry step below, which runs only on VALID.
                result = checkLicenseFile(softwareID, LICENSEFILE, out licenseInfo);
                if (result == LicenseResult.VALID && checkValidityWithServer)
                {
                    // The serial is the first '-'-separated field of licenseInfo, as built by
                    // checkLicenseFile.
                    string[] license = licenseInfo.Split(new char[] { '-' });                    
                    string licenseInfo_FromServer = null;
                    try
                    {                                                
                        // Re-registers with createFile false, so nothing is written; only the
                        // licenseInfo the server path would produce is wanted.
                        register(license[0], softwareID, out licenseInfo_FromServer, false);
                        // A rejected registration leaves licenseInfo_FromServer null, and any
                        // difference in reply or machine key also makes the strings unequal,
                        // giving EXPIRED.
                        result = licenseInfo.Equals(licenseInfo_FromServer) ? LicenseResult.VALID : LicenseResult.EXPIRED;
                    }
                    catch(Exception exc)
                    {
                        // Any exception, including none of the addresses answering, is reported as
                        // NO_CONNECTION rather than as an invalid license.
                        result = LicenseResult.NO_CONNECTION;
                    }
                }
                if (result == LicenseResult.VALID && CHECK_LICENSE_EXPIRATION)
                {
                    if (getDaysLeft() > 0)
                    {
                        result = LicenseResult.VALID;
                    }
                    else
                    {
                        // InvalidateLicense breaks the stored checksum, so later activation
                        // lookups return DateTime.MinValue and the expiry persists even if the
                        // clock is moved back.
                        result = LicenseResult.EXPIRED;
                        InvalidateLicense();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the server update on a background task and returns at once; the caller gets no
        /// result or error.
        /// </summary>
        public  void setExpirationDate(string licenseKey, string softwareID, String date)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() => threadSetExpirationDate( licenseKey,  softwareID,  date));
        }

        private void threadSetExpirationDate(string licenseKey, string softwareID, String date)
        {
            string[] IPS = Util.getAvailableRegServiceIPS();
            bool success = false;
            // Tries each address in order and stops at the first call that does not throw; if all
            // fail, nothing is reported.
            for (int i = 0; i < IPS.Length && !success; i++)
            {
                try
                {
                    TELVOTRORegistrationServiceClient registrationService = new TELVOTRORegistrationServiceClient("BasicHttpBinding_IBGSRegistrationService", IPS[i]);
                    registrationService.setExpirationDate(licenseKey, softwareID, date);
                    success = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Example: "AB12LD0045" matches, the last four characters "0045" parse to 45, so the trial
        /// becomes 45 days; a suffix of "0000" or a null or non-matching serial leaves the current
        /// value.
        /// </summary>
        public static void DynamicTrialDuration(string serialKey)
        {
            if (ENABLE_DYNAMIC_LICENSE_DURATION && serialKey!=null)
            {
                if (TRIALDURATIONREGEX.IsMatch(serialKey))
                {
                    string sub = serialKey.Substring(serialKey.Length - 4, 4);
                    int days = 0;
                    if (int.TryParse(sub,out days))
                    {
                        if(days > 0)
                        {
                            TOTAL_DAYS_OF_TRIAL = days;
                        }
                    }
                }
               
            }
        }

        /// <summary>
        /// Returns true and fills licenseInfo only when the service reply equals the serial
        /// encrypted with the machine key; an empty machine ID, a failed registry check or a
        /// mismatching reply return false with licenseInfo null.
        /// </summary>
        public bool register(string serialKey, string softwareID, out string licenseInfo, bool createFile=true, string licenseFileDest=null)
        {
            serialKey = serialKey.Trim();
            softwareID = softwareID.Trim();
            Encryptor en = new Encryptor();

            string machineID = getMachineID();
            if (!string.IsNullOrEmpty(machineID))
            {
                // The machine key is the software ID encrypted once, then encrypted again with the
                // machine ID; checkLicense recomputes it the same way.
                string sw2 = encryptedSoftwareHardwareID != null ? encryptedSoftwareHardwareID : en.encrypt(en.encrypt(softwareID), machineID);
                string regResult = null;
                bool connect = false;
                // This is the reply a successful registration must return, compared below.
                string encryptedSerialKey = en.encrypt(serialKey, sw2);
                string licenseFile = licenseFileDest != null ? licenseFileDest : LICENSEFILE;

                // find next available registration service IP address
                string[] IPS = Util.getAvailableRegServiceIPS();
                TELVOTRORegistrationServiceClient[] registrationServices = new TELVOTRORegistrationServiceClient[IPS.Length];
                for (int i = 0; i < IPS.Length; i++)
                {
                    registrationServices[i] = new TELVOTRORegistrationServiceClient("BasicHttpBinding_IBGSRegistrationService", IPS[i]);
                }

                // IsValidLicense also creates the activation timestamp and checksum when they are
                // missing, so the first registration starts the activation clock.
                if (!IsValidLicense(serialKey) && CHECK_LICENSE_EXPIRATION)
                {
                    licenseInfo = null;
                    return false;
                }

                // The Where predicate is evaluated lazily before each element, so enumeration ends
                // once a call succeeds; the break below ends it too.
                foreach (TELVOTRORegistrationServiceClient regService in registrationServices.Where(x => !connect))
                {
                    try
                    {
                        regResult = regService.registerNew(serialKey, softwareID, sw2, versionNr, isTrial);
                        DateTime activation = getActivationDate();
                        connect = true;
                    }
                    catch
                    {
                        connect = false;
                        continue;
                    }
                    finally
                    {
                        // Each client is closed after its single attempt, whether it succeeded or
                        // threw.
                        regService.Close();
                    }
                    break;
                }

                if (regResult.Equals(encryptedSerialKey))
                {
                    if (createFile)
                    {
                        // Line order serial, reply, machine key matches the order in which
                        // checkLicenseFile reads the file back.
                        CryptoWriter writer = new CryptoWriter(getKey(SEED1), getVector(SEED2), licenseFile);
                        writer.WriteLine(serialKey);
                        writer.WriteLine(regResult);
                        writer.WriteLine(sw2);
                        writer.Close();
                    }
                    // Same '-'-joined three-field format checkLicenseFile builds, so checkLicense
                    // can split it back into exactly three parts.
                    licenseInfo = serialKey + "-" + regResult + "-" + sw2;
                    return true;
                }
            }
            licenseInfo = null;
            return false;
        }

        /// <summary>
        /// The subkey name depends on the license key, the software ID and the machine ID, so
        /// entries do not carry over to another machine; the "S" prefix when ISTRIAL is false keeps
        /// non-trial entries apart from trial ones.
        /// </summary>
        private string getSubKey(string licenseKey)
        {
            Encryptor en = new Encryptor();
            string prefix = TrialForm.ISTRIAL ? "" : "S";
            string subKey = prefix + en.encrypt(licenseKey,en.encrypt(softwareID, getMachineID()));
            return "SOFTWARE\\Classes\\" + subKey + "\\";
        }

        /// <summary>
        /// Writes the timestamp and its checksum, then reports timestamp plus TOTAL_DAYS_OF_TRIAL
        /// to the server as yyyy-MM-dd, all failures swallowed.
        /// </summary>
        private void setActivationDate(string licenseKey, string timeStamp = null)
        {
            string entry= null;
            try
            {
               
                // Writes when the subkey is missing, when the checksum is missing, or when a
                // timestamp is passed in; otherwise existing entries stay. The short-circuit skips
                // reading the checksum when the subkey is absent.
                if (!hasRegistrySubKey(licenseKey) || ((entry = getRegistryEntry(CHECKSUMKEY, licenseKey)) == null || timeStamp != null))
                {
                    Encryptor en = new Encryptor();
                    // Without a given timestamp the activation date becomes the current time.
                    timeStamp = timeStamp == null ? Util.getTimeStampString() : timeStamp;
                    entry = en.encrypt(timeStamp, en.encrypt(licenseKey,softwareID));
                    setRegistryEntry(REGISTEREDKEY, timeStamp,licenseKey);
                    setRegistryEntry(CHECKSUMKEY, entry,licenseKey);

                    DateTime expirationDate = Util.parseDateTimeStampString(timeStamp).AddDays(TOTAL_DAYS_OF_TRIAL);
                    string expirationDateString = expirationDate.ToString("yyyy-MM-dd");
                    setExpirationDate(licenseKey, softwareID, expirationDateString);
                }
            }
            catch(Exception exc)
            {

            }
        }

        /// <summary>
        /// With both entries present, the result is whether the checksum matches the timestamp; if
        /// either is missing, entries are created now and true is returned, so a first check always
        /// passes.
        /// </summary>
        public  bool IsValidLicense(string licenseKey)
        {
            string timeStamp = getRegistryEntry(REGISTEREDKEY,licenseKey);
            string checksum = getRegistryEntry(CHECKSUMKEY,licenseKey);

            if (timeStamp != null && checksum != null)
            {

                Encryptor en = new Encryptor();
                bool isValid = en.encrypt(timeStamp, en.encrypt(licenseKey,softwareID)).Equals(checksum);
                return isValid;

            }
            else
            {
                setActivationDate(licenseKey);
            }
            return true;
        }

        public  int getDaysLeft()
        {
            DateTime checkTime = DateTime.Now;
            DateTime activate = getActivationDate();
            // Example: 30-day trial activated 10.5 days ago gives ceil(30 - 10.5) = 20; no stored
            // activation gives Now and so the full 30; an invalidated or altered checksum gives
            // DateTime.MinValue and a hugely negative result.
            int daysLeft = (int)(Math.Ceiling(License.TOTAL_DAYS_OF_TRIAL - checkTime.Subtract(activate).TotalDays));
            return daysLeft;
        }

        /// <summary>
        /// Overwrites only the checksum with one computed from DateTime.MinValue while the
        /// timestamp stays, so the pair no longer matches and IsValidLicense returns false
        /// afterwards; with no valid license file it does nothing.
        /// </summary>
        public void InvalidateLicense()
        {
            string licenseKey = getLicenseKey();
            DateTime checkTime = DateTime.Now;
            if (licenseKey != null)
            {
                try
                {
                    string minTimestamp = Util.getTimeStampString(DateTime.MinValue);
                    Encryptor en = new Encryptor();
                    string newChecksum = en.encrypt(minTimestamp,en.encrypt(licenseKey,softwareID));
                    setRegistryEntry(CHECKSUMKEY, newChecksum, licenseKey);
                }
                catch
                {

                }

            }
        }

        /// <summary>
        /// Returns OK without showing anything unless expiration checking is on and
        /// TrialForm.ShowTrialForm asks for the dialog; otherwise returns the dialog's OK or
        /// Cancel.
        /// </summary>
        public DialogResult ShowTrialMessage(string softwareName)
        {
            if (CHECK_LICENSE_EXPIRATION)
            {
                if (TrialForm.ShowTrialForm())
                {
                    TrialForm form = new TrialForm(softwareName);
                    return form.ShowDialog();                   
                }
            }
            return DialogResult.OK;
        }

        /// <summary>
        /// Reads the stored timestamp without checking the checksum, so TrialForm can still show
        /// the real expiry date after InvalidateLicense; falls back to the current time when
        /// nothing is stored.
        /// </summary>
        internal DateTime getOriginalActivationDate()
        {
            string licenseKey = getLicenseKey();
            string timeStamp = getRegistryEntry(REGISTEREDKEY, licenseKey);
            if(timeStamp != null)
            {
                return Util.parseDateTimeStampString(timeStamp);
            }
            else
            {
                return DateTime.Now;
            }
        }

        public DateTime getActivationDate()
        {
            return getActivationDate(getLicenseKey());
        }

        /// <summary>
        /// Returns the stored timestamp when it and its checksum match, DateTime.MinValue on
        /// mismatch, and the current time otherwise. A null key, a missing entry or any exception
        /// all yield the current time. Missing entries are repaired or created on the way.
        /// </summary>
        private DateTime getActivationDate(string licenseKey)
        {
            DateTime result = DateTime.Now;
            if (licenseKey!=null)
            {
                try
                {
                    string checksum = getRegistryEntry(CHECKSUMKEY, licenseKey);
                    string timeStamp = getRegistryEntry(REGISTEREDKEY, licenseKey);
                    if (checksum != null && timeStamp != null)
                    {
                        Encryptor en = new Encryptor();
                        result = Util.parseDateTimeStampString(timeStamp);
                        if (!en.encrypt(timeStamp, en.encrypt(licenseKey,softwareID)).Equals(checksum))
                        {
                            result = DateTime.MinValue;
                        }
                    }
                    else if(timeStamp != null)
                    {
                        // Only the timestamp exists, so the checksum is rebuilt from it; the
                        // result stays the current time for this call.
                        setActivationDate(licenseKey,timeStamp);
                    }
                    else
                    {
                        setActivationDate(licenseKey, null);
                    }

                }
                catch
                {

                }

            }
            return result;
        }

        /// <summary>
        /// Opens the subkey read-only and returns null when the subkey or the value is missing.
        /// </summary>
        private  string getRegistryEntry(string key,string licenseKey)
        {
            string result = null;
            using (RegistryKey hku = Registry.CurrentUser.OpenSubKey(getSubKey(licenseKey), false))
            {
                if (hku!=null && hku.GetValue(key)!=null)
                {
                    result = hku.GetValue(key).ToString();
                }
            }
            return result;
        }

        private bool hasRegistrySubKey(string licenseKey)
        {
            bool result = false;
            using (RegistryKey hku = Registry.CurrentUser.OpenSubKey(getSubKey(licenseKey), false))
            {
                result = hku != null;
            }
            return result;
        }

        private void setRegistryEntry(string key, string value, string licenseKey)
        {
            // CreateSubKey opens the subkey for writing, creating it when absent.
            using (RegistryKey hku = Registry.CurrentUser.CreateSubKey(getSubKey(licenseKey)))
            {
                if (hku != null)
                {
                    hku.SetValue(key, value);
                }
            }
        }

        /// <summary>
        /// Yields the serial from the license file only when that file checks VALID for this
        /// machine; otherwise null.
        /// </summary>
        public string getLicenseKey()
        {
            string licenseInfo = null;
            if (checkLicenseFile(softwareID, LICENSEFILE, out licenseInfo) == LicenseResult.VALID)
            {
                string[] license = licenseInfo.Split(new char[] { '-' });
                if (license.Length == 3)
                {
                    return license[0];
                }
            }
            return null;
        }
        
        /// <summary>
        /// True only when every character is an ASCII letter or digit; "AB-12" fails on '-', and an
        /// empty string returns true.
        /// </summary>
        public static bool precheckKey(string key)
        {
            bool result = true;
            for (int i = 0; i < key.Length; i++)
            {
                result = result && ((key[i] >= 'A' && key[i] <= 'Z') ||
                                    (key[i] >= 'a' && key[i] <= 'z') ||
                                    (key[i] >= '0' && key[i] <= '9'));
            }

            return result;
        }

        /// <summary>
        /// Without a USB key, the ID is processor ID, then C: volume serial, then baseboard serial,
        /// with any empty part skipped. If the volume lookup failed, the result is processor ID
        /// plus board serial. Because the parts are cached, the ID stays fixed for the process.
        /// </summary>
        private static string getMachineID()
        {
            string result = null;
            string licensePath = null;
            if (tryGetUSBKeyID(out result,out licensePath))
            {
                return result;
            }



            getSystemID1();
            getSystemID2();
            getSystemID3();
            getSystemID4();
            string machineID = "";
            if(!string.IsNullOrEmpty( SYSID1))
            {
                machineID = SYSID1;
            }
            if (!string.IsNullOrEmpty(SYSID2))
            {
                machineID += SYSID2;
            }
            if (!string.IsNullOrEmpty(SYSID4))
            {
                machineID += SYSID4;
            }
            
            return machineID;
        }

        /// <summary>
        /// Picks the first removable drive with a file named "license" at its root and returns that
        /// path and the drive's ID.
        /// </summary>
        private static bool tryGetUSBKeyID(out string sysID, out string licensePath)
        {
            sysID = null;
            licensePath = null;
            if (ALLOW_USB_LICENSE_KEYS)
            {
                foreach (DriveInfo info in DriveInfo.GetDrives())
                {
                    if (info.DriveType == DriveType.Removable)
                    {
                        string path = info.RootDirectory.FullName + "license";
                        if (File.Exists(path))
                        {
                            licensePath = path;
                            sysID = Util.getDriveID(info.Name[0]);
                            return true;
                        }
                    }
                }
            }
            return false;

        }

        private static LicenseResult checkLicenseFile(string softwareID, string file, out string licenseInfo)
        {
            LicenseResult result = LicenseResult.WRONG;
            licenseInfo = null;
            string sysID = null;
            string licensePath = null;
            // A USB license file, when found, replaces the given path.
            if (tryGetUSBKeyID(out sysID, out licensePath))
            {
                file = licensePath;
            }

            if (File.Exists(file))
            {
                AReader reader = null;
                try
                {
                    reader = new CryptoReader(License.getKey(License.SEED1), License.getVector(License.SEED2), file);

                    string serialKey = reader.ReadLine();
                    string encryptedSerialKey = reader.ReadLine();
                    string encryptedSwKey = reader.ReadLine();

                    // Rejoins the three decrypted lines with '-' so the static checkLicense can
                    // validate them.
                    licenseInfo = serialKey + "-" + encryptedSerialKey + "-" + encryptedSwKey;
                    result = checkLicense(licenseInfo, softwareID);
                }
                catch
                {
                    // Any failure opening, decrypting or reading the file is reported as
                    // MISSING_FILE, the same as an absent file.
                    result = LicenseResult.MISSING_FILE;
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }
            }
            else
            {
                result = LicenseResult.MISSING_FILE;
            }

            return result;
        }
        public LicenseResult checkLicenseFile(string licenseFile, out string licenseInfo)
        {
            return checkLicenseFile(softwareID, licenseFile, out licenseInfo);
        }
        /// <summary>
        /// VALID requires exactly three '-'-separated fields, a third field equal to the key
        /// recomputed for this machine, and a second field equal to the serial encrypted with that
        /// key; a file copied from another machine gives WRONG.
        /// </summary>
        public static LicenseResult checkLicense(string licenseInfo, string softwareID)
        {
            LicenseResult result = LicenseResult.WRONG;
            
            string[] license = licenseInfo.Split(new char[] { '-' });

            string machineID = getMachineID();
            
            if (license.Length == 3)
            {
                Encryptor en = new Encryptor();
                string decryptionKey = en.encrypt(en.encrypt(softwareID), machineID);
                bool isValid = en.encrypt(license[0], decryptionKey).Equals(license[1]) && decryptionKey.Equals(license[2]);
                result = isValid ? LicenseResult.VALID : LicenseResult.WRONG;
            }
            
            return result;
        }

        /// <summary>
        /// Takes the first non-empty ProcessorId reported by WMI; a WMI error caches an empty
        /// string so the query is not repeated.
        /// </summary>
        private static void getSystemID1()
        {
            if (SYSID1 == null)
            {
                try
                {
                    ManagementClass mbs = new ManagementClass("Win32_Processor");
                    foreach (ManagementObject mo in mbs.GetInstances())
                    {
                        if (mo != null && mo["ProcessorId"]!=null)
                        {
                            SYSID1 = mo["ProcessorId"].ToString();
                            if (SYSID1 != string.Empty)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    SYSID1 = "";
                }
            }
        }

        /// <summary>
        /// Reads the volume serial number of drive C: only; any failure, such as no C: drive,
        /// caches an empty string.
        /// </summary>
        private static void getSystemID2()
        {
            if (SYSID2 == null)
            {
                try
                {
                    ManagementObject disk = new ManagementObject(@"win32_logicaldisk.deviceid=""C:""");
                    disk.Get();
                    SYSID2 = disk["VolumeSerialNumber"].ToString();
                }
                catch
                {
                    SYSID2 = "";
                }
            }
            
        }

        /// <summary>
        /// Takes the first non-empty MAC address with its colons removed.
        /// </summary>
        private static void getSystemID3()
        {
            if (SYSID3 == null)
            {
                try
                {
                    ManagementClass mbs = new ManagementClass("Win32_NetworkAdapterConfiguration");
                    foreach (ManagementObject mo in mbs.GetInstances())
                    {
                        if (mo != null && mo["MacAddress"] != null)
                        {
                            SYSID3 = mo["MacAddress"].ToString().Replace(":", "");
                            if (SYSID3 != string.Empty)
                            {
                                break;
                            }
                        }
                    }
                }
                catch(Exception exc)
                {
                    SYSID3 = "";
                }
            }
        }

        /// <summary>
        /// If WMI returns several boards, the last one's serial is kept; a null SerialNumber throws
        /// on ToString and caches an empty string.
        /// </summary>
        private static void getSystemID4()
        {
            if (SYSID4 == null)
            {
                try
                {
                    var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard");
                    foreach (var searchObj in searcher.Get())
                    {
                        SYSID4 = searchObj["SerialNumber"].ToString();
                    }
                }
                catch (Exception exc)
                {
                    SYSID4 = "";
                }
            }
        }

        /// <summary>
        /// Writes key, software ID and the machine-derived key, in that order, to dest with the
        /// same cipher key and IV as register.
        /// </summary>
        public static void createRegistrationFile(string key, string softwareID, string dest)
        {
            Encryptor en = new Encryptor();
            getSystemID1();
            string machineID = getMachineID();
            string encryptedSwKey = en.encrypt(en.encrypt(softwareID), machineID);

            CryptoWriter writer = new CryptoWriter(getKey(SEED1), getVector(SEED2), dest);
            writer.WriteLine(key);
            writer.WriteLine(softwareID);
            writer.WriteLine(encryptedSwKey);
            writer.Flush();
            writer.Close();

            AReader reader = new CryptoReader(getKey(SEED1), getVector(SEED2), dest);
            reader.Close();
        }
        
        /// <summary>
        /// Random with a fixed seed is deterministic, which lets reader and writer derive the same
        /// 32 bytes; Next(255) keeps each byte in 0 to 254.
        /// </summary>
        private static byte[] getKey(int seed)
        {
            byte[] key = new byte[32];
            Random rand = new Random(seed);
            for (byte i = 1; i <= key.Length; ++i)
            {
                key[i - 1] = (byte)rand.Next(255); 
            }
            return key;
        }

        /// <summary>
        /// Builds a 16-byte, 128-bit IV the same way as getKey.
        /// </summary>
        private static byte[] getVector(int seed)
        {
            byte[] vector = new byte[128 / 8];
            Random rand = new Random(seed);
            for (byte i = 1; i <= vector.Length; ++i)
            {
                vector[i-1] = (byte)rand.Next(255);
            }
            return vector;
        }
    }
}
