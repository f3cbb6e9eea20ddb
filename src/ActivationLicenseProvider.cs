/*
 * Implements a .NET LicenseProvider. GetLicense reads a manifest resource from the licensed type's
 * assembly, checks its signature and parses it into LicenseSettings. On success, StartLocks loads
 * an encrypted usage record, seeds the host context from it, and builds day, date, run-count and
 * expiry trackers, starting a timer for each one the settings switch on. LoadLock serializes the
 * whole check, and the static IsLicenseChecked flag with LicenseKey1 short-circuits later calls.
 * KeyData and InitVector are derived once in the static constructor and used to decrypt the
 * record. The rest are Win32 declarations and small helpers for saving the record, checking for an
 * administrator and verifying RSA signatures.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace Licensing
{
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class ActivationLicenseProvider : System.ComponentModel.LicenseProvider
    {
        /// <summary>
        /// Win32 returns nonzero when the window was disabled before the call, so the result
        /// reports the previous state, not success.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr windowHandle, bool enable);

        /// <summary>
        /// size is the buffer size in characters, so the StringBuilder capacity must be at least size.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
        internal static extern int GetModuleFileName(ModuleHandle module, System.Text.StringBuilder fileName, int size);

        /// <summary>
        /// Ends the process at once, without running managed finally blocks or finalizers.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool TerminateProcess(IntPtr process, int exitCode);

        /// <summary>
        /// The handle returned is a pseudo-handle for the calling process and does not need
        /// CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr GetCurrentProcess2();

        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        private static extern uint GetFileSize(
            uint file,
            IntPtr fileSizeHigh
        );

        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern uint ReadFile(
            uint file,
            byte[] buffer,
            uint bytesToRead,
            ref uint bytesRead,
            IntPtr overlapped
        );

        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
        private static extern uint CreateFile(
            string fileName,
            uint desiredAccess,
            uint shareMode,
            IntPtr securityAttributes,
            uint creationDisposition,
            uint flagsAndAttributes,
            IntPtr templateFile
        );

        [DllImport("Kernel32.dll", EntryPoint = "CreateFile")]
        private static extern IntPtr CreateFile(
            string fileName,
            uint desiredAccess,
            int shareMode,
            IntPtr securityAttributes,
            int creationDisposition,
            int flagsAndAttributes,
            IntPtr templateFile
        );

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool WriteFile(
            uint file,
            byte[] buffer,
            uint bytesToWrite,
            ref uint bytesWritten,
            IntPtr overlapped
        );

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandle(uint handle);

        /// <summary>
        /// When the buffer is too small, Win32 writes the required byte count into size, so callers
        /// usually call once to size the buffer and again to fill it.
        /// </summary>
        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(
            IntPtr adapterInfo,
            ref long size
        );

        private const double InverseInt31Scale = 4.656612873077393E-10;

        private const double InverseUInt32Scale = 2.3283064365386963E-10;

        private const uint MixConstantA = 842502087U;

        private const uint MixConstantB = 3579807591U;

        private const uint MixConstantC = 273326509U;

        private const uint Bit30Mask = 1073741824U;

        private const uint Bit31Mask = 2147483648U;

        private const uint StateStart = 1U;

        private const uint StateOpen = 2U;

        private const uint StateRead = 1U;

        private const uint StateWrite = 2U;

        private const uint StateClose = 3U;

        private const uint StateFailed = 4U;

        internal static object SyncRoot;

        internal static object LoadLock;

        private static System.Collections.SortedList ResourceTable;

        private static System.Collections.SortedList ValueTable;

        internal static byte[] KeyMaterial;

        private uint StateWordOne;

        private uint StateWordTwo;

        private uint StateWordThree;

        private uint ByteCounter;

        private uint BitCounter;

        internal static byte[] InitVector;

        internal static byte[] KeyData;

        internal static string LicenseKey2;

        private static string LicenseKey1;

        internal static string LicenseFilePath;

        internal static string LicenseOwner;

        private static string LicenseExpiry;

        /// <summary>
        /// Set only at the end of StartLocks. It is static and not keyed by assembly, so once any
        /// assembly passes, later calls for any type return a license without reading a resource.
        /// </summary>
        private static bool IsLicenseChecked;

        private static string TrialMessage;

        private static bool IsTrialChecked;

        private static string ProductName;

        private static bool IsRegistered;

        private static string ActivationUrl;

        private static bool IsActivated;

        private static string MachineId;

        private static bool IsMachineVerified;

        private static string ServerResponse;

        private static bool IsServerChecked;

        static ActivationLicenseProvider()
        {
            SyncRoot = new object();
            LoadLock = new object();
            ValueTable = new System.Collections.SortedList();
            LicenseFilePath = StringTable.LookupKey04;
            LicenseOwner = StringTable.LookupKey05;
            // SHA-256 yields a 32-byte key and MD5 a 16-byte vector, both computed over the UTF-16
            // bytes of their lookup strings, so they stay fixed for the life of the process.
            KeyData = SHA256.Create().ComputeHash(Encoding.Unicode.GetBytes(StringTable.LookupKey06));
            InitVector = MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(StringTable.LookupKey07));
        }

        /// <summary>
        /// Checks the signed settings embedded in the licensed assembly, then starts the
        /// evaluation locks once for the process.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            // The check, the record load and the timer start-up all run under this lock, so
            // concurrent first calls cannot start two sets of timers.
            lock (LoadLock)
            {
                if (IsLicenseChecked)
                {
                    // A new license object is built for each caller's instance, but the key is the
                    // product name stored by the first successful check.
                    return new ProviderLicense(instance, LicenseKey1);
                }
                LicenseSettings settings = new LicenseSettings();
                Stream stream = type.Assembly.GetManifestResourceStream(StringTable.LookupKey02);
                if (stream != null)
                {
                    MemoryStream content = new MemoryStream();
                    // The resource is copied whole so that the signature check and the parse both
                    // work on the same byte array.
                    stream.CopyTo(content);
                    stream.Close();
                    byte[] data = content.ToArray();
                    // Because of the short-circuit, ParsePayload runs only on data whose signature
                    // verified.
                    if (settings.VerifySignature(data) && settings.ParsePayload(data))
                    {
                        return StartLocks(settings, type, instance);
                    }
                }
                // A missing resource and a failed check both end here and report the settings'
                // ErrorMessage.
                if (allowExceptions)
                {
                    throw new LicenseException(type, instance, settings.ErrorMessage);
                }
                return null;
            }
        }

        /// <summary>
        /// Runs behind the licence check: loads the usage record and starts the locks that the
        /// settings turn on.
        /// </summary>
        private static License StartLocks(LicenseSettings settings, Type type, object instance)
        {
            LicenseData licenseData = LoadLicenseData(type.Assembly);
            // The record's Revision and MinorVersion values carry the used-day and run counts, and
            // they reach the host context before any tracker starts.
            HostContext.Current().SetUsedDays(licenseData.Revision);
            HostContext.Current().SetRunCount(licenseData.MinorVersion);
            DayUsageTracker dayTracker = new DayUsageTracker(settings, licenseData, type, KeyData, InitVector);
            DateUsageTracker dateTracker = new DateUsageTracker(settings, licenseData, type, KeyData, InitVector);
            RunCountTracker runTracker = new RunCountTracker(settings, licenseData, type, KeyData, InitVector);
            ExpiryCheckHandler expiryHandler = new ExpiryCheckHandler(settings, type.Assembly);
            dayTracker.DateTracker = dateTracker;
            dateTracker.DayTracker = dayTracker;
            // Counts the minute timers that will run, from 0 to 2. With both AllowReactivation and
            // ShowExpiry set, both trackers get 2; with only one set, both get 1.
            int dateLocks = 0;
            if (settings.AllowReactivation)
            {
                dateLocks++;
            }
            if (settings.ShowExpiry)
            {
                dateLocks++;
            }
            dayTracker.TargetDays = dateLocks;
            dateTracker.TargetCount = dateLocks;
            // Assigning the timers under SyncRoot means any code taking the same lock sees either
            // none or all of them.
            lock (SyncRoot)
            {
                if (settings.AllowReactivation)
                {
                    // Due time 0 makes the first callback run at once on a thread-pool thread, so
                    // the cross-links and targets above must already be set. The period of 60000
                    // ms then repeats it every minute.
                    dayTracker.usageTimer = new Timer(dayTracker.CheckDayUsage, null, 0, 60000);
                }
                if (settings.ShowExpiry)
                {
                    dateTracker.UsageTimer = new Timer(dateTracker.CheckDateUsage, null, 0, 60000);
                }
                if (settings.UseProxy)
                {
                    // A period of Timeout.Infinite makes this callback run exactly once,
                    // immediately.
                    runTracker.runTimer = new Timer(runTracker.CheckRunUsage, null, 0, Timeout.Infinite);
                }
                if (settings.CacheResult)
                {
                    // PollInterval is in minutes and fires once. Values above 35791 overflow the
                    // int product, and Timer rejects the resulting negative due time.
                    expiryHandler.checkTimer = new Timer(expiryHandler.RunCheck, null, settings.PollInterval * 60000, Timeout.Infinite);
                }
            }
            // The trackers own the timers started above. A System.Threading.Timer that becomes
            // unreachable can be collected and stop firing, so this array is handed to ValueTable
            // under the assembly's full name.
            SetSortedItem(ValueTable, type.Assembly.FullName, new object[] { dayTracker, dateTracker, runTracker, expiryHandler });
            LicenseKey1 = settings.ProductName;
            IsLicenseChecked = true;
            return new ProviderLicense(instance, LicenseKey1);
        }

        /// <summary>
        /// The record beside the licensed assembly, else the CommonApplicationData copy, else a
        /// new one.
        /// </summary>
        private static LicenseData LoadLicenseData(Assembly assembly)
        {
            LicenseData licenseData;
            string path;
            // Two attempts: the folder of the assembly's location first, then the shared
            // CommonApplicationData copy.
            for (int i = 0; i < 2; i++)
            {
                // A fresh record for each attempt keeps a partly filled record from the first path
                // out of the second attempt.
                licenseData = new LicenseData();
                try
                {
                    if (i == 0)
                    {
                        path = Path.Combine(Path.GetDirectoryName(global::StringTable.StringDecoder.GetLocation(assembly)), LicenseFilePath);
                    }
                    else
                    {
                        // Plain concatenation rather than Path.Combine, so LookupKey03 must supply
                        // the separators around the subfolder.
                        path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + StringTable.LookupKey03 + LicenseFilePath;
                    }
                    // The bytes are decoded as UTF-16 to match SaveLicenseFile. A missing file or
                    // failed decryption falls through to the next path, and any exception is
                    // swallowed the same way.
                    if (File.Exists(path) && licenseData.TryDecryptLicense(Encoding.Unicode.GetString(File.ReadAllBytes(path)), KeyData, InitVector))
                    {
                        return licenseData;
                    }
                }
                catch
                {
                }
            }
            // With neither copy readable, processing continues with an empty record rather than
            // failing the license.
            return new LicenseData();
        }

        /// <summary>
        /// Writes the record in the bytes of the CommonApplicationData copy: UTF-16, no BOM.
        /// </summary>
        internal static void SaveLicenseFile(string directory, string fileName, string text)
        {
            // Overwrites any existing file, and the directory must already exist. If fileName is
            // rooted, Path.Combine ignores directory.
            File.WriteAllBytes(Path.Combine(directory, fileName), Encoding.Unicode.GetBytes(text));
        }

        internal static void ShowMessage(string text)
        {
            System.Windows.Forms.MessageBox.Show(text);
        }

        /// <summary>
        /// True when the process runs as an administrator, who writes to HKEY_LOCAL_MACHINE.
        /// </summary>
        internal static bool UseLocalMachine()
        {
            // This tests the current token, so under UAC a non-elevated administrator gets false.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        internal static LicenseRsaProvider CreateProvider(string keyXml)
        {
            LicenseRsaProvider provider = new LicenseRsaProvider();
            // Malformed XML throws here. A key holding only public parameters is enough for
            // VerifyData below.
            provider.FromXmlString(keyXml);
            return provider;
        }

        /// <summary>
        /// True when signature is the PKCS#1 SHA-1 signature of data under the provider's public key.
        /// </summary>
        internal static bool VerifyData(RSA provider, byte[] data, byte[] signature)
        {
            RSACryptoServiceProvider verifier = new RSACryptoServiceProvider();
            // Only the public half is exported, so a public-only key works. A mismatched signature
            // returns false rather than throwing.
            verifier.ImportParameters(provider.ExportParameters(false));
            return verifier.VerifyData(data, new SHA1CryptoServiceProvider(), signature);
        }
    }
}
