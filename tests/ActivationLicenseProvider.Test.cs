using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Licensing
{
	/// <summary>
	/// Test-only part of the provider: reaches the code behind the licence check with settings
	/// parsed from a payload that a test writes.
	/// </summary>
	internal partial class ActivationLicenseProvider
	{
		internal static License StartLocks(string payload, Type type)
		{
			LicenseSettings settings = new LicenseSettings();
			settings.ParsePayload(Settings(new byte[0], payload));
			License license = StartLocks(settings, type, null);
			IsLicenseChecked = false;
			return license;
		}

		internal static (bool Parsed, bool AllowReactivation, int TrialDays, DateTime ActivationDate, string ProductName, Hashtable Attributes) ParseSettings(string payload)
		{
			LicenseSettings settings = new LicenseSettings();
			bool parsed = settings.ParsePayload(Settings(new byte[0], payload));
			return (parsed, settings.AllowReactivation, settings.TrialDays, settings.ActivationDate, settings.ProductName, settings.Attributes);
		}

		/// <summary>
		/// The settings layout: the signature's length, the signature, then the payload in UTF-16.
		/// </summary>
		internal static byte[] Settings(byte[] signature, string payload)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(signature.Length);
			writer.Write(signature);
			writer.Write(Encoding.Unicode.GetBytes(payload));
			return stream.ToArray();
		}
	}
}
