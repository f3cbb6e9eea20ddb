using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using StringDecoder = StringTable.StringDecoder;

namespace Licensing
{
	/// <summary>
	/// This class is used to check the validation of the license.
	/// </summary>
	internal partial class ActivationLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Holds the license values and builds the encrypted license record.
		/// </summary>
		internal partial class LicenseData
		{
		internal bool IsEnabled(string value)
		{
			if (value == StringDecoder.Decode(42352))
				return true;
			return false;
		}
		
		internal int ParseInt32(string value)
		{
			return Convert.ToInt32(value);
		}
		
		internal ulong ParseUInt64(string value)
		{
			return Convert.ToUInt64(value);
		}
		
		internal DateTime ParseDate(string value)
		{
			string year = value.Substring(0, 4);
			string month = value.Substring(4, 2);
			string day = value.Substring(6, 2);
			return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
		}
		
		internal string Encrypt(byte[] Key, byte[] IV)
		{
			payloadBuffer = "";
			AppendField(ActivationLicenseProvider.StringTable.LicensedSeatsKey);
			AppendValue(LicensedSeats);

			AppendField(ActivationLicenseProvider.StringTable.UsageCountKey);
			AppendValue(MinorVersion);

			AppendField(ActivationLicenseProvider.StringTable.RevisionKey);
			AppendValue(Revision);

			AppendField(ActivationLicenseProvider.StringTable.GraceDaysKey);
			AppendValue(Flags);

			AppendField(ActivationLicenseProvider.StringTable.ChecksumKey);
			AppendValue(Checksum);

			AppendField(ActivationLicenseProvider.StringTable.ValidFromKey);
			AppendValue(StartDate);

			AppendField(ActivationLicenseProvider.StringTable.ValidUntilKey);
			AppendValue(EndDate);

			AppendField(ActivationLicenseProvider.StringTable.DisplayLabelKey);
			AppendValue(DisplayLabel);

			byte[] Input = Encoding.Unicode.GetBytes(payloadBuffer);

			//Using RijndaelManaged algorithm to encrypt information.
			RijndaelManaged Rijndael = new RijndaelManaged();
			Rijndael.Mode = CipherMode.CBC;
			ICryptoTransform Encryptor = Rijndael.CreateEncryptor(Key, IV);
			MemoryStream Stream = new MemoryStream();
			CryptoStream OutputStream = new CryptoStream(Stream, Encryptor, CryptoStreamMode.Write);
			OutputStream.Write(Input, 0, Input.Length);
			OutputStream.FlushFinalBlock();
			byte[] temp = Stream.ToArray();
			Stream.Close();
			OutputStream.Close();
			payloadBuffer = Convert.ToBase64String(temp);
			return payloadBuffer;
		}
		
		internal void AppendField(string value)
		{
			if (payloadBuffer.Length > 0)
				payloadBuffer += StringDecoder.Decode(42358);
			payloadBuffer += value;
		}
		
		internal void AppendValue(object value)
		{
			payloadBuffer += StringDecoder.Decode(42364);
			if (value is int)
			{
				payloadBuffer += ((int)value).ToString();
			}
			else if (value is DateTime)
			{
				payloadBuffer = payloadBuffer + 
					((DateTime)value).Year.ToString(StringDecoder.Decode(42370)) + 
					((DateTime)value).Month.ToString(StringDecoder.Decode(42378)) + 
					((DateTime)value).Day.ToString(StringDecoder.Decode(42386));
			}
			else if (value is ulong)
			{
				payloadBuffer += ((ulong)value).ToString();
			}
			else if (value is string)
			{
				payloadBuffer += value.ToString();
			}
			else
			{
				throw new Exception(StringDecoder.Decode(42394));
			}
		}
		}
		
		/// <summary>
		/// Stores the licenses information.
		/// </summary>
		private class LicenseSettings
		{
		#region Members.
		
