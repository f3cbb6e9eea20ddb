using System;
using System.Runtime.InteropServices;

namespace Licensing
{
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class ActivationLicenseProvider : System.ComponentModel.LicenseProvider
    {
        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(IntPtr p0, bool p1);

        /// <summary>
        /// p2 is the buffer size in characters, so the StringBuilder capacity must be at least p2.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
        internal static extern int GetModuleFileName(ModuleHandle p0, System.Text.StringBuilder p1, int p2);

        [DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool TerminateProcess(IntPtr p0, int p1);

        /// <summary>
        /// Returns the pseudo-handle of the current process, which needs no CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr GetCurrentProcess2();

        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        private static extern uint GetFileSize(
            uint p0,
            IntPtr p1
        );

        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern uint ReadFile(
            uint p0,
            byte[] p1,
            uint p2,
            ref uint p3,
            IntPtr p4
        );

        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
        private static extern uint CreateFile(
            string p0,
            uint p1,
            uint p2,
            IntPtr p3,
            uint p4,
            uint p5,
            IntPtr p6
        );

        /// <summary>
        /// Overloads the earlier CreateFile through its int parameters and returns the handle as
        /// IntPtr. SetLastError is off, so Marshal.GetLastWin32Error is not reliable after it.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "CreateFile")]
        private static extern IntPtr CreateFile(
            string p0,
            uint p1,
            int p2,
            IntPtr p3,
            int p4,
            int p5,
            IntPtr p6
        );

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool WriteFile(
            uint p0,
            byte[] p1,
            uint p2,
            ref uint p3,
            IntPtr p4
        );

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandle(uint p0);

        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(
            IntPtr p0,
            ref long p1
        );

        /// <summary>
        /// Equals 2^-31, so a non-negative 31-bit integer times this lands in [0, 1); for example
        /// 2^30 gives 0.5.
        /// </summary>
        private const double InverseInt31Scale = 4.656612873077393E-10;

        /// <summary>
        /// Equals 2^-32, the same scaling for a full unsigned 32-bit value; 2^31 gives 0.5.
        /// </summary>
        private const double InverseUInt32Scale = 2.3283064365386963E-10;

        private const uint MixConstantA = 842502087U;

        private const uint MixConstantB = 3579807591U;

        private const uint MixConstantC = 273326509U;

        /// <summary>
        /// Bit 30 (1 &lt;&lt; 30); Bit31Mask is the top bit, 1 &lt;&lt; 31.
        /// </summary>
        private const uint Bit30Mask = 1073741824U;

        private const uint Bit31Mask = 2147483648U;

        private const uint StateStart = 1U;

        private const uint StateOpen = 2U;

        /// <summary>
        /// These values overlap with StateStart and StateOpen (1 and 2), so compare a state only
        /// against constants from its own group.
        /// </summary>
        private const uint StateRead = 1U;

        private const uint StateWrite = 2U;

        private const uint StateClose = 3U;

        private const uint StateFailed = 4U;

        internal static object SyncRoot;

        internal static object LoadLock;

        private static System.Collections.SortedList ResourceTable;

        private static System.Collections.SortedList ValueTable;

        internal static byte[] KeyMaterial;

        /// <summary>
        /// These fields belong to each instance, unlike the static tables and keys.
        /// </summary>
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
    }
}
