/*
 * Pairs a file name with a language code; the parameterless constructor leaves both null for
 * setting later.
 */
using System.Runtime.CompilerServices;

namespace TORBENIX.Conversion
{
	public class StreamFileLanguageCode
	{
		public string Filename { get; set; }
		public string LanguageCode { get; set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StreamFileLanguageCode(string filename, string languageCode)
		{
			Filename = filename;
			LanguageCode = languageCode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StreamFileLanguageCode()
		{
			Filename = null;
			LanguageCode = null;
		}
	}
}