		internal string Header;
		internal ArrayList Entries;
		internal bool AllowOffline;
		internal bool AllowTrial;
		internal bool AllowExport;
		internal bool AllowPrint;
		internal bool AllowNetwork;
		internal bool ShowSplash;
		internal bool EnableLogging;
		internal bool EnableTelemetry;
		internal bool CheckClock;
		internal bool AllowRemote;
		internal bool RequireSignature;
		internal string Description;
		internal bool ShowNag;
		internal bool AutoUpdate;
		internal bool ValidateHost;
		internal string SupportUrl;
		internal string ProductName;
		internal int MaxActivations;
		internal int GraceDays;
		internal bool RequireInternet;
		internal bool AllowReactivation;
		internal int TrialDays;
		internal bool ShowExpiry;
		internal DateTime ActivationDate;
		internal bool StrictMode;
		internal int ReminderDays;
		internal bool AllowDebug;
		internal int RetryCount;
		internal bool UseProxy;
		internal int TimeoutSeconds;
		internal bool CacheResult;
		internal int PollInterval;
		internal bool CompressPayload;
		internal bool CheckHardware;
		internal bool CheckDomain;
		internal bool CheckMac;
		internal bool CheckDisk;
		internal bool CheckClockSkew;
		internal bool CheckProcess;
		internal bool CheckDebugger;
		internal bool CheckVm;
		internal bool CheckRegistry;
		internal bool CheckLocale;
		internal bool CheckFiles;
		internal bool CheckNetwork;
		internal bool CheckService;
		internal string ServerUrl;
		internal string FallbackUrl;
		internal string ContactEmail;
		internal string WebsiteUrl;
		internal string RefundUrl;
		internal string ForumUrl;
		internal string DocumentationUrl;
		internal string LicenseUrl;
		internal string Notes;
		internal string ErrorMessage;
		internal Hashtable Attributes;

		private static readonly int[] FieldNameIds = new int[]
		{
			45260, 45304, 45338, 45360, 45382, 45410, 45420, 45430, 45442, 45450,
			45474, 45500, 45510, 45532, 45560, 45580, 45610, 45634, 45678, 45710,
			45748, 45780, 45824, 45856, 45900, 45924, 45960, 45978, 46008, 46032,
			46068, 46090, 46124, 46140, 46188, 46242, 46268, 46302, 46350, 46376,
			46402, 46440, 46486, 46522, 46552, 46576, 46608, 46646, 46684, 46734,
			46792, 46840, 46882, 46918, 46962, 47006, 47032
		};
		private static Dictionary<string, int> fieldIndexes;
		
		#endregion
		public LicenseSettings()
		{
			Header = "";
			Entries = new ArrayList();
			AllowOffline = true;
			AllowTrial = true;
			ShowSplash = true;
			CheckClock = true;
			Description = "";
			ShowNag = true;
			SupportUrl = StringDecoder.Decode(42430);
			ProductName = ActivationLicenseProvider.StringTable.LookupKey12;
			MaxActivations = 5;
			TrialDays = 31;
			ActivationDate = System.DateTime.Now.AddDays(1);
			ReminderDays = 20;
			RetryCount = 10;
			TimeoutSeconds = 60;
			PollInterval = 1;
			CheckHardware = true;
			CheckDomain = true;
			CheckMac = true;
			CheckDisk = true;
			CheckClockSkew = true;
			CheckProcess = true;
			CheckDebugger = true;
			CheckVm = true;
			CheckRegistry = true;
			CheckLocale = true;
			CheckFiles = true;
			CheckNetwork = true;
			ServerUrl = StringDecoder.Decode(42448);
			FallbackUrl = StringDecoder.Decode(42760);
			ContactEmail = StringDecoder.Decode(42982);
			WebsiteUrl = StringDecoder.Decode(43410);
			RefundUrl = StringDecoder.Decode(43680);
			ForumUrl = StringDecoder.Decode(43854);
			DocumentationUrl = StringDecoder.Decode(44188);
			LicenseUrl = StringDecoder.Decode(44242);
			Notes = "";
			ErrorMessage = StringDecoder.Decode(44404);
			Attributes = new Hashtable();
		}
		
