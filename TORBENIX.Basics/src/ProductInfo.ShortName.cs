namespace TORBENIX.Basics
{
    /// <summary>
    /// The other half of ProductInfo: the pieces of the short product name.
    /// </summary>
    public partial class ProductInfo
    {
        /// <summary>The version with its dots removed, e.g. "2.1.5.1234" becomes "2151234".</summary>
        public static string GetVersionString(string version)
        {
            return version.Replace(".", "");
        }

        /// <summary>The text after the two-letter language of the program, e.g. "EN2.1.5".</summary>
        public static string GetLanguageString(string text)
        {
            return LanguageWs + text;
        }

        /// <summary>The short name: "UHDP2_" before the text.</summary>
        public static string GetVersionString2(string text)
        {
            return "UHDP2_" + text;
        }
    }
}
