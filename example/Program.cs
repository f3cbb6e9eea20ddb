using System;
using System.ComponentModel;
using Licensing;

namespace Example
{
	/// <summary>
	/// The host's part: a class that the provider licenses, validated when it is created.
	/// </summary>
	[LicenseProvider(typeof(ActivationLicenseProvider))]
	internal class LicensedProgram
	{
		internal License License;

		public LicensedProgram()
		{
			License = LicenseManager.Validate(typeof(LicensedProgram), this);
		}

		private static int Main()
		{
			try
			{
				Console.WriteLine(new LicensedProgram().License.LicenseKey);
				return 0;
			}
			catch (LicenseException exception)
			{
				Console.WriteLine(exception.Message);
				return 1;
			}
		}
	}
}