		/// <summary>
		/// Check the validection of the license.
		/// </summary>
		/// <param name="License">License content.</param>
		/// <returns>Return true for valid.</returns>
		internal bool VerifySignature(byte[] License)
		{
			try
			{
				MemoryStream SetupInformation = new MemoryStream(License);
				BinaryReader Stream = new BinaryReader(SetupInformation);

				SetupInformation.Position = 0;
				byte[] Key = Stream.ReadBytes(Stream.ReadInt32());
				byte[] IV = Stream.ReadBytes((int)(SetupInformation.Length - 4 - Key.Length));
				Stream.Close();

				//Check the validation of the license.
				if (ActivationLicenseProvider.VerifyData(ActivationLicenseProvider.CreateProvider(StringDecoder.Decode(44426)), IV, Key))
					return true;
				else
					return false;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Load the information from the license.
		/// </summary>
		/// <param name="License">License content.</param>
		/// <returns>Return true for successful.</returns>
		internal bool ParsePayload(byte[] License)
		{
			try
			{
				MemoryStream SetupInformation = new MemoryStream(License);
				BinaryReader Reader = new BinaryReader(SetupInformation);

				SetupInformation.Position = 0;
				byte[] Key = Reader.ReadBytes(Reader.ReadInt32());
				byte[] IV = Reader.ReadBytes((int)(SetupInformation.Length - 4 - Key.Length));
				Reader.Close();

				string contents = Encoding.Unicode.GetString(IV, 0, IV.Length);
				Entries.Clear();
				Attributes.Clear();
				string[] Identifier;
				string[] NodeValues;
				string strNodeValue;
				int j;

				Identifier = contents.Split(new char[] { '|' });
				for(int i = 0; i < Identifier.Length/2; i++)
				{
					int index;
					if (!GetFieldIndexes().TryGetValue(Identifier[i * 2], out index))
						continue;
					switch(index)
					{
						case 0:
							AllowExport = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 1:
							AllowPrint = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 2:
							AllowOffline = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 3:
							AllowTrial = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 4:
							AllowNetwork = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 5:
							ShowSplash = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 6:
							EnableLogging = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 7:
							CheckClock = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 8:
							AllowRemote = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 9:
							RequireSignature = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 10:
							Description = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 11:
							EnableTelemetry = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 12:
							ShowNag = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 13:
							AutoUpdate = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 14:
							ValidateHost = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 15:
							SupportUrl = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 16:
							ProductName = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 17:
							MaxActivations = 
								ParseInt32(Identifier[i * 2 + 1]);
							break;
						case 18:
							GraceDays = 
								ParseInt32(Identifier[i * 2 + 1]);
							break;
						case 19:
							RequireInternet = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 20:
							AllowReactivation = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 21:
							TrialDays = 
								ParseInt32(Identifier[i * 2 + 1]);
							break;
						case 22:
							ShowExpiry = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 23:
							ActivationDate = 
								ParseDate(Identifier[i * 2 + 1]);
							break;
						case 24:
							StrictMode = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 25:
							ReminderDays = 
								ParseInt32(Identifier[i * 2 + 1]);
							break;
						case 26:
							AllowDebug = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 27:
							RetryCount = 
								ParseInt32(Identifier[i * 2 + 1]);
							break;
						case 28:
							UseProxy = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 29:
							TimeoutSeconds = 
								ParseInt32(Identifier[i * 2 + 1]);
							break;
						case 30:
							CacheResult = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 31:
							PollInterval = 
								ParseInt32(Identifier[i * 2 + 1]);
							break;
						case 32:
							CompressPayload = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 33:
							CheckHardware = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 34:
							CheckDomain = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 35:
							CheckMac = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 36:
							CheckDisk = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 37:
							CheckClockSkew = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 38:
							CheckProcess = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 39:
							CheckDebugger = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 40:
							CheckVm = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 41:
							CheckLocale = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 42:
							CheckFiles = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 43:
							CheckNetwork = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 44:
							CheckService = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 45:
							CheckRegistry = 
								ParseBool(Identifier[i * 2 + 1]);
							break;
						case 46:
							ServerUrl = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 47:
							FallbackUrl = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 48:
							ContactEmail = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 49:
							WebsiteUrl = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 50:
							RefundUrl = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 51:
							ForumUrl = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 52:
							LicenseUrl = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 53:
							DocumentationUrl = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 54:
							Notes = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 55:
							ErrorMessage = 
								DecodeString(Identifier[i * 2 + 1]);
							break;
						case 56:
							strNodeValue = DecodeString(Identifier[i * 2 + 1]);
							NodeValues = strNodeValue.Split(new char[] { '|' });
							for (j = 0; j < NodeValues.Length / 2; j++)
								Attributes.Add(NodeValues[j * 2], NodeValues[j * 2 + 1]);
							break;
					}
				}

			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the table that maps each field name to its position.
		/// </summary>
		private static Dictionary<string, int> GetFieldIndexes()
		{
			if (fieldIndexes == null)
			{
				Dictionary<string, int> indexes = new Dictionary<string, int>(FieldNameIds.Length);
				for (int i = 0; i < FieldNameIds.Length; i++)
					indexes.Add(StringDecoder.Decode(FieldNameIds[i]), i);
				fieldIndexes = indexes;
			}
			return fieldIndexes;
		}
		
		/// <summary>
		/// Check the valid of the string value.
		/// </summary>
		/// <param name="strBool">String value.</param>
		/// <returns>Return true for valid.</returns>
		internal bool ParseBool(string strBool)
		{
			if (strBool == StringDecoder.Decode(47062))
				return true;
			return false;
		}
		
		/// <summary>
		/// Convert a string value to an integer value.
		/// </summary>
		/// <param name="strInt32">String value.</param>
		/// <returns>Output integer value.</returns>
		internal int ParseInt32(string strInt32)
		{
			return Convert.ToInt32(strInt32);
		}
		
		/// <summary>
		/// Convert the base 64 string to a string value.
		/// </summary>
		/// <param name="base64Str">Base64 string.</param>
		/// <returns>Output string value.</returns>
		internal string DecodeString(string base64Str)
		{
			if(base64Str.Length == 0)
				return "";
			byte[] tmp;
			tmp = Convert.FromBase64String(base64Str);
			return Encoding.Unicode.GetString(tmp, 0, tmp.Length).Trim();
		}
		
		/// <summary>
		/// Convert the string to a DateTime.
		/// </summary>
		/// <param name="strDateTime">String value.</param>
		/// <returns>Output DateTime value.</returns>
		internal DateTime ParseDate(string strDateTime)
		{
		string year = strDateTime.Substring(0, 4);
			string month = strDateTime.Substring(4, 2);
			string day = strDateTime.Substring(6, 2);
			return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
		}
		}

		/// <summary>
		/// Proxy class
		/// </summary>
		[DebuggerStepThrough]
		[DesignerCategory("code")]
		[WebServiceBinding(Name = "ActivationServiceSoap", 
			Namespace = "http://tempuri.org/")]
		[GeneratedCode("wsdl", "2.0.50727.42")]
		internal class ActivationClient : SoapHttpClientProtocol {
			private SendOrPostCallback activateCompletedCallback;
			private ActivateCompletedEventHandler activateCompletedHandler;
			
			public ActivationClient(string uri)
			{
				Url = uri;
			}
			
			public event ActivateCompletedEventHandler ActivateCompleted {
				[MethodImpl(MethodImplOptions.Synchronized)]
				add {
					activateCompletedHandler += value;
				}
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove {
					activateCompletedHandler -= value;
				}
			}
			
			[SoapDocumentMethod("http://tempuri.org/Activate", 
				RequestNamespace = "http://tempuri.org/", 
				ResponseNamespace = "http://tempuri.org/", 
				Use = SoapBindingUse.Literal, 
				ParameterStyle = SoapParameterStyle.Wrapped)]
			[return: XmlElement(DataType = "base64Binary")]
			public byte[] Activate([XmlElement(DataType = "base64Binary")] byte[] license)
			{
				object[] results = this.Invoke(StringDecoder.Decode(47068), new object[] {license});
				return ((byte[])(results[0]));
			}
			
			public System.IAsyncResult BeginActivate(byte[] license, AsyncCallback callback, object asyncState)
			{
				return this.BeginInvoke(StringDecoder.Decode(47088), new object[] {
					license}, callback, asyncState);
			}
			
			public byte[] EndActivate(IAsyncResult asyncResult)
			{
				object[] results = this.EndInvoke(asyncResult);
				return ((byte[])(results[0]));
			}
			
			public void ActivateAsync(byte[] license)
			{
				this.ActivateAsyncWithState(license, null);
			}

			public void ActivateAsyncWithState(byte[] license, object userState)
			{
				if ((this.activateCompletedCallback == null))
				{
					this.activateCompletedCallback = new SendOrPostCallback(this.OnActivateCompleted);
				}
				this.InvokeAsync(StringDecoder.Decode(47108), new object[] {
					license}, this.activateCompletedCallback, userState);
			}
		private void OnActivateCompleted(object arg)
		{
			if ((this.activateCompletedHandler != null))
			{
				InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
				this.activateCompletedHandler(this, new ActivationLicenseProvider.ActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
			public void CancelActivate(object userState)
			{
				this.CancelAsync(userState);
			}
		}
	}
}
