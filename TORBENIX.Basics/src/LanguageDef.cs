using System;
using System.Collections.Generic;
using System.Resources;

namespace TORBENIX.Basics
{
    /// <summary>
    /// Summary description for Language.
    /// </summary>
    public class LanguageDef : IComparable
    {
        /// <summary>
        /// Two-letter code; LanguageList also stores it as Name.
        /// </summary>
        public String Code;
        public String Name;
        public String[] ShortNames;      // z.B "deu", "ger"

        public LanguageDef(String code, String name) {
            Code = code;
            Name = name;
        }

        public override String ToString() {
            return Name;
        }

        /// <summary>
        /// Compares obj's Name with this Name, so List.Sort orders names descending. Throws for
        /// null or non-LanguageDef arguments.
        /// </summary>
        public Int32 CompareTo(Object obj) {
            if (obj == null || obj is LanguageDef == false)
                throw new ArgumentException("Invalid object");
            return ((LanguageDef)obj).Name.CompareTo(Name);
        }
    }


    public class LanguageManager {
        private static LanguageList _languages;
        private static Dictionary<String, String> _languages_ISO639_2;

        /// <summary>
        /// Case-insensitive match against Code, skipping entries coded "UND" or "". Returns null if
        /// nothing matches.
        /// </summary>
        public static LanguageDef FindByCode(String code) {
            foreach (LanguageDef lang in Languages) {
                if (lang.Code == "UND" || lang.Code == "")
                    continue;
                if (String.Compare(lang.Code, code, true) == 0) {
                    return lang;
                }
            }
            return null;
        }

