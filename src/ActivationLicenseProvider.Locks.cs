using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using StringTable;

namespace Licensing
{
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		[GeneratedCode("wsdl", "2.0.50727.42")]
		[DebuggerStepThrough]
		[DesignerCategory("code")]
		internal class ActivateCompletedEventArgs : AsyncCompletedEventArgs
		{
			private object[] results;

			internal ActivateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
				: base(exception, cancelled, userState)
			{
				this.results = results;
			}

			public byte[] Result()
			{
				RaiseExceptionIfNecessary();
				return (byte[])results[0];
			}
		}

		internal delegate void ActivateCompletedEventHandler(object sender, ActivateCompletedEventArgs e);

		private class ExpiryCheckHandler
		{
			internal Timer checkTimer;

			private LicenseSettings settings;

			private Assembly assembly;

			public ExpiryCheckHandler(LicenseSettings settings, Assembly assembly)
			{
				this.assembly = assembly;
				this.settings = settings;
			}

			internal void RunCheck(object state)
			{
				try
				{
					checkTimer.Dispose();
				}
				catch
				{
				}
				try
				{
					HostContext.Current().SetRecordData(RecordData.Expired);
					if (HostContext.Current().GetHostInfo() == HostInfo.Embedded)
					{
						HostContext.Current().DisableHost(HostContext.Current().GetHostHandle());
					}
					if (HostContext.Current().GetHostInfo() == HostInfo.Standalone)
					{
						HostContext.Current().CloseHost(HostContext.Current().GetHostHandle());
					}
					if (settings.CheckRegistry)
					{
						ActivationLicenseProvider.RestartTimerCallback.RestartTimer = new Timer(new RestartTimerCallback().OnRestartTimer, null, 90000, 30000);
						if (settings.CheckDisk)
						{
							try
							{
								ActivationLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
							}
							catch
							{
							}
						}
						string message = settings.DocumentationUrl;
						ActivationLicenseProvider.ShowMessage(message);
					}
					if (settings.CheckDisk)
					{
						try
						{
							ActivationLicenseProvider.TerminateProcess(ActivationLicenseProvider.GetCurrentProcess2(), 1);
						}
						catch
						{
						}
					}
				}
				catch
				{
				}
			}
		}

		private class RestartTimerCallback
		{
			internal static Timer RestartTimer;

			internal void OnRestartTimer(object state)
			{
				RestartTimer.Dispose();
				try
				{
					ActivationLicenseProvider.TerminateProcess(ActivationLicenseProvider.GetCurrentProcess2(), 1);
				}
				catch
				{
				}
			}
		}

		private class DateUsageTracker
		{
			internal Timer UsageTimer;

			internal int TargetCount;

			internal int CurrentCount;

			internal DayUsageTracker DayTracker;

			private LicenseSettings settings;

			private LicenseData licenseData;

			private Type licensedType;

			private byte[] keyBytes;

			private byte[] ivBytes;

			public DateUsageTracker(LicenseSettings settings, LicenseData licenseData, Type licensedType, byte[] keyBytes, byte[] ivBytes)
			{
				this.keyBytes = new byte[0];
				this.ivBytes = new byte[0];
				this.settings = settings;
				this.licenseData = licenseData;
				this.licensedType = licensedType;
				this.keyBytes = keyBytes;
				this.ivBytes = ivBytes;
			}

