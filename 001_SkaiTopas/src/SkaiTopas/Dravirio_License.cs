/*
 * Keeps a per-user subscription day counter in the current user's registry under Software,
 * encrypted with Rijndael and bound to a hardware fingerprint read through WMI. InitializeLicense
 * must run first. On the first run it creates the license key with zeroed values. On later runs it
 * decrypts the stored values, subtracts the days elapsed since the last check when the fingerprint
 * still matches, writes the result back and reports it to a server. ShowSubscriptionDialog turns
 * the current state into an encrypted request code, and Subscribe decrypts an incoming code,
 * checks it against the fingerprint and first-run date, and adds days. The mvar_ fields carry
 * state between these calls, and mvar_SecurityProblem, set by InitializeLicense, blocks the other
 * two.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using System.Net.Http;
using Newtonsoft.Json;

namespace SkaiTopas
{
    public class Dravirio_License
    {
        /// <summary>
        /// Registry path under HKCU\Software; the license values live in the subkey named by
        /// mvar_AppLicenseRegistryKeyName below it.
        /// </summary>
        readonly string mvar_AppRegistryPath = "SampleVendor\\SkaiTopas2";
        readonly string mvar_AppLicenseRegistryKeyName = "Subscription";
        readonly string mvar_AppName = "SkaiTopas2";
        /// <summary>
        /// Third-party notice text handed unchanged to the license dialog.
        /// </summary>
        readonly string mvar_Message3PartApp =
            "1. ArcShapeFile - Copyright © Petras Pavyzdys;" + Environment.NewLine +
            "2. clipperlib - Copyright © 2010-2014 Tomas Pavyzdinis.";

        /// <summary>
        /// Fingerprint of this machine, read once in the constructor; it is compared with the
        /// stored fingerprint and with the one inside incoming codes.
        /// </summary>
        private readonly MachineID mvar_MachineID;
        private bool mvar_IsActive;
        private bool mvar_SecurityProblem;
        /// <summary>
        /// Fingerprint read from registry value P2; it also goes into the request code so the
        /// issuer sees both machines.
        /// </summary>
        private MachineID mvar_PreviousMachineID;
        /// <summary>
        /// Date of the last applied code as yyyyMMdd, or the literal "00010101" when P7 has never
        /// been written.
        /// </summary>
        private string mvar_SubscriptionDate;
        /// <summary>
        /// Number of the last applied code; Subscribe only accepts a higher one, so the same code
        /// cannot be applied twice.
        /// </summary>
        private int mvar_SubscriptionNumber;
        private int mvar_SubscriptionDaysLeft;
        private string mvar_FirstRunDate;
        /// <summary>
        /// Running total of all days ever added by codes; Subscribe grows it and P6 stores it.
        /// </summary>
        private int mvar_SubscriptionAllDays;

        private Dlg_License SubscriptionDialog;
        /// <summary>
        /// Three fixed key/IV pairs. trial encrypts the dates in P1 and P7, m encrypts P2–P6 and
        /// incoming subscribe codes, and u encrypts outgoing request codes.
        /// </summary>
        private readonly byte[] trialKey, trialIV, mKey, mIV, uKey, uIV;
        /// <summary>
        /// Four hardware identifiers that form the fingerprint; ToString and the string constructor
        /// convert it to and from a '|'-separated form.
        /// </summary>
        struct MachineID
        {
            public string BaseBoardSerial { get; }

            public string HDDserialNumber { get; }

            public string HDDsignature { get; }

            public string HDDpnpDeviceID { get; }

            public MachineID(string BBS, string HDDsn, string HDDsi, string HDDpnpID)
            {
                BaseBoardSerial = BBS;
                HDDserialNumber = HDDsn;
                HDDsignature = HDDsi;
                HDDpnpDeviceID = HDDpnpID;
            }

            /// <summary>
            /// Parses the '|'-joined form made by ToString. Every field is blanked first, so short
            /// or null input leaves the rest empty, because the swallowed exception stops
            /// assignment partway; for example, "A|B" gives BaseBoardSerial "A", HDDserialNumber
            /// "B" and two empty fields.
            /// </summary>
            public MachineID(string OtherMachineID)
            {
                this.BaseBoardSerial = "";
                this.HDDserialNumber = "";
                this.HDDsignature = "";
                this.HDDpnpDeviceID = "";
                try
                {
                    string[] Parts = OtherMachineID.Split('|');
                    this.BaseBoardSerial = Parts[0];
                    HDDserialNumber = Parts[1];
                    HDDsignature = Parts[2];
                    HDDpnpDeviceID = Parts[3];
                }
                catch
                {

                }
            }

            /// <summary>
            /// Tolerant match, so one changed part does not unbind the license. A field equal on
            /// both sides and non-empty adds to EqualCounter; a field equal only because both are
            /// empty adds to UnequalCounter; differing fields add to neither.
            /// </summary>
            public bool IsEqual(MachineID MachineIDtoCompare)
            {
                int EqualCounter = 0;
                int UnequalCounter = 0;
                if (this.BaseBoardSerial == MachineIDtoCompare.BaseBoardSerial)
                {
                    if (this.BaseBoardSerial.Length > 0) EqualCounter++; else UnequalCounter++;
                }
                if (this.HDDserialNumber == MachineIDtoCompare.HDDserialNumber)
                {
                    if (this.HDDserialNumber.Length > 0) EqualCounter++; else UnequalCounter++;
                }
                if (this.HDDsignature == MachineIDtoCompare.HDDsignature)
                {
                    if (this.HDDsignature.Length > 0) EqualCounter++; else UnequalCounter++;
                }
                if (this.HDDpnpDeviceID == MachineIDtoCompare.HDDpnpDeviceID)
                {
                    if (this.HDDpnpDeviceID.Length > 0) EqualCounter++; else UnequalCounter++;
                }
                // Example: board serials match "ABC", disk serials differ, both signatures are
                // empty and PnP IDs differ; that gives Equal 1 and Unequal 1, so the second test
                // returns true. Two non-empty matches suffice on their own.
                if (EqualCounter >= 2) return true;
                if (EqualCounter == 1 && UnequalCounter >= 1) return true;
                return false;
            }

            public override string ToString()
            {
                // The separator cannot occur inside a field, because every WMI reader strips '|'
                // (and '/', which Subscribe and the request code use between larger fields).
                return this.BaseBoardSerial + "|" + this.HDDserialNumber + "|" +
                                      this.HDDsignature + "|" + this.HDDpnpDeviceID;
            }
        }

        public Dravirio_License()
        {
            // WMI is queried four times here, once per identifier, so constructing this object
            // costs several management queries.
            mvar_MachineID = new MachineID(BaseBoardSerial(), HDD_SerialNumber(), HDD_Signature(), HDD_PNPDeviceID());

            // Fixed keys let every run rebuild the same cipher and read values written in earlier
            // runs.
            trialKey = new byte[32] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
            trialIV = new byte[16] { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4 };

            mKey = new byte[32] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 };
            mIV = new byte[16] { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 };

            uKey = new byte[32] { 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3 };
            uIV = new byte[16] { 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6 };
        }

        /// <summary>
        /// Writes the text through a CryptoStream into memory and returns the ciphertext as
        /// space-separated hex pairs, e.g. bytes 0x0A,0xFF become "0A FF".
        /// </summary>
        private string Encrypt(string plainText, byte[] Key, byte[] IV)
        {
            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamWriter sw = null;
            RijndaelManaged rm = null;
            try
            {
                rm = new RijndaelManaged { Key = Key, IV = IV };
                ICryptoTransform encryptor = rm.CreateEncryptor(rm.Key, rm.IV);
                ms = new MemoryStream();
                cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                sw = new StreamWriter(cs);
                sw.Write(plainText);
            }
            finally
            {
                // Closing the writer chain flushes the final padded block into ms; ToArray is read
                // after the finally block, which MemoryStream allows even once it is closed.
                if (sw != null) sw.Close();
                if (cs != null) cs.Close();
                if (ms != null) ms.Close();
                if (rm != null) rm.Clear();
            }
            return ByteArrayToString(ms.ToArray());
        }
        /// <summary>
        /// Reverses Encrypt. The input must be the space-separated hex form; a malformed string or
        /// a wrong key throws here, and InitializeLicense's catch turns that into a security
        /// problem.
        /// </summary>
        private string Decrypt(string encrString, byte[] Key, byte[] IV)
        {
            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamReader sr = null;
            RijndaelManaged rm = null;
            string ctext = null;
            try
            {
                rm = new RijndaelManaged { Key = Key, IV = IV };
                ICryptoTransform decryptor = rm.CreateDecryptor(rm.Key, rm.IV);
                byte[] encrypted = StringToByteArray(encrString);
                ms = new MemoryStream(encrypted);
                cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
                sr = new StreamReader(cs);
                ctext = sr.ReadToEnd();
            }
            finally
            {
                if (sr != null) sr.Close();
                if (cs != null) cs.Close();
                if (ms != null) ms.Close();
                if (rm != null) rm.Clear();
            }
            return ctext;
        }

        private string ByteArrayToString(byte[] ByteArray)
        {
            string temp = BitConverter.ToString(ByteArray).Replace("-", " ");
            return temp;
        }
        private byte[] StringToByteArray(string InString)
        {
            // A null separator array splits on whitespace, matching the spaces written by
            // ByteArrayToString; each part is parsed as base-16 into one byte.
            string[] Parts = InString.Split(null as char[]);
            int UpRange = Parts.GetUpperBound(0);
            byte[] Result = new byte[UpRange + 1];
            for (int k = 0; k <= UpRange; k++)
            {
                Result[k] = Convert.ToByte(Parts[k], 16);
            }
            return Result;
        }

        /// <summary>
        /// Reads SerialNumber of the first Win32_BaseBoard object on the local machine, addressed
        /// by its own name. The outer break stops after that first object; no object or no such
        /// property leaves "".
        /// </summary>
        private string BaseBoardSerial()
        {
            string Answer = "";
            string computername = Environment.MachineName;
            var scope = new ManagementScope("\\\\" + computername + "\\root\\cimv2");
            var q = new SelectQuery("select * from Win32_BaseBoard");
            using (var searcher = new ManagementObjectSearcher(scope, q))
            using (var results = searcher.Get())
            {
                foreach (ManagementObject result in results)
                {
                    foreach (PropertyData prop in result.Properties)
                    {
                        if (prop.Value != null)
                        {
                            if (prop.Name == "SerialNumber")
                            {
                                Answer = prop.Value.ToString();
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            // Removes the characters used as separators in MachineID.ToString and in the request
            // and subscribe codes, so a serial cannot shift the split positions.
            Answer = Answer.Replace("/", "");
            Answer = Answer.Replace("|", "");
            return Answer;
        }
        /// <summary>
        /// Same pattern as BaseBoardSerial, but reads PNPDeviceID of the physical disk with Index
        /// 0.
        /// </summary>
        private string HDD_PNPDeviceID()
        {
            string Answer = "";
            string computername = Environment.MachineName;
            var scope = new ManagementScope("\\\\" + computername + "\\root\\cimv2");
            var q = new SelectQuery("select * from Win32_DiskDrive Where Index = 0");
            using (var searcher = new ManagementObjectSearcher(scope, q))
            using (var results = searcher.Get())
            {
                foreach (ManagementObject result in results)
                {
                    foreach (PropertyData prop in result.Properties)
                    {
                        if (prop.Value != null)
                        {
                            if (prop.Name == "PNPDeviceID")
                            {
                                Answer = prop.Value.ToString();
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            Answer = Answer.Replace("/", "");
            Answer = Answer.Replace("|", "");
            return Answer;
        }
        /// <summary>
        /// Reads SerialNumber of disk Index 0; empty when WMI returns no disk or no value.
        /// </summary>
        private string HDD_SerialNumber()
        {
            string Answer = "";
            string computername = Environment.MachineName;
            var scope = new ManagementScope("\\\\" + computername + "\\root\\cimv2");
            var q = new SelectQuery("select * from Win32_DiskDrive Where Index = 0");
            using (var searcher = new ManagementObjectSearcher(scope, q))
            using (var results = searcher.Get())
            {
                foreach (ManagementObject result in results)
                {
                    foreach (PropertyData prop in result.Properties)
                    {
                        if (prop.Value != null)
                        {
                            if (prop.Name == "SerialNumber")
                            {
                                Answer = prop.Value.ToString();
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            Answer = Answer.Replace("/", "");
            Answer = Answer.Replace("|", "");
            return Answer;
        }
        /// <summary>
        /// Reads Signature of disk Index 0 as text; disks that report no signature yield "", which
        /// IsEqual then treats as an empty match.
        /// </summary>
        private string HDD_Signature()
        {
            string Answer = "";
            string computername = Environment.MachineName;
            var scope = new ManagementScope("\\\\" + computername + "\\root\\cimv2");
            var q = new SelectQuery("select * from Win32_DiskDrive Where Index = 0");
            using (var searcher = new ManagementObjectSearcher(scope, q))
            using (var results = searcher.Get())
            {
                foreach (ManagementObject result in results)
                {
                    foreach (PropertyData prop in result.Properties)
                    {
                        if (prop.Value != null)
                        {
                            if (prop.Name == "Signature")
                            {
                                Answer = prop.Value.ToString();
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            Answer = Answer.Replace("/", "");
            Answer = Answer.Replace("|", "");
            return Answer;
        }
        /// <summary>
        /// Reads VolumeSerialNumber of logical disk C: with the same first-object, strip-separators
        /// pattern.
        /// </summary>
        private string Volume_SN()
        {
            string Answer = "";
            string computername = Environment.MachineName;
            var scope = new ManagementScope("\\\\" + computername + "\\root\\cimv2");
            var q = new SelectQuery("select * from Win32_LogicalDisk Where DeviceID = 'C:'");
            using (var searcher = new ManagementObjectSearcher(scope, q))
            using (var results = searcher.Get())
            {
                foreach (ManagementObject result in results)
                {
                    foreach (PropertyData prop in result.Properties)
                    {
                        if (prop.Value != null)
                        {
                            if (prop.Name == "VolumeSerialNumber")
                            {
                                Answer = prop.Value.ToString();
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            Answer = Answer.Replace("/", "");
            Answer = Answer.Replace("|", "");
            return Answer;
        }
        /// <summary>
        /// Modal WinForms error box naming the app; shown whenever mvar_SecurityProblem blocks an
        /// action.
        /// </summary>
        private void ShowSubscriptionSecurityMessage()
        {
            System.Windows.Forms.MessageBox.Show("Problemos su \"" + mvar_AppName + "\" prenumeratos apsauga. Programa sustabdyta.",
                                                       "Prenumeratos apsauga", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// Fire-and-forget report: async void, so callers continue at once, and the catch swallows
        /// network and parse failures. Dates that fail to parse stay at DateTime.MinValue and are
        /// sent as "0001-01-01", e.g. when the subscription date is still "00010101".
        /// </summary>
        private async void UpdateLicenseInfoOnServer()
        {
            try
            {
                DateTime FirstRunDateTime;
                DateTime.TryParseExact(mvar_FirstRunDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.AdjustToUniversal,
                                                                                                            out FirstRunDateTime);
                DateTime SubscriptionDateTime;
                DateTime.TryParseExact(mvar_SubscriptionDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.AdjustToUniversal,
                                                                                                out SubscriptionDateTime);
                string stringfirstrundate = FirstRunDateTime.ToString("yyyy-MM-dd");
                string stringsubscriptiondate = SubscriptionDateTime.ToString("yyyy-MM-dd");

                var values = new[] {
                            new KeyValuePair<string, string>( "baseboardserial", mvar_MachineID.BaseBoardSerial),
                            new KeyValuePair<string, string>( "hddserialnumber", mvar_MachineID.HDDserialNumber),
                            new KeyValuePair<string, string>( "hddsignature", mvar_MachineID.HDDsignature),
                            new KeyValuePair<string, string>( "hddpnpdeviceid", mvar_MachineID.HDDpnpDeviceID),
                            new KeyValuePair<string, string>( "firstrundate", stringfirstrundate),
                            new KeyValuePair<string, string>( "lastkeyactivationdate", stringsubscriptiondate),
                            new KeyValuePair<string, string>( "lastkeynumber", mvar_SubscriptionNumber.ToString()),
                            new KeyValuePair<string, string>( "subscriptionalldays", mvar_SubscriptionAllDays.ToString()),
                            new KeyValuePair<string, string>( "subscriptiondaysleft", mvar_SubscriptionDaysLeft.ToString()),
                            new KeyValuePair<string, string>( "isactive", mvar_IsActive?"1":"0"),
                            new KeyValuePair<string, string>( "appname", mvar_AppName)};

                // Form-encodes the fingerprint fields, dates, counters and active flag; the
                // response is not inspected.
                var content = new FormUrlEncodedContent(values);

                // The relative path is resolved against the shared client held by MyCommands.
                HttpResponseMessage response = await MyCommands.SkaiTopasHttpClient.PostAsync("/4133493855871379.php", content);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads or creates the license state, ages the day counter, and decides mvar_IsActive. The
        /// loop runs at most twice: if the license key is missing, it is created and the loop reads
        /// it back on the next pass; if even the app key is missing, the loop ends with a security
        /// problem.
        /// </summary>
        public void InitializeLicense()
        {
            RegistryKey RK = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
            // Set only when the fingerprint matches, so a mismatched machine stays at 0 and is
            // treated as inactive.
            int SubscriptionDaysLeft = 0;

            while (true)
            {
                RegistryKey IsInit = RK.OpenSubKey(mvar_AppRegistryPath + "\\" + mvar_AppLicenseRegistryKeyName, true);
                if (IsInit != null)   //ar jau yra registras
                {
                    try
                    {
                        mvar_PreviousMachineID = new MachineID(Decrypt((string)IsInit.GetValue("P2", ""), mKey, mIV));
                        mvar_SubscriptionNumber = Convert.ToInt32(Decrypt((string)IsInit.GetValue("P3", ""), mKey, mIV));
                        mvar_SubscriptionDaysLeft = Convert.ToInt32(Decrypt((string)IsInit.GetValue("P4", ""), mKey, mIV));
                        // The defaults are not valid ciphertext, so a missing P2–P6 throws during
                        // decryption and lands in the catch.
                        mvar_FirstRunDate = Decrypt((string)IsInit.GetValue("P5", "20000101"), mKey, mIV);
                        mvar_SubscriptionAllDays = Convert.ToInt32(Decrypt((string)IsInit.GetValue("P6", 0), mKey, mIV));
                        mvar_SubscriptionDate = (string)IsInit.GetValue("P7", "00010101");
                        // P7 is absent until the first successful Subscribe, so the plain sentinel
                        // is kept instead of being decrypted.
                        if (mvar_SubscriptionDate != "00010101") mvar_SubscriptionDate = Decrypt(mvar_SubscriptionDate, trialKey, trialIV);

                        if (mvar_MachineID.IsEqual(mvar_PreviousMachineID))
                        {
                            DateTime CheckDate;
                            // P1 holds the date of the last check; every initialization overwrites
                            // it with today, so each run subtracts only the days since the
                            // previous run.
                            DateTime.TryParseExact(Decrypt((string)IsInit.GetValue("P1", ""), trialKey, trialIV), "yyyyMMdd", null,
                                                        System.Globalization.DateTimeStyles.AdjustToUniversal, out CheckDate);

                            DateTime Today = DateTime.Today;
                            TimeSpan Diff = Today.Subtract(CheckDate);
                            // Absolute value, so a clock set backwards still consumes days.
                            // Example: P1 twenty days ago and 30 days left gives 10; 45 days ago
                            // gives -15, clamped to 0.
                            int daysdiff = Math.Abs(Diff.Days);

                            mvar_SubscriptionDaysLeft -= daysdiff;
                            if (mvar_SubscriptionDaysLeft < 0) mvar_SubscriptionDaysLeft = 0;

                            SubscriptionDaysLeft = mvar_SubscriptionDaysLeft;
                        }

                        if (SubscriptionDaysLeft > 0) mvar_IsActive = true;
                        else if (SubscriptionDaysLeft <= 0) mvar_IsActive = false;

                        // Days left are written back even for a mismatched machine, in which case
                        // the stored value is unchanged.
                        IsInit.SetValue("P4", Encrypt(mvar_SubscriptionDaysLeft.ToString(), mKey, mIV));

                        string CurrentDateEncryped = Encrypt(DateTime.Today.ToString("yyyyMMdd"), trialKey, trialIV);
                        IsInit.SetValue("P1", CurrentDateEncryped, RegistryValueKind.String);

                        RK.Close();
                        UpdateLicenseInfoOnServer();
                    }
                    catch
                    {
                        mvar_IsActive = false;
                        RK.Close();
                        mvar_SecurityProblem = true;
                        return;
                    }
                    break;
                }

                RegistryKey SkaiTopasRegKey = RK.OpenSubKey(mvar_AppRegistryPath, true);

                if (SkaiTopasRegKey != null)
                {
                    // First run: the app key exists but the license subkey does not. Today is
                    // stored as the first-run and last-check dates, this machine as the
                    // fingerprint, and zero for the counters. P7 is left unwritten.
                    RegistryKey CreateL_RK = SkaiTopasRegKey.CreateSubKey(mvar_AppLicenseRegistryKeyName);

                    string CurrentDateEncryped = Encrypt(DateTime.Today.ToString("yyyyMMdd"), trialKey, trialIV);
                    string MachineIDencrypted = Encrypt(mvar_MachineID.ToString(), mKey, mIV);
                    string SlN = Encrypt("0", mKey, mIV);
                    string SdL = Encrypt("0", mKey, mIV);
                    string firstrundate = Encrypt(DateTime.Today.ToString("yyyyMMdd"), mKey, mIV);
                    string subscriptionalldays = Encrypt("0", mKey, mIV);

                    CreateL_RK.SetValue("P1", CurrentDateEncryped, RegistryValueKind.String);
                    CreateL_RK.SetValue("P2", MachineIDencrypted, RegistryValueKind.String);
                    CreateL_RK.SetValue("P3", SlN, RegistryValueKind.String);
                    CreateL_RK.SetValue("P4", SdL, RegistryValueKind.String);
                    CreateL_RK.SetValue("P5", firstrundate, RegistryValueKind.String);
                    CreateL_RK.SetValue("P6", subscriptionalldays, RegistryValueKind.String);
                    Registry.CurrentUser.Close();
                }
                else
                {
                    mvar_IsActive = false;
                    RK.Close();
                    mvar_SecurityProblem = true;
                    break;
                }
            }

            // A day count of 0, which covers a first run or a mismatched machine, also falls into
            // the warning branch below.
            if (mvar_SecurityProblem) { ShowSubscriptionSecurityMessage(); return; }
            else if (SubscriptionDaysLeft <= 5)
                {
                    Dlg_SubscriptionInfo Dlg_SubscriptionInfo = new Dlg_SubscriptionInfo(SubscriptionDaysLeft, mvar_AppName, "STK2_LICENCIJA");
                    // Modeless and owned by the AutoCAD main window, so the user can keep working
                    // while the notice is open.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, Dlg_SubscriptionInfo, true);
                }
        }

        /// <summary>
        /// Builds the request code the user sends to obtain a subscribe code: current fingerprint,
        /// stored fingerprint, code number, days left, first-run date and total days, joined by '/'
        /// and encrypted with the u pair.
        /// </summary>
        public void ShowSubscriptionDialog()
        {
            if (!mvar_SecurityProblem)
            {
                string SubscriptionRequestCode = Encrypt(mvar_MachineID.ToString() + "/" + mvar_PreviousMachineID.ToString() + "/" +
                                                   mvar_SubscriptionNumber.ToString() + "/" + mvar_SubscriptionDaysLeft.ToString() + "/" +
                                                   mvar_FirstRunDate + "/" + mvar_SubscriptionAllDays.ToString(), uKey, uIV);

                SubscriptionDialog = new Dlg_License(SubscriptionRequestCode, mvar_Message3PartApp, mvar_AppName);
                SubscriptionDialog.Title = "\"" + mvar_AppName + "\" prenumerata (liko " + mvar_SubscriptionDaysLeft.ToString() + " d.)";
                SubscriptionDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, SubscriptionDialog, true);
            }
            else ShowSubscriptionSecurityMessage();
        }
        /// <summary>
        /// Applies a code encrypted with the m pair that decrypts to
        /// fingerprint/number/days[/value]. The optional fourth part is stored in
        /// NewSubscriptionAllDays and must equal the stored first-run date read as an integer, so a
        /// code only fits the install it was issued for. A three-part code leaves it at 0 and
        /// passes only if the first-run date converts to 0.
        /// </summary>
        public void Subscribe(string SubscribeCode)
        {
            if (!mvar_SecurityProblem)
            {
                bool Subscribed = false;

                RegistryKey RK = Registry.CurrentUser.OpenSubKey("Software", true);
                RegistryKey SkaiTopasLicenseRegKey = RK.OpenSubKey(mvar_AppRegistryPath + "\\" + mvar_AppLicenseRegistryKeyName, true);
                // Decryption or splitting failures are not caught here and propagate to the
                // caller.
                string[] Parts = Decrypt(SubscribeCode, mKey, mIV).Split('/');
                MachineID NewMachineID = new MachineID(Parts[0]);

                bool isok;
                int NewSubscriptionNumber = Parts[1].ToMyInteger(out isok);
                int NewSubscriptionDaysLeft = Parts[2].ToMyInteger(out isok);
                int NewSubscriptionAllDays = 0;
                int mvar_FirstRunDate_int = mvar_FirstRunDate.ToMyInteger(out isok);
                if (Parts.Length == 4) NewSubscriptionAllDays = Parts[3].ToMyInteger(out isok);

                if (mvar_MachineID.IsEqual(NewMachineID) && (NewSubscriptionAllDays == mvar_FirstRunDate_int))
                {
                    // Only a higher code number than the stored one is accepted, so replaying an
                    // older or the same code is refused with the message below.
                    if (NewSubscriptionNumber > mvar_SubscriptionNumber)
                    {
                        mvar_PreviousMachineID = mvar_MachineID;
                        mvar_SubscriptionNumber = NewSubscriptionNumber;
                        // Days are added, not replaced: 3 left plus a 30-day code gives 33, and
                        // the lifetime total grows by the same 30.
                        mvar_SubscriptionDaysLeft = mvar_SubscriptionDaysLeft + NewSubscriptionDaysLeft;
                        mvar_SubscriptionAllDays = mvar_SubscriptionAllDays + NewSubscriptionDaysLeft;
                        mvar_SubscriptionDate = DateTime.Today.ToString("yyyyMMdd");

                        string CurrentDateEncryped = Encrypt(mvar_SubscriptionDate, trialKey, trialIV);

                        // P1 is reset to today so the next InitializeLicense counts elapsed days
                        // from the moment of extension; P5, the first-run date, is left untouched.
                        SkaiTopasLicenseRegKey.SetValue("P1", CurrentDateEncryped, RegistryValueKind.String);
                        SkaiTopasLicenseRegKey.SetValue("P2", Encrypt(mvar_PreviousMachineID.ToString(), mKey, mIV), RegistryValueKind.String);
                        SkaiTopasLicenseRegKey.SetValue("P3", Encrypt(mvar_SubscriptionNumber.ToString(), mKey, mIV), RegistryValueKind.String);
                        SkaiTopasLicenseRegKey.SetValue("P4", Encrypt(mvar_SubscriptionDaysLeft.ToString(), mKey, mIV), RegistryValueKind.String);
                        SkaiTopasLicenseRegKey.SetValue("P6", Encrypt(mvar_SubscriptionAllDays.ToString(), mKey, mIV), RegistryValueKind.String);
                        SkaiTopasLicenseRegKey.SetValue("P7", CurrentDateEncryped, RegistryValueKind.String);

                        System.Windows.Forms.MessageBox.Show("Programos \"" + mvar_AppName + "\" prenumerata pratęsta " + NewSubscriptionDaysLeft.ToString() + " d." +
                                            Environment.NewLine + "Iš viso likę " + mvar_SubscriptionDaysLeft.ToString() + " d. prenumeratos",
                                         "Informacija", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        Subscribed = true;
                        mvar_IsActive = true;

                        // Reports the new state, including the now-true active flag.
                        UpdateLicenseInfoOnServer();
                    }
                }

                if (!Subscribed)
                {
                    System.Windows.Forms.MessageBox.Show("Negaliu pratęsti programos \"" + mvar_AppName + "\" prenumeratos ",
                                         "Informacija", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                SkaiTopasLicenseRegKey.Close();
            }
            else ShowSubscriptionSecurityMessage();
        }

        /// <summary>
        /// Result of the last InitializeLicense or successful Subscribe; false until one of them
        /// sets it.
        /// </summary>
        public bool IsActive
        {
            get { return mvar_IsActive; }
        }
    }
}
