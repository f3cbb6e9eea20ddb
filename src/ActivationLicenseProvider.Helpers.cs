/*
 * Supports licence checking with three kinds of code. A string table decodes its key names once,
 * when the class is first touched. Many one-call static wrappers take object arguments, cast them
 * to a concrete type (host session, collection, reflection, process, stream or cipher) and forward
 * the call, so each cast can throw InvalidCastException on a wrong type. LicenseData turns a
 * Base64 licence blob back into fields. It decrypts the blob with Rijndael in CBC mode, reads the
 * plaintext as UTF-16, splits it on '|' into name and value pairs, and sets each field whose name
 * matches a key in the string table. When encrypting, SetCipherMode must come before
 * CreateEncryptor, and FlushCryptoStream before ToMemoryArray.
 */
namespace Licensing
{
    #pragma warning disable 1591
    #region ActivationLicenseProvider
    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Diagnostics;

    internal partial class ActivationLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Static fields are set in textual order the first time the class is touched, so each
        /// Decode call runs once per AppDomain and every later read gets the same string instance.
        /// </summary>
        internal class StringTable
        {
            internal static string LookupKey01=global::StringTable.StringDecoder.Decode(41418);
            internal static string LookupKey02=global::StringTable.StringDecoder.Decode(41468);
            internal static string LookupKey03=global::StringTable.StringDecoder.Decode(41484);
            internal static string LookupKey04=global::StringTable.StringDecoder.Decode(41522);
            internal static string LookupKey05=global::StringTable.StringDecoder.Decode(41554);
            internal static string LookupKey06=global::StringTable.StringDecoder.Decode(41592);
            internal static string LookupKey07=global::StringTable.StringDecoder.Decode(41634);
            internal static string LookupKey08=global::StringTable.StringDecoder.Decode(41676);
            internal static string LookupKey09=global::StringTable.StringDecoder.Decode(41714);
            internal static string LookupKey10=global::StringTable.StringDecoder.Decode(41752);
            internal static string LookupKey11=global::StringTable.StringDecoder.Decode(41798);
            internal static string LookupKey12=global::StringTable.StringDecoder.Decode(41832);
            internal static string LookupKey13=global::StringTable.StringDecoder.Decode(41894);
            internal static string LookupKey14=global::StringTable.StringDecoder.Decode(41926);
            internal static string LookupKey15=global::StringTable.StringDecoder.Decode(41952);
            internal static string LookupKey16=global::StringTable.StringDecoder.Decode(41982);
            internal static string LookupKey17=global::StringTable.StringDecoder.Decode(42006);
            internal static string LookupKey18=global::StringTable.StringDecoder.Decode(42044);
            internal static string LookupKey19=global::StringTable.StringDecoder.Decode(42076);
            internal static string LookupKey20=global::StringTable.StringDecoder.Decode(42118);
            internal static string LookupKey21=global::StringTable.StringDecoder.Decode(42154);
            internal static string LookupKey22=global::StringTable.StringDecoder.Decode(42192);
            internal static string LookupKey23=global::StringTable.StringDecoder.Decode(42226);
            internal static string LookupKey24=global::StringTable.StringDecoder.Decode(42262);
            /// <summary>
            /// These eight keys are the field names TryDecryptLicense looks for; a name in the
            /// decrypted text must equal one exactly, as string == is an ordinal, case-sensitive
            /// comparison.
            /// </summary>
            internal static string LicensedSeatsKey=global::StringTable.StringDecoder.Decode(42290);
            internal static string UsageCountKey=global::StringTable.StringDecoder.Decode(42296);
            internal static string RevisionKey=global::StringTable.StringDecoder.Decode(42302);
            internal static string GraceDaysKey=global::StringTable.StringDecoder.Decode(42308);
            internal static string ChecksumKey=global::StringTable.StringDecoder.Decode(42314);
            internal static string ValidFromKey=global::StringTable.StringDecoder.Decode(42320);
            internal static string ValidUntilKey=global::StringTable.StringDecoder.Decode(42326);
            internal static string DisplayLabelKey=global::StringTable.StringDecoder.Decode(42332);
            internal static string LookupKey33=global::StringTable.StringDecoder.Decode(42338);
            internal static string LookupKey34=global::StringTable.StringDecoder.Decode(42346);
        }
        /// <summary>
        /// Each session wrapper casts to IHostSession; any other object throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyRecord(object session, RecordData record){((IHostSession)session).ApplyRecord(record);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReplaceRecord(object session, RecordData record){((IHostSession)session).ReplaceRecord(record);}
        /// <summary>
        /// The indexer adds the key when absent and overwrites the value when present, unlike
        /// AddSortedItem, which throws ArgumentException on a duplicate key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSortedItem(object list, object key, object value){((SortedList)list)[key]=value;}
        /// <summary>
        /// Throws ArgumentOutOfRangeException when start plus length goes past the end, e.g. start
        /// 3 and length 4 on a 5-character string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringOf(object text, int start, int length){return ((string)text).Substring(start, length);}
        /// <summary>
        /// String != compares by value, ordinally, and copes with null: two nulls are equal, and
        /// null against "" counts as different.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDifferentString(object left, object right){return (string)left != (string)right;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseUsageMode GetLicenseUsageMode(object context){return ((LicenseContext)context).UsageMode;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentDomain(){return AppDomain.CurrentDomain;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainAssemblies(object domain){return ((AppDomain)domain).GetAssemblies();}
        /// <summary>
        /// The enumerator starts before the first entry, so MoveNextEntry must return true before
        /// GetEntryKey or GetEntryValue is read, or they throw InvalidOperationException; Hashtable
        /// gives no defined order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHashtableEnumerator(object table){return ((Hashtable)table).GetEnumerator();}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryKey(object enumerator){return ((IDictionaryEnumerator)enumerator).Key;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryValue(object enumerator){return ((IDictionaryEnumerator)enumerator).Value;}
        /// <summary>
        /// Returns false once the entries are used up; changing the table during enumeration makes
        /// the next call throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNextEntry(object enumerator){return ((IEnumerator)enumerator).MoveNext();}
        /// <summary>
        /// Fills the whole buffer; two Random instances built with the same seed yield the same
        /// bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FillRandomBytes(object random, object buffer){((Random)random).NextBytes((byte[])buffer);}
        /// <summary>
        /// Throws ArgumentException when either range runs past its array; an overlapping copy
        /// inside one array behaves as if it went through a temporary buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyArray(object source, int sourceIndex, object destination, int destinationIndex, int length){Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);}
        /// <summary>
        /// Every 3 input bytes become 4 characters, with '=' padding on the last group, so 5 bytes
        /// give 8 characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64Segment(object bytes, int offset, int length){return Convert.ToBase64String((byte[])bytes, offset, length);}
        /// <summary>
        /// NoInlining keeps this wrapper as its own stack frame, so GetCallingAssembly reports the
        /// assembly of the method that called the wrapper. If the wrapper were inlined, it would
        /// report that method's caller instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCallingAssembly(){return Assembly.GetCallingAssembly();}
        /// <summary>
        /// Returns the index the item was stored at, e.g. 0 for the first Add to an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddListItem(object list, object item){return ((ArrayList)list).Add(item);}
        /// <summary>
        /// Can be null when the process was started by unmanaged code rather than a managed
        /// executable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryAssembly(){return Assembly.GetEntryAssembly();}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExecutingAssembly(){return Assembly.GetExecutingAssembly();}
        /// <summary>
        /// Replaces every ordinal occurrence; a null or empty oldValue throws, while a null
        /// newValue removes the matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object text, object oldValue, object newValue){return ((string)text).Replace((string)oldValue, (string)newValue);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListItem(object list, int index){return ((ArrayList)list)[index];}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceNames(object assembly){return ((Assembly)assembly).GetManifestResourceNames();}
        /// <summary>
        /// Uses the current culture's casing rules, so the result for some letters depends on the
        /// machine's culture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToUpperText(object text){return ((string)text).ToUpper();}
        /// <summary>
        /// May return fewer bytes than requested; 0 means the end of the stream, so callers that
        /// need count bytes must loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadStream(object stream, object buffer, int offset, int count){return ((Stream)stream).Read((byte[])buffer, offset, count);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetListCount(object list){return ((ArrayList)list).Count;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHostSession(){return HostContext.Current();}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBaseDirectory(object domain){return ((AppDomain)domain).BaseDirectory;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object path){return Directory.Exists((string)path);}
        /// <summary>
        /// Matches with Equals and returns -1 when the item is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfListItem(object list, object item){return ((ArrayList)list).IndexOf(item);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSetupInformation(object domain){return ((AppDomain)domain).SetupInformation;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPrivateBinPath(object setup){return ((AppDomainSetup)setup).PrivateBinPath;}
        /// <summary>
        /// Returns null when no data was stored under that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainData(object domain, object name){return ((AppDomain)domain).GetData((string)name);}
        /// <summary>
        /// Throws DirectoryNotFoundException for a missing path; DirectoryExists can be checked
        /// first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFilePaths(object path, object searchPattern){return Directory.GetFiles((string)path,(string)searchPattern);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcess(){return Process.GetCurrentProcess();}
        /// <summary>
        /// Zero when the process has no visible main window, as with a console or a service.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static nint GetMainWindowHandle(object process){return ((Process)process).MainWindowHandle;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowMessageText(object text){ShowMessage((string)text);}
        /// <summary>
        /// Local time, so it can jump with daylight-saving or clock changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow(){return DateTime.Now;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static HostInfo GetHostInfo(object session){return ((IHostSession)session).GetHostInfo();}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RecordData GetHostPayload(object session){return ((IHostSession)session).GetHostPayload();}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagA(object session, bool value){((IHostSession)session).SetHostFlagA(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagB(object session, bool value){((IHostSession)session).SetHostFlagB(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostCountA(object session, int value){((IHostSession)session).SetHostCountA(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostCountB(object session, int value){((IHostSession)session).SetHostCountB(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostEnabledA(object session, bool value){((IHostSession)session).SetHostEnabledA(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostTime(object session, DateTime value){((IHostSession)session).SetHostTime(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostStateA(object session, bool value){((IHostSession)session).SetHostStateA(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostIndex(object session, int value){((IHostSession)session).SetHostIndex(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostOffset(object session, int value){((IHostSession)session).SetHostOffset(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostEnabledB(object session, bool value){((IHostSession)session).SetHostEnabledB(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostLevel(object session, int value){((IHostSession)session).SetHostLevel(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostBlock(object session, int value){((IHostSession)session).SetHostBlock(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostActive(object session, bool value){((IHostSession)session).SetHostActive(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostSize(object session, int value){((IHostSession)session).SetHostSize(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostVisible(object session, bool value){((IHostSession)session).SetHostVisible(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostPosition(object session, int value){((IHostSession)session).SetHostPosition(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHostText(object session){return ((IHostSession)session).GetHostText();}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearSortedList(object list){((SortedList)list).Clear();}
        /// <summary>
        /// Keeps keys sorted with their IComparer; the key must not be null, and keys must be
        /// mutually comparable or Add throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSortedItem(object list, object key, object value){((SortedList)list).Add(key, value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagC(object session, bool value){((IHostSession)session).SetHostFlagC(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostName(object session, object value){((IHostSession)session).SetHostName((string)value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostTitle(object session, object value){((IHostSession)session).SetHostTitle((string)value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagD(object session, bool value){((IHostSession)session).SetHostFlagD(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagE(object session, bool value){((IHostSession)session).SetHostFlagE(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagF(object session, bool value){((IHostSession)session).SetHostFlagF(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagG(object session, bool value){((IHostSession)session).SetHostFlagG(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagH(object session, bool value){((IHostSession)session).SetHostFlagH(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagI(object session, bool value){((IHostSession)session).SetHostFlagI(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagJ(object session, bool value){((IHostSession)session).SetHostFlagJ(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostMode(object session, int value){((IHostSession)session).SetHostMode(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHostFlagK(object session, bool value){((IHostSession)session).SetHostFlagK(value);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object process){return ((Process)process).ProcessName;}
        /// <summary>
        /// Returns an empty array when nothing matches; the name carries no ".exe" extension, and
        /// the current process is included when its name matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessesByName(object name){return Process.GetProcessesByName((string)name);}
        /// <summary>
        /// Math.Abs(int.MinValue) has no positive int result and throws OverflowException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AbsoluteValue(int value){return Math.Abs(value);}
        /// <summary>
        /// Returns a negative, zero or positive value; only Ticks are compared, so a UTC and a
        /// local value with the same clock reading count as equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareDates(DateTime first, DateTime second){return DateTime.Compare(first, second);}
        /// <summary>
        /// Equal dates return true; like CompareDates, Kind is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDateAtOrAfter(DateTime first, DateTime second){return (first >= second);}
        internal static bool AlwaysTrue(){return true;}
        internal static bool AlwaysFalse(){return false;}
        /// <summary>
        /// Set the mode before CreateEncryptor, because the transform captures it when created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode(object algorithm, CipherMode mode){((SymmetricAlgorithm)algorithm).Mode=mode;}
        /// <summary>
        /// Throws when the key length is not one the algorithm accepts, or when the IV length
        /// differs from the block size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateEncryptor(object algorithm, object key, object iv){return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);}
        /// <summary>
        /// UTF-16 little-endian with 2 bytes per character, e.g. "AB" becomes 4 bytes;
        /// TryDecryptLicense decodes with the same encoding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding(){return Encoding.Unicode;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncodedBytes(object encoding, object text){return ((Encoding)encoding).GetBytes((string)text);}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteStream(object stream, object buffer, int offset, int count){((Stream)stream).Write((byte[])buffer, offset, count);}
        /// <summary>
        /// Pads and writes the last block; it must run before ToMemoryArray reads the output or
        /// that block is lost, and a second call throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream(object stream){((CryptoStream)stream).FlushFinalBlock();}
        /// <summary>
        /// ToArray still works after the MemoryStream is closed, so the copy can be taken either
        /// side of CloseStream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToMemoryArray(object stream){return ((MemoryStream)stream).ToArray();}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(object stream){((Stream)stream).Close();}
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64String(object bytes){return Convert.ToBase64String((byte[])bytes);}
        internal static bool IsAvailable(){return true;}
        internal static bool IsUnavailable(){return false;}
        internal partial class LicenseData
        {
            /// <summary>
            /// Both start as today's date at midnight, from the constructor, and change only when
            /// the matching key appears in the licence text.
            /// </summary>
            internal DateTime StartDate, EndDate;
            /// <summary>
            /// All default to 0 except Revision, which the constructor sets to 1.
            /// </summary>
            internal int LicensedSeats, MinorVersion, Revision, Flags;
            internal ulong Checksum;
            internal string DisplayLabel;
            private string payloadBuffer;
            public LicenseData()
            {
                // Builds the date from its parts, so the time is 00:00 and Kind is Unspecified.
                this.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                this.EndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                this.Revision = 1;
                this.DisplayLabel = "";
                this.payloadBuffer = "";
            }
            /// <summary>
            /// Returns true when every field pair parsed. Only failures inside the parsing loop
            /// give false: a bad Base64 string throws FormatException, and a wrong key or bad
            /// padding throws CryptographicException at FlushFinalBlock, both to the caller.
            /// </summary>
            internal bool TryDecryptLicense(string licenseText, byte[] key, byte[] iv)
            {
                byte[] cipherBytes = Convert.FromBase64String(licenseText);
                // The default block size is 128 bits, so iv must be 16 bytes; the default PKCS7
                // padding is stripped by FlushFinalBlock.
                RijndaelManaged rijndael = new RijndaelManaged();
                rijndael.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                // In Write mode, ciphertext written into the CryptoStream comes out as plaintext
                // in output.
                CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
                // Decrypts the last block and strips padding; skipping it would leave the final
                // plaintext bytes out of output.ToArray().
                cryptoStream.FlushFinalBlock();
                byte[] plainBytes = output.ToArray();
                output.Close();
                cryptoStream.Close();
                // The parameter is reused for the plaintext; it is a local copy, so the caller's
                // string is unchanged.
                licenseText = Encoding.Unicode.GetString(plainBytes, 0, plainBytes.Length);
                try
                {
                    string[] fields;
                    int index;
                    // "A|1|B|2" splits into four fields, read as the pairs A=1 and B=2; a value
                    // that itself holds '|' would shift every later pair.
                    fields = licenseText.Split(new char[] { '|' });
                    // Integer halving drops an unpaired last field, e.g. 5 fields give 2 pairs and
                    // the fifth field is ignored.
                    for (index = 0; index < fields.Length / 2; index++)
                    {
                        string name = fields[index * 2];
                        string value = fields[index * 2 + 1];
                        // Unknown names are skipped, and a repeated name keeps its last value. A
                        // parse exception ends the loop and gives false, but fields set from
                        // earlier pairs keep their new values.
                        if (name == ActivationLicenseProvider.StringTable.LicensedSeatsKey) LicensedSeats = ParseInt32(value);
                        else if (name == ActivationLicenseProvider.StringTable.UsageCountKey) MinorVersion = ParseInt32(value);
                        else if (name == ActivationLicenseProvider.StringTable.RevisionKey) Revision = ParseInt32(value);
                        else if (name == ActivationLicenseProvider.StringTable.GraceDaysKey) Flags = ParseInt32(value);
                        else if (name == ActivationLicenseProvider.StringTable.ChecksumKey) Checksum = ParseUInt64(value);
                        else if (name == ActivationLicenseProvider.StringTable.ValidFromKey) StartDate = ParseDate(value);
                        else if (name == ActivationLicenseProvider.StringTable.ValidUntilKey) EndDate = ParseDate(value);
                        else if (name == ActivationLicenseProvider.StringTable.DisplayLabelKey) DisplayLabel = value;
                    }
                }
                catch
                {
                    // The object may already be partly filled here, so callers should not trust
                    // its fields after a false result.
                    return false;
                }
                return true;
            }
        }
        #endregion
    }
}