			internal void CheckDateUsage(object state)
			{
				string registryRoot;
				string subKeyName;
				RegistryKey hive;
				RegistryKey key;
				FileStream stream;
				byte[] bytes;
				string message;
				object lockObject;
				Monitor.Enter(lockObject = ActivationLicenseProvider.SyncRoot);
				try
				{
					if (DateTime.Compare(DateTime.Now, licenseData.StartDate) >= 0)
					{
						licenseData.StartDate = DateTime.Now;
						try
						{
							registryRoot = ActivationLicenseProvider.StringTable.LookupKey01;
							subKeyName = ActivationLicenseProvider.LicenseOwner + StringDecoder.Decode(47128);
							hive = Registry.CurrentUser;
							if (ActivationLicenseProvider.UseLocalMachine())
							{
								hive = Registry.LocalMachine;
							}
							key = hive.OpenSubKey(registryRoot + subKeyName, false);
							if (key == null)
							{
								hive = Registry.CurrentUser;
								if (ActivationLicenseProvider.UseLocalMachine())
								{
									hive = Registry.LocalMachine;
								}
								key = hive.CreateSubKey(registryRoot + subKeyName);
							}
							hive = Registry.CurrentUser;
							if (ActivationLicenseProvider.UseLocalMachine())
							{
								hive = Registry.LocalMachine;
							}
							key = hive.OpenSubKey(registryRoot + subKeyName, true);
							if (key != null)
							{
								key.SetValue(StringDecoder.Decode(47134), licenseData.Encrypt(keyBytes, ivBytes));
								key.Close();
							}
						}
						catch
						{
						}
						try
						{
							if (StringDecoder.GetLocation(licensedType.Assembly).ToString().Length > 0 && File.Exists(StringDecoder.GetLocation(licensedType.Assembly).ToString()))
							{
								ActivationLicenseProvider.SaveLicenseFile(Path.GetDirectoryName(StringDecoder.GetLocation(licensedType.Assembly).ToString()), ActivationLicenseProvider.LicenseFilePath, licenseData.Encrypt(keyBytes, ivBytes));
							}
						}
						catch
						{
						}
						try
						{
							stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ActivationLicenseProvider.StringTable.LookupKey03 + ActivationLicenseProvider.LicenseFilePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
							bytes = Encoding.Unicode.GetBytes(licenseData.Encrypt(keyBytes, ivBytes));
							stream.Write(bytes, 0, bytes.Length);
							stream.Close();
						}
						catch
						{
						}
					}
					if (licenseData.StartDate >= settings.ActivationDate)
					{
						DayTracker.CurrentDays++;
						CurrentCount++;
						if ((settings.CheckHardware && TargetCount == CurrentCount) || (!settings.CheckHardware && CurrentCount > 0))
						{
							try
							{
								HostContext.Current().SetRecordData(RecordData.Expired);
								if (HostContext.Current().GetHostInfo() == HostInfo.Embedded)
								{
									HostContext.Current().DisableHost(HostContext.Current().GetHostHandle());
								}
								if (HostContext.Current().GetHostInfo() == HostInfo.Standalone)
								{
									HostContext.Current().CloseHost(HostContext.Current().GetHostHandle());
								}
								UsageTimer.Dispose();
								if (settings.CheckDebugger)
								{
									message = settings.FallbackUrl;
									message = message.Replace(ActivationLicenseProvider.StringTable.LookupKey17, settings.ActivationDate.ToString());
									message = message.Replace(ActivationLicenseProvider.StringTable.LookupKey18, DateTime.Now.ToString());
									if (settings.CheckDisk)
									{
										ActivationLicenseProvider.RestartTimerCallback.RestartTimer = new Timer(new RestartTimerCallback().OnRestartTimer, null, 90000, 30000);
										try
										{
											ActivationLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
										}
										catch
										{
										}
									}
									ActivationLicenseProvider.ShowMessage(message);
								}
								if (settings.CheckDisk)
								{
									try
									{
										ActivationLicenseProvider.TerminateProcess(ActivationLicenseProvider.GetCurrentProcess2(), 1);
									}
									catch
									{
									}
									return;
								}
							}
							catch
							{
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		private class DayUsageTracker
		{
			internal Timer usageTimer;

			private LicenseSettings settings;

			private LicenseData licenseData;

			internal int TargetDays;

			internal int CurrentDays;

			internal DateUsageTracker DateTracker;

			private Type licensedType;

			private byte[] keyBytes;

			private byte[] ivBytes;

			public DayUsageTracker(LicenseSettings settings, LicenseData licenseData, Type licensedType, byte[] keyBytes, byte[] ivBytes)
			{
				this.keyBytes = new byte[0];
				this.ivBytes = new byte[0];
				this.settings = settings;
				this.licenseData = licenseData;
				this.licensedType = licensedType;
				this.keyBytes = keyBytes;
				this.ivBytes = ivBytes;
			}

			internal void CheckDayUsage(object state)
			{
				int previousDays;
				DateTime today;
				string registryRoot;
				string subKeyName;
				RegistryKey hive;
				RegistryKey key;
				FileStream stream;
				byte[] bytes;
				int remaining;
				string message;
				object lockObject;
				Monitor.Enter(lockObject = ActivationLicenseProvider.SyncRoot);
				try
				{
					previousDays = licenseData.Revision;
					if (previousDays != licenseData.Revision + Math.Abs(DateTime.Now.Subtract(licenseData.EndDate).Days))
					{
						licenseData.Revision += Math.Abs(DateTime.Now.Subtract(licenseData.EndDate).Days);
						today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
						licenseData.EndDate = today;
						HostContext.Current().SetUsedDays(licenseData.Revision);
						try
						{
							registryRoot = ActivationLicenseProvider.StringTable.LookupKey01;
							subKeyName = ActivationLicenseProvider.LicenseOwner + StringDecoder.Decode(47140);
							hive = Registry.CurrentUser;
							if (ActivationLicenseProvider.UseLocalMachine())
							{
								hive = Registry.LocalMachine;
							}
							key = hive.OpenSubKey(registryRoot + subKeyName, false);
							if (key == null)
							{
								hive = Registry.CurrentUser;
								if (ActivationLicenseProvider.UseLocalMachine())
								{
									hive = Registry.LocalMachine;
								}
								key = hive.CreateSubKey(registryRoot + subKeyName);
							}
							hive = Registry.CurrentUser;
							if (ActivationLicenseProvider.UseLocalMachine())
							{
								hive = Registry.LocalMachine;
							}
							key = hive.OpenSubKey(registryRoot + subKeyName, true);
							if (key != null)
							{
								key.SetValue(StringDecoder.Decode(47146), licenseData.Encrypt(keyBytes, ivBytes));
								key.Close();
							}
						}
						catch
						{
						}
						try
						{
							if (StringDecoder.GetLocation(licensedType.Assembly).ToString().Length > 0 && File.Exists(StringDecoder.GetLocation(licensedType.Assembly).ToString()))
							{
								ActivationLicenseProvider.SaveLicenseFile(Path.GetDirectoryName(StringDecoder.GetLocation(licensedType.Assembly).ToString()), ActivationLicenseProvider.LicenseFilePath, licenseData.Encrypt(keyBytes, ivBytes));
							}
						}
						catch
						{
						}
						try
						{
							stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ActivationLicenseProvider.StringTable.LookupKey03 + ActivationLicenseProvider.LicenseFilePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
							bytes = Encoding.Unicode.GetBytes(licenseData.Encrypt(keyBytes, ivBytes));
							stream.Write(bytes, 0, bytes.Length);
							stream.Close();
						}
						catch
						{
						}
					}
					if (licenseData.Revision > settings.TrialDays)
					{
						DateTracker.CurrentCount++;
						CurrentDays++;
						if ((settings.CheckHardware && TargetDays == CurrentDays) || (!settings.CheckHardware && CurrentDays > 0))
						{
							try
							{
								HostContext.Current().SetRecordData(RecordData.Expired);
								if (HostContext.Current().GetHostInfo() == HostInfo.Embedded)
								{
									HostContext.Current().DisableHost(HostContext.Current().GetHostHandle());
								}
								if (HostContext.Current().GetHostInfo() == HostInfo.Standalone)
								{
									HostContext.Current().CloseHost(HostContext.Current().GetHostHandle());
								}
								usageTimer.Dispose();
								if (settings.CheckProcess)
								{
									remaining = settings.TrialDays - licenseData.Revision;
									if (remaining < 0)
									{
										remaining = 0;
									}
									message = settings.ServerUrl;
									message = message.Replace(ActivationLicenseProvider.StringTable.LookupKey13, licenseData.Revision.ToString());
									message = message.Replace(ActivationLicenseProvider.StringTable.LookupKey16, settings.TrialDays.ToString());
									message = message.Replace(ActivationLicenseProvider.StringTable.LookupKey14, remaining.ToString());
									if (settings.CheckDisk)
									{
										ActivationLicenseProvider.RestartTimerCallback.RestartTimer = new Timer(new RestartTimerCallback().OnRestartTimer, null, 90000, 30000);
										try
										{
											ActivationLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
										}
										catch
										{
										}
									}
									ActivationLicenseProvider.ShowMessage(message);
								}
								if (settings.CheckDisk)
								{
									try
									{
										ActivationLicenseProvider.TerminateProcess(ActivationLicenseProvider.GetCurrentProcess2(), 1);
									}
									catch
									{
									}
									return;
								}
							}
							catch
							{
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		private class RunCountTracker
		{
			internal Timer runTimer;

			private LicenseSettings settings;

			private LicenseData licenseData;

			private Type licensedType;

			private byte[] keyBytes;

			private byte[] ivBytes;

			public RunCountTracker(LicenseSettings settings, LicenseData licenseData, Type licensedType, byte[] keyBytes, byte[] ivBytes)
			{
				this.keyBytes = new byte[0];
				this.ivBytes = new byte[0];
				this.settings = settings;
				this.licenseData = licenseData;
				this.licensedType = licensedType;
				this.keyBytes = keyBytes;
				this.ivBytes = ivBytes;
			}

			internal void CheckRunUsage(object state)
			{
				string registryRoot;
				string subKeyName;
				RegistryKey hive;
				RegistryKey key;
				FileStream stream;
				byte[] bytes;
				int remaining;
				string message;
				object lockObject;
				Monitor.Enter(lockObject = ActivationLicenseProvider.SyncRoot);
				try
				{
					licenseData.MinorVersion++;
					HostContext.Current().SetRunCount(licenseData.MinorVersion);
					try
					{
						registryRoot = ActivationLicenseProvider.StringTable.LookupKey01;
						subKeyName = ActivationLicenseProvider.LicenseOwner + StringDecoder.Decode(47152);
						hive = Registry.CurrentUser;
						if (ActivationLicenseProvider.UseLocalMachine())
						{
							hive = Registry.LocalMachine;
						}
						key = hive.OpenSubKey(registryRoot + subKeyName, false);
						if (key == null)
						{
							hive = Registry.CurrentUser;
							if (ActivationLicenseProvider.UseLocalMachine())
							{
								hive = Registry.LocalMachine;
							}
							key = hive.CreateSubKey(registryRoot + subKeyName);
						}
						hive = Registry.CurrentUser;
						if (ActivationLicenseProvider.UseLocalMachine())
						{
							hive = Registry.LocalMachine;
						}
						key = hive.OpenSubKey(registryRoot + subKeyName, true);
						if (key != null)
						{
							key.SetValue(StringDecoder.Decode(47158), licenseData.Encrypt(keyBytes, ivBytes));
							key.Close();
						}
					}
					catch
					{
					}
					try
					{
						if (StringDecoder.GetLocation(licensedType.Assembly).ToString().Length > 0 && File.Exists(StringDecoder.GetLocation(licensedType.Assembly).ToString()))
						{
							ActivationLicenseProvider.SaveLicenseFile(Path.GetDirectoryName(StringDecoder.GetLocation(licensedType.Assembly).ToString()), ActivationLicenseProvider.LicenseFilePath, licenseData.Encrypt(keyBytes, ivBytes));
						}
					}
					catch
					{
					}
					try
					{
						stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ActivationLicenseProvider.StringTable.LookupKey03 + ActivationLicenseProvider.LicenseFilePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
						bytes = Encoding.Unicode.GetBytes(licenseData.Encrypt(keyBytes, ivBytes));
						stream.Write(bytes, 0, bytes.Length);
						stream.Close();
					}
					catch
					{
					}
					if (licenseData.MinorVersion >= settings.TimeoutSeconds)
					{
						HostContext.Current().SetRecordData(RecordData.Expired);
						if (HostContext.Current().GetHostInfo() == HostInfo.Embedded)
						{
							HostContext.Current().DisableHost(HostContext.Current().GetHostHandle());
						}
						if (HostContext.Current().GetHostInfo() == HostInfo.Standalone)
						{
							HostContext.Current().CloseHost(HostContext.Current().GetHostHandle());
						}
						runTimer.Dispose();
						if (settings.CheckNetwork)
						{
							remaining = settings.TimeoutSeconds - licenseData.MinorVersion;
							if (remaining < 0)
							{
								remaining = 0;
							}
							message = settings.ForumUrl;
							message = message.Replace(ActivationLicenseProvider.StringTable.LookupKey23, licenseData.MinorVersion.ToString());
							message = message.Replace(ActivationLicenseProvider.StringTable.LookupKey24, settings.TimeoutSeconds.ToString());
							message = message.Replace(ActivationLicenseProvider.StringTable.LookupKey15, remaining.ToString());
							if (settings.CheckDisk)
							{
								ActivationLicenseProvider.RestartTimerCallback.RestartTimer = new Timer(new RestartTimerCallback().OnRestartTimer, null, 90000, 30000);
								try
								{
									ActivationLicenseProvider.EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
								}
								catch
								{
								}
							}
							ActivationLicenseProvider.ShowMessage(message);
						}
						if (settings.CheckDisk)
						{
							try
							{
								ActivationLicenseProvider.TerminateProcess(ActivationLicenseProvider.GetCurrentProcess2(), 1);
							}
							catch
							{
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		[ComVisible(true)]
		internal struct ModuleHandle
		{
			internal object Instance;

			internal IntPtr Handle;

			public ModuleHandle(object instance, IntPtr handle)
			{
				Instance = instance;
				Handle = handle;
			}

			public object ObjectValue()
			{
				return Instance;
			}

			public IntPtr HandleValue()
			{
				return Handle;
			}

			public static explicit operator IntPtr(ModuleHandle moduleHandle)
			{
				return moduleHandle.Handle;
			}

			public static IntPtr ToHandle(ModuleHandle moduleHandle)
			{
				return moduleHandle.Handle;
			}
		}

		[LicenseProvider(typeof(ActivationLicenseProvider))]
		private class LicenseValidator
		{
			private void ValidateLicense()
			{
				LicenseManager.Validate(typeof(ActivationLicenseProvider));
			}
		}

		private class ProviderLicense : License
		{
			private object owner;

			private string key;

			public ProviderLicense(object owner, string key)
			{
				this.owner = owner;
				this.key = key;
			}

			public override string LicenseKey => key;

			public override void Dispose()
			{
			}
		}

		internal partial class LicenseRsaProvider : RSA
		{
			private const int OptionOne = 1;

			private const int OptionTwo = 2;

			private static byte[] publicKeyBlob;

			private static byte[] privateKeyBlob;

			private int keySizeBytes;

			private KeyPart Modulus;

			private KeyPart PublicExponent;

			private KeyPart PrivateExponent;

			private KeyPart Prime1;

			private KeyPart Prime2;

			private KeyPart Exponent1;

			private KeyPart Exponent2;

			private KeyPart Coefficient;

			public LicenseRsaProvider()
			{
				keySizeBytes = 256;
			}

			public LicenseRsaProvider(int keySize)
			{
				keySizeBytes = keySize / 8;
			}

			public override void ImportParameters(RSAParameters parameters)
			{
				Modulus = new KeyPart(parameters.Modulus);
				PublicExponent = new KeyPart(parameters.Exponent);
				PrivateExponent = new KeyPart(parameters.D);
				Prime1 = new KeyPart(parameters.P);
				Prime2 = new KeyPart(parameters.Q);
				Exponent1 = new KeyPart(parameters.DP);
				Exponent2 = new KeyPart(parameters.DQ);
				Coefficient = new KeyPart(parameters.InverseQ);
			}

			public override RSAParameters ExportParameters(bool includePrivateParameters)
			{
				RSAParameters parameters = new RSAParameters();
				parameters.Modulus = Modulus.Bytes;
				parameters.Exponent = PublicExponent.Bytes;
				if (includePrivateParameters)
				{
					parameters.D = PrivateExponent.Bytes;
					parameters.P = Prime1.Bytes;
					parameters.Q = Prime2.Bytes;
					parameters.DP = Exponent1.Bytes;
					parameters.DQ = Exponent2.Bytes;
					parameters.InverseQ = Coefficient.Bytes;
				}
				return parameters;
			}

			/// <summary>
			/// One number of the key, as the bytes that RSAParameters holds.
			/// </summary>
			internal class KeyPart
			{
				internal byte[] Bytes;

				public KeyPart(byte[] bytes)
				{
					Bytes = bytes;
				}
			}
		}
	}
}
