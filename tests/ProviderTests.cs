using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Licensing;
using Microsoft.Win32;
using StringTable;
using Xunit;

// The locks share the process's licence state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Makes LicenseManager consult the provider for this class; this test assembly carries no
	/// settings of its own.
	/// </summary>
	[LicenseProvider(typeof(ActivationLicenseProvider))]
	public class ProviderTests : IDisposable
	{
		// Settings are name|value pairs; names and true are the hidden-string stand-in's ids.
		// Quiet turns off the messages and the ending of the process (CheckDisk, CheckProcess,
		// CheckDebugger, CheckNetwork and CheckRegistry false).
		private const string Quiet = "46268|0|46350|0|46376|0|46522|0|46576|0|";

		/// <summary>
		/// Has no trailing separator, so it must come last when appended to Quiet.
		/// </summary>
		private const string UsedDaysLock = "45748|47062";

		private string besideFile = Path.Combine(Path.GetDirectoryName(typeof(ProviderTests).Assembly.Location), ActivationLicenseProvider.LicenseFilePath);

		private string commonFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ActivationLicenseProvider.StringTable.LookupKey03 + ActivationLicenseProvider.LicenseFilePath;

		public ProviderTests()
		{
			// Clears records left by an earlier test or run; File.Delete does nothing when the
			// file is missing.
			Dispose();
			// The state is process-wide, so a test that ended Expired would otherwise let the next
			// one pass early.
			HostContext.Current().SetRecordData(RecordData.Valid);
		}

		/// <summary>
		/// Removes the records that the locks write: the files and the registry keys.
		/// </summary>
		public void Dispose()
		{
			File.Delete(besideFile);
			File.Delete(commonFile);
			foreach (RegistryKey hive in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine })
			{
				foreach (string name in hive.GetSubKeyNames())
				{
					// Only subkeys whose names begin with this prefix are removed; the rest of the
					// hive is left as it is.
					if (name.StartsWith(ActivationLicenseProvider.StringTable.LookupKey01 + ActivationLicenseProvider.LicenseOwner))
					{
						hive.DeleteSubKeyTree(name);
					}
				}
			}
		}

		[Fact]
		public void CheckRefusesAnAssemblyWithoutSettings()
		{
			Assert.False(LicenseManager.IsValid(typeof(ProviderTests)));
			LicenseException refusal = Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(ProviderTests), this));
			Assert.Equal(StringDecoder.Decode(44404), refusal.Message);
		}

		[Fact]
		public void CheckRefusesSettingsSignedByAnotherKey()
		{
			RSACryptoServiceProvider key = new RSACryptoServiceProvider(1024);
			// Signed with a fresh key, so the signature is well formed but cannot verify against
			// the provider's key.
			byte[] signature = key.SignData(Encoding.Unicode.GetBytes(UsedDaysLock), new SHA1CryptoServiceProvider());
			string folder = Path.GetDirectoryName(besideFile);
			AssemblyName name = new AssemblyName("SignedSettings");
			// Saved to the test assembly's folder so that LoadFrom below can load it from a file.
			AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
			ModuleBuilder module = assembly.DefineDynamicModule(name.Name, name.Name + ".dll");
			module.DefineManifestResource(ActivationLicenseProvider.StringTable.LookupKey02, new MemoryStream(ActivationLicenseProvider.Settings(signature, UsedDaysLock)), ResourceAttributes.Public);
			TypeBuilder type = module.DefineType("Licensed", TypeAttributes.Public);
			type.SetCustomAttribute(new CustomAttributeBuilder(typeof(LicenseProviderAttribute).GetConstructor(new Type[] { typeof(Type) }), new object[] { typeof(ActivationLicenseProvider) }));
			type.CreateType();
			assembly.Save(name.Name + ".dll");
			Assert.False(LicenseManager.IsValid(Assembly.LoadFrom(Path.Combine(folder, name.Name + ".dll")).GetType("Licensed")));
		}

		[Fact]
		public void UsedDaysOverTheLimitExpire()
		{
			Seed(besideFile, ActivationLicenseProvider.StringTable.RevisionKey + "|40");
			ActivationLicenseProvider.StartLocks(Quiet + UsedDaysLock, GetType());
			Assert.True(Expires());
		}

		[Fact]
		public void UsedDaysUnderTheLimitAreCountedAndWrittenBack()
		{
			string seed = Seed(besideFile, ActivationLicenseProvider.StringTable.RevisionKey + "|1|" + ActivationLicenseProvider.StringTable.ValidUntilKey + "|" + DateTime.Today.AddDays(-2).ToString("yyyyMMdd"));
			License license = ActivationLicenseProvider.StartLocks(Quiet + UsedDaysLock, GetType());
			Assert.Equal(ActivationLicenseProvider.StringTable.LookupKey12, license.LicenseKey);
			// Polls up to 200 times 50 ms, about 10 seconds, until the file differs from the seed,
			// because the record may be written after StartLocks returns.
			for (int i = 0; i < 200 && Encoding.Unicode.GetString(File.ReadAllBytes(besideFile)) == seed; i++)
			{
				Thread.Sleep(50);
			}
			string written = Encoding.Unicode.GetString(File.ReadAllBytes(besideFile));
			Assert.NotEqual(seed, written);
			// The written record must still decrypt with the provider's own key and vector.
			Assert.True(new ActivationLicenseProvider.LicenseData().TryDecryptLicense(written, ActivationLicenseProvider.KeyData, ActivationLicenseProvider.InitVector));
			Assert.Equal(RecordData.Valid, ActivationLicenseProvider.GetHostPayload(ActivationLicenseProvider.GetHostSession()));
		}

		[Fact]
		public void BadRecordBesideTheAssemblyFallsBackToTheCommonCopy()
		{
			// Plain UTF-16 text, not sealed, so it cannot decrypt, and the provider has to go on
			// to the common copy.
			File.WriteAllBytes(besideFile, Encoding.Unicode.GetBytes("not a record"));
			Seed(commonFile, ActivationLicenseProvider.StringTable.RevisionKey + "|40");
			ActivationLicenseProvider.StartLocks(Quiet + UsedDaysLock, GetType());
			Assert.True(Expires());
		}

		[Fact]
		public void ExpiryDateExpires()
		{
			// 20000101 is read as yyyyMMdd, 1 January 2000, a date long past when the test runs.
			ActivationLicenseProvider.StartLocks(Quiet + "45824|47062|45856|20000101", GetType());
			Assert.True(Expires());
		}

		[Fact]
		public void RunCountExpires()
		{
			ActivationLicenseProvider.StartLocks(Quiet + "46008|47062|46032|1", GetType());
			Assert.True(Expires());
		}

		[Fact]
		public void TimePerRunExpires()
		{
			ActivationLicenseProvider.StartLocks(Quiet + "46068|47062|46090|0", GetType());
			Assert.True(Expires());
		}

		[Fact]
		public void VerifyDataAcceptsOnlyTheSignatureOfTheData()
		{
			RSACryptoServiceProvider key = new RSACryptoServiceProvider(1024);
			byte[] data = Encoding.Unicode.GetBytes(UsedDaysLock);
			byte[] signature = key.SignData(data, new SHA1CryptoServiceProvider());
			// ToXmlString(false) exports only the public half, which can verify but not sign.
			RSA provider = ActivationLicenseProvider.CreateProvider(key.ToXmlString(false));
			Assert.True(ActivationLicenseProvider.VerifyData(provider, data, signature));
			// Changing one byte of the data must make the same signature fail.
			data[0]++;
			Assert.False(ActivationLicenseProvider.VerifyData(provider, data, signature));
		}

		[Fact]
		public void PayloadSetsTheNamedSettings()
		{
			string product = Convert.ToBase64String(Encoding.Unicode.GetBytes("Product"));
			string attributes = Convert.ToBase64String(Encoding.Unicode.GetBytes("a|1|b|2"));
			// Product name and attributes go in as Base64 of UTF-16 text so that the | signs
			// inside them do not split the payload.
			var settings = ActivationLicenseProvider.ParseSettings("45748|47062|45780|7|45856|20300102|45610|" + product + "|47032|" + attributes);
			Assert.True(settings.Parsed);
			Assert.True(settings.AllowReactivation);
			Assert.Equal(7, settings.TrialDays);
			// Dates are read as yyyyMMdd: 20300102 is 2 January 2030.
			Assert.Equal(new DateTime(2030, 1, 2), settings.ActivationDate);
			Assert.Equal("Product", settings.ProductName);
			Assert.Equal("1", settings.Attributes["a"]);
			Assert.Equal("2", settings.Attributes["b"]);
			// One value that is not a number makes the whole parse report failure.
			Assert.False(ActivationLicenseProvider.ParseSettings("45780|seven").Parsed);
		}

		[Fact]
		public void RecordDecryptsIntoTheFieldsItsNamesMapTo()
		{
			ActivationLicenseProvider.LicenseData data = new ActivationLicenseProvider.LicenseData();
			string record = ActivationLicenseProvider.StringTable.UsageCountKey + "|4|" + ActivationLicenseProvider.StringTable.GraceDaysKey + "|9|" + ActivationLicenseProvider.StringTable.ValidFromKey + "|20250301|" + ActivationLicenseProvider.StringTable.ValidUntilKey + "|20250315";
			Assert.True(data.TryDecryptLicense(Seal(record), ActivationLicenseProvider.KeyData, ActivationLicenseProvider.InitVector));
			Assert.Equal(4, data.MinorVersion);
			Assert.Equal(9, data.Flags);
			Assert.Equal(new DateTime(2025, 3, 1), data.StartDate);
			Assert.Equal(new DateTime(2025, 3, 15), data.EndDate);
			// Text that is not Base64 throws instead of returning false.
			Assert.Throws<FormatException>(() => data.TryDecryptLicense("not Base64!", ActivationLicenseProvider.KeyData, ActivationLicenseProvider.InitVector));
		}

		[Fact]
		public void EncryptWritesTheEightFieldsInOrder()
		{
			ActivationLicenseProvider.LicenseData data = new ActivationLicenseProvider.LicenseData();
			data.LicensedSeats = 2;
			data.MinorVersion = 3;
			data.Revision = 4;
			data.Flags = 5;
			data.Checksum = 6;
			data.DisplayLabel = "label";
			string field = StringDecoder.Decode(42358);
			string value = StringDecoder.Decode(42364);
			string text = Open(data.Encrypt(ActivationLicenseProvider.KeyData, ActivationLicenseProvider.InitVector));
			// Separators come from the string table, so the expected text is built from them
			// rather than from literal signs.
			Assert.StartsWith(ActivationLicenseProvider.StringTable.LicensedSeatsKey + value + "2" + field + ActivationLicenseProvider.StringTable.UsageCountKey + value + "3" + field + ActivationLicenseProvider.StringTable.RevisionKey + value + "4" + field + ActivationLicenseProvider.StringTable.GraceDaysKey + value + "5" + field + ActivationLicenseProvider.StringTable.ChecksumKey + value + "6" + field + ActivationLicenseProvider.StringTable.ValidFromKey + value, text);
			// The dates are not set here, so only the end date's key and separators are checked,
			// not its value.
			Assert.Contains(field + ActivationLicenseProvider.StringTable.ValidUntilKey + value, text);
			Assert.EndsWith(field + ActivationLicenseProvider.StringTable.DisplayLabelKey + value + "label", text);
		}

		/// <summary>
		/// Waits for a lock to mark the program's state expired.
		/// </summary>
		private static bool Expires()
		{
			// Polls up to 200 times 50 ms, about 10 seconds, because a lock may set the state
			// after StartLocks has returned.
			for (int i = 0; i < 200 && ActivationLicenseProvider.GetHostPayload(ActivationLicenseProvider.GetHostSession()) != RecordData.Expired; i++)
			{
				Thread.Sleep(50);
			}
			return ActivationLicenseProvider.GetHostPayload(ActivationLicenseProvider.GetHostSession()) == RecordData.Expired;
		}

		private static string Seed(string path, string record)
		{
			string text = Seal(record);
			File.WriteAllBytes(path, Encoding.Unicode.GetBytes(text));
			return text;
		}

		private static string Seal(string record)
		{
			byte[] bytes = Encoding.Unicode.GetBytes(record);
			// Uses the provider's key and vector with RijndaelManaged's default mode and padding,
			// so the result reads like a record the provider wrote.
			return Convert.ToBase64String(new RijndaelManaged().CreateEncryptor(ActivationLicenseProvider.KeyData, ActivationLicenseProvider.InitVector).TransformFinalBlock(bytes, 0, bytes.Length));
		}

		private static string Open(string text)
		{
			byte[] bytes = Convert.FromBase64String(text);
			return Encoding.Unicode.GetString(new RijndaelManaged().CreateDecryptor(ActivationLicenseProvider.KeyData, ActivationLicenseProvider.InitVector).TransformFinalBlock(bytes, 0, bytes.Length));
		}
	}
}