        /// <summary>
        /// Case-insensitive match against any short name; entries without short names are skipped.
        /// </summary>
        public static LanguageDef FindByShortName(String shortName) {
            foreach (LanguageDef lang in Languages) {
                if (lang.Code == "UND" || lang.Code == "")
                    continue;
                if (lang.ShortNames == null)
                    continue;
                foreach (String sn in lang.ShortNames) {
                    if (String.Compare(sn, shortName, true) == 0) {
                        return lang;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Falls back to "und" when the code is unknown or has no mapping.
        /// </summary>
        public static String GetIso639_2(String code) {
            LanguageDef def = LanguageManager.FindByCode(code);
            if (def != null && _languages_ISO639_2.ContainsKey(def.Name) == true) {
                return _languages_ISO639_2[def.Name];
            } else {
                return "und";
            }
        }

        /// <summary>
        /// Order matters: the list is sorted before the map is filled, and the map keeps the first
        /// entry per Name.
        /// </summary>
        static LanguageManager() {

            _languages_ISO639_2 = new Dictionary<string, string>();

            _languages = new LanguageList
                  {
                        { "aar", "aa" }, // LanguageEntry "Afar"
                        { "abk", "ab" }, // LanguageEntry "Abkhazian"
                        { "ave", "ae" }, // LanguageEntry "Avestan"
                        { "afr", "af" }, // LanguageEntry "Afrikaans"
                        { "aka", "ak" }, // LanguageEntry "Akan"
                        { "amh", "am" }, // LanguageEntry "Amharic"
                        { "arg", "an" }, // LanguageEntry "Aragonese"
                        { "ara", "ar" }, // LanguageEntry "Arabic"
                        { "asm", "as" }, // LanguageEntry "Assamese"
                        { "ava", "av" }, // LanguageEntry "Avaric"
                        { "aym", "ay" }, // LanguageEntry "Aymara"
                        { "aze", "az" }, // LanguageEntry "Azerbaijani"
                        { "bak", "ba" }, // LanguageEntry "Bashkir"
                        { "bel", "be" }, // LanguageEntry "Belarusian"
                        { "bul", "bg" }, // LanguageEntry "Bulgarian"
                        { "bih bhi", "bh" }, // LanguageEntry "Bihari"
                        { "bis", "bi" }, // LanguageEntry "Bislama"
                        { "bam", "bm" }, // LanguageEntry "Bambara"
                        { "ben", "bn" }, // LanguageEntry "Bengali"
                        { "tib bod", "bo" }, // LanguageEntry "Tibetan"
                        { "bre", "br" }, // LanguageEntry "Breton"
                        { "bos", "bs" }, // LanguageEntry "Bosnian"
                        { "cat", "ca" }, // LanguageEntry "Catalan"
                        { "che", "ce" }, // LanguageEntry "Chechen"
                        { "cha", "ch" }, // LanguageEntry "Chamorro"
                        { "cos", "co" }, // LanguageEntry "Corsican"
                        { "cre", "cr" }, // LanguageEntry "Cree"
                        { "cze ces", "cs" }, // LanguageEntry "Czech"
                        { "cpp", "cpp" }, // LanguageEntry "Custom TORBENIX Studio Code, renders as 'fre'"
                        { "chu", "cu" }, // LanguageEntry "Church"
                        { "chv", "cv" }, // LanguageEntry "Chuvash"
                        { "wel cym", "cy" }, // LanguageEntry "Welsh"
                        { "dan", "da" }, // LanguageEntry "Danish"
                        { "ger deu", "de" }, // LanguageEntry "German"
                        { "div", "dv" }, // LanguageEntry "Divehi"
                        { "dzo", "dz" }, // LanguageEntry "Dzongkha"
                        { "ewe", "ee" }, // LanguageEntry "Ewe"
                        { "gre ell", "el" }, // LanguageEntry "Greek"
                        { "eng", "en" }, // LanguageEntry "English"
                        { "epo", "eo" }, // LanguageEntry "Esperanto"
                        { "spa", "es" }, // LanguageEntry "Spanish"
                        { "est", "et" }, // LanguageEntry "Estonian"
                        { "baq eus", "eu" }, // LanguageEntry "Basque"
                        { "per fas", "fa" }, // LanguageEntry "Persian"
                        { "ful", "ff" }, // LanguageEntry "Fulah"
                        { "fin", "fi" }, // LanguageEntry "Finnish"
                        { "fij", "fj" }, // LanguageEntry "Fijian"
                        { "fao", "fo" }, // LanguageEntry "Faroese"
                        { "fre fra", "fr" }, // LanguageEntry "French"
                        { "fry", "fy" }, // LanguageEntry "Western Frisian"
                        { "gle", "ga" }, // LanguageEntry "Irish"
                        { "gla", "gd" }, // LanguageEntry "Scottish Gaelic"
                        { "glg", "gl" }, // LanguageEntry "Galician"
                        { "grn", "gn" }, // LanguageEntry "Guarani"
                        { "guj", "gu" }, // LanguageEntry "Gujarati"
                        { "glv", "gv" }, // LanguageEntry "Manx"
                        { "hau", "ha" }, // LanguageEntry "Hausa"
                        { "heb", "he" }, // LanguageEntry "Hebrew"
                        { "her", "hz" }, // LanguageEntry "Herero"
                        { "hin", "hi" }, // LanguageEntry "Hindi"
                        { "hmo", "ho" }, // LanguageEntry "Hiri Motu"
                        { "hrv", "hr" }, // LanguageEntry "Croatian"
                        { "hat", "ht" }, // LanguageEntry "Haitian Creole"
                        { "hun", "hu" }, // LanguageEntry "Hungarian"
                        { "arm hye", "hy" }, // LanguageEntry "Armenian"
                        { "ind", "id" }, // LanguageEntry "Indonesian"
                        { "ibo", "ig" }, // LanguageEntry "Igbo"
                        { "iii ", "ii" }, // LanguageEntry "Sichuan Yi"
                        { "iii", "iii" }, // LanguageEntry "Sichuan Yi"
                        { "ipk", "ik" }, // LanguageEntry "Inupiaq"
                        { "ido", "io" }, // LanguageEntry "Ido"
                        { "ice isl", "is" }, // LanguageEntry "Icelandic"
                        { "ita", "it" }, // LanguageEntry "Italian"
                        { "iku", "iu" }, // LanguageEntry "Inuktitut"
                        { "jpn", "ja" }, // LanguageEntry "Japanese"
                        { "jav", "jv" }, // LanguageEntry "Javanese"
                        { "jav", "jv" }, // LanguageEntry "Javanese"
                        { "geo kat", "ka" }, // LanguageEntry "Georgian"
                        { "kon", "kg" }, // LanguageEntry "Kongo"
                        { "kik", "ki" }, // LanguageEntry "Kikuyu"
                        { "kua", "kj" }, // LanguageEntry "Kwanyama"
                        { "kaz", "kk" }, // LanguageEntry "Kazakh"
                        { "kal", "kl" }, // LanguageEntry "Kalaallisut"
                        { "khm", "km" }, // LanguageEntry "Central Khmer"
                        { "kan", "kn" }, // LanguageEntry "Kannada"
                        { "kor", "ko" }, // LanguageEntry "Korean"
                        { "kau", "kr" }, // LanguageEntry "Kanuri"
                        { "kas", "ks" }, // LanguageEntry "Kashmiri"
                        { "kur", "ku" }, // LanguageEntry "Kurdish"
                        { "kom", "kv" }, // LanguageEntry "Komi"
                        { "cor", "kw" }, // LanguageEntry "Cornish"
                        { "kir", "ky" }, // LanguageEntry "Kyrgyz"
                        { "lat", "la" }, // LanguageEntry "Latin"
                        { "ltz", "lb" }, // LanguageEntry "Luxembourgish"
                        { "lug", "lg" }, // LanguageEntry "Ganda"
                        { "lim", "li" }, // LanguageEntry "Limburgan"
                        { "lin", "ln" }, // LanguageEntry "Lingala"
                        { "lao", "lo" }, // LanguageEntry "Lao"
                        { "lit", "lt" }, // LanguageEntry "Lithuanian"
                        { "lub", "lu" }, // LanguageEntry "Luba-Katanga"
                        { "lav", "lv" }, // LanguageEntry "Latvian"
                        { "mlg", "mg" }, // LanguageEntry "Malagasy"
                        { "mah", "mh" }, // LanguageEntry "Marshallese"
                        { "mao mri", "mi" }, // LanguageEntry "Māori"
                        { "mac mkd", "mk" }, // LanguageEntry "Macedonian"
                        { "mal", "ml" }, // LanguageEntry "Malayalam"
                        { "mon", "mn" }, // LanguageEntry "Mongolian"
                        { "mol", "mo" }, // LanguageEntry "Moldavian"
                        { "mar", "mr" }, // LanguageEntry "Marathi"
                        { "may msa", "ms" }, // LanguageEntry "Malay"
                        { "mlt", "mt" }, // LanguageEntry "Maltese"
                        { "bur mya", "my" }, // LanguageEntry "Burmese"
                        { "nau", "na" }, // LanguageEntry "Nauru"
                        { "nob", "nb" }, // LanguageEntry "Norwegian Bokmål"
                        { "nde", "nd" }, // LanguageEntry "North Ndebele"
                        { "nep", "ne" }, // LanguageEntry "Nepali"
                        { "ndo", "ng" }, // LanguageEntry "Ndonga"
                        { "dut nld", "nl" }, // LanguageEntry "Dutch"
                        { "nno", "nn" }, // LanguageEntry "Norwegian Nynorsk"
                        { "nor", "no" }, // LanguageEntry "Norwegian"
                        { "nbl", "nr" }, // LanguageEntry "South Ndebele"
                        { "nav", "nv" }, // LanguageEntry "Navajo"
                        { "nya", "ny" }, // LanguageEntry "Chichewa"
                        { "oci", "oc" }, // LanguageEntry "Occitan"
                        { "oji", "oj" }, // LanguageEntry "Ojibwa"
                        { "orm", "om" }, // LanguageEntry "Oromo"
                        { "ori", "or" }, // LanguageEntry "Oriya"
                        { "oss", "os" }, // LanguageEntry "Ossetian"
                        { "pan", "pa" }, // LanguageEntry "Panjabi"
                        { "pli", "pi" }, // LanguageEntry "Pali"
                        { "pol", "pl" }, // LanguageEntry "Polish"
                        { "pus", "ps" }, // LanguageEntry "Pashto"
                        { "por", "pt" }, // LanguageEntry "Portuguese"
                        { "que", "qu" }, // LanguageEntry "Quechua"
                        { "roh", "rm" }, // LanguageEntry "Romansh"
                        { "run", "rn" }, // LanguageEntry "Rundi"
                        { "rum ron", "ro" }, // LanguageEntry "Romanian"
                        { "rus", "ru" }, // LanguageEntry "Russian"
                        { "kin", "rw" }, // LanguageEntry "Kinyarwanda"
                        { "san", "sa" }, // LanguageEntry "Sanskrit"
                        { "srd", "sc" }, // LanguageEntry "Sardinian"
                        { "snd", "sd" }, // LanguageEntry "Sindhi"
                        { "sme", "se" }, // LanguageEntry "Northern Sami"
                        { "sag", "sg" }, // LanguageEntry "Sango"
                        { "swe", "sv" }, // LanguageEntry "Swedish"
                        { "scc srp", "sr" }, // LanguageEntry "Serbian"
                        { "sin", "si" }, // LanguageEntry "Sinhala"
                        { "slk slo", "sk" }, // LanguageEntry "Slovak"
                        { "slv", "sl" }, // LanguageEntry "Slovenian"
                        { "smo", "sm" }, // LanguageEntry "Samoan"
                        { "sna", "sn" }, // LanguageEntry "Shona"
                        { "som", "so" }, // LanguageEntry "Somali"
                        { "sqi alb", "sq" }, // LanguageEntry "Albanian"
                        { "ssw", "ss" }, // LanguageEntry "Swati"
                        { "sot", "st" }, // LanguageEntry "Southern Sotho"
                        { "sun", "su" }, // LanguageEntry "Sundanese"
                        { "swa", "sw" }, // LanguageEntry "Swahili"
                        { "tam", "ta" }, // LanguageEntry "Tamil"
                        { "tel", "te" }, // LanguageEntry "Telugu"
                        { "tgk", "tg" }, // LanguageEntry "Tajik"
                        { "tha", "th" }, // LanguageEntry "Thai"
                        { "tir", "ti" }, // LanguageEntry "Tigrinya"
                        { "tuk", "tk" }, // LanguageEntry "Turkmen"
                        { "tgl", "tl" }, // LanguageEntry "Tagalog"
                        { "tsn", "tn" }, // LanguageEntry "Tswana"
                        { "ton", "to" }, // LanguageEntry "Tonga"
                        { "tur", "tr" }, // LanguageEntry "Turkish"
                        { "tso", "ts" }, // LanguageEntry "Tsonga"
                        { "tat", "tt" }, // LanguageEntry "Tatar"
                        { "twi", "tw" }, // LanguageEntry "Twi"
                        { "tah", "ty" }, // LanguageEntry "Tahitian"
                        { "uig", "ug" }, // LanguageEntry "Uighur"
                        { "ukr", "uk" }, // LanguageEntry "Ukrainian"
                        { "urd", "ur" }, // LanguageEntry "Urdu"
                        { "uzb", "uz" }, // LanguageEntry "Uzbek"
                        { "ven", "ve" }, // LanguageEntry "Venda"
                        { "vie", "vi" }, // LanguageEntry "Vietnamese"
                        { "vol", "vo" }, // LanguageEntry "Volapük"
                        { "wln", "wa" }, // LanguageEntry "Walloon"
                        { "wol", "wo" }, // LanguageEntry "Wolof"
                        { "xho", "xh" }, // LanguageEntry "Xhosa"
                        { "yid", "yi" }, // LanguageEntry "Yiddish"
                        { "yor", "yo" }, // LanguageEntry "Yoruba"
                        { "zha zho", "za" }, // LanguageEntry "Zhuang"
                        { "chi zho", "zh" }, // LanguageEntry "Chinese"
                        { "zul", "zu" }, // LanguageEntry "Zulu"
                  };

            // After this, entries are in descending order of Name.
            _languages.Sort();

            foreach (LanguageDef def in LanguageManager.Languages) {
                // ShortNames[0] is the first space-separated three-letter name, for example "ger"
                // for "ger deu".
                if (_languages_ISO639_2.ContainsKey(def.Name) == false)
                    _languages_ISO639_2.Add(def.Name, def.ShortNames[0]);
            }

            // These keys are written regardless of what the loop added.
            _languages_ISO639_2["Japanese"] = "jpn";
            _languages_ISO639_2["Chinese"] = "chi";
        }

        public static List<LanguageDef> Languages
        {
            get
            {
                return _languages;
            }
        }
    }

    /// <summary>
    /// Collection-initializer helper: Add(names, code) takes the space-separated short names first.
    /// </summary>
    internal class LanguageList : List<LanguageDef> {
        internal void Add(String names, String code) {
            // Both Code and Name get the two-letter code. A trailing space in names yields an
            // empty last short name.
            base.Add(new LanguageDef(code, code) {
                ShortNames = names.Split(' ')
            });
        }
    }
}
