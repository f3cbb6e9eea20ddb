// Stand-in: the program's table of hidden strings is not in the sources, so Decode hands back
// the string's id as its text. It decodes nothing; each id still gives a name of its own.
using System.Reflection;

namespace StringTable
{
	internal class StringDecoder
	{
		internal static string Decode(int id)
		{
			return id.ToString();
		}

		/// <summary>
		/// The file that the assembly was loaded from.
		/// </summary>
		internal static string GetLocation(Assembly assembly)
		{
			return assembly.Location;
		}
	}
}
