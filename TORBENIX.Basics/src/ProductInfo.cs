using System.Reflection;
using System.Runtime.InteropServices;

namespace TORBENIX.Basics
{
    public partial class ProductInfo
    {
        private const bool _isBeta = false;

        public static string GUID => Assembly.GetExecutingAssembly().GetCustomAttribute<GuidAttribute>().Value;

        /// <summary>
        /// Demo state follows the licence check on every read, so ProductName and anything built
        /// from it can change once the licence is verified.
        /// </summary>
        public static bool IsDemo => !Protector.Runtime.NiceLicense.IsVerified;

        public static string ProductVersionString => Version;

        /// <summary>
        /// Cuts the last dotted part of the assembly version, e.g. "2.1.5.1234" becomes "2.1.5".
        /// Version always has at least two parts, so LastIndexOf never returns -1 here.
        /// </summary>
        public static string ProductVersionStringShort => Version.Substring(0, Version.LastIndexOf('.'));

        public static string CompanyProductVersionString => CompanyName + " " + ProductVersionString;


        public static string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public static string VersionMain => Version.Substring(0,Version.LastIndexOf('.'));

        public static string ProductName => "UniversalHdPlayer_v2" + (_isBeta ? "_beta" : "") + (IsDemo ? "_demo" : "");

        public static string ProductNameShort => GetVersionString2(GetLanguageString(VersionMain) + "V" + GetVersionString(Version));

        public static string CompanyName => Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCompanyAttribute>().Company;


        // ReSharper disable once InconsistentNaming
        private static int _hashCode;
        
        /// <summary>
        /// The hash is computed again on every read from GUID plus Version, so it stays stable only
        /// as long as both stay the same; the _hashCode field is not used for it.
        /// </summary>
        public static int HashCode => BasicAlgorithm.GetHashCode(GUID + Version);

        public static int ProductCode
        {
            get
            {
                // Substring(0, 20) throws if ProductName is shorter than 20 characters; the base
                // name "UniversalHdPlayer_v2" is exactly 20, so suffixes are cut off before the
                // match. Both branches return 0.
                switch (ProductName.Substring(0, 20))
                {
                    case "UniversalHdPlayer_v2":
                        return 0;

                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// The code depends on the name length, so it changes with the suffixes: 100 + 20 = 120 for
        /// the plain name and 100 + 25 = 125 with "_demo".
        /// </summary>
        public static int ReccodeProductCode => 100 + ProductName.Length;

        public static int CdId => 0;
        public static int OemId => 0;
        public static int ResellerId => 0;

        public static string Language => "EN"; //Da gleiches exe, wird Sprache auf EN gesetzt, damit kein Scan von HI105 erfolgt, Windows-Sprache ist ausschlaggebend.
        /// <summary>
        /// Keeps the first two characters and throws if Language is ever shorter than two.
        /// </summary>
        public static string LanguageWs => Language.Substring(0, 2);
    }
}
