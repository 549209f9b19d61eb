using TORBENIX.Basics;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace TORBENIX.Function
{
    #region RecodeProfileSettingList Klasse
    /// <summary>
    /// Liste mit RecodeProfileSettings-Objekten
    /// </summary>
    public class RecodeProfileSettingList
    {
        public List<RecodeProfileSetting> List { get; set; }
    }
    #endregion

    #region RecodeProfileSetting Klasse
    /// <summary>
    /// Einstellungen für ein Recode-Profil
    /// </summary>
    public class RecodeProfileSetting
    {
	#region Properties
        /// <summary>
        /// Excluded from XML serialization because a delegate cannot be serialized; the default
        /// only shows a message and returns zero.
        /// </summary>
        [XmlIgnore]
        public Func<Dictionary<long, List<string>>, int> SetMnaualBitrate = new Func<Dictionary<long, List<string>>,int>((x) => { TorbenixMessageBox.Show("unable to detect bitrate, no truecrypt supportet"); return 0; });
            /// <summary>
        /// Profilname
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// Dateiformat des Recodes
        /// 0 = mp4
        /// 1 = ts
        /// </summary>
        public FILE_FORMAT FileFormat { get; set; }

        /// <summary>
        /// Tonspur
        /// 0 = bei Transcode keine Konvertierung, ansonsten AAC-LCSBR-Format
        /// 1 = AAC 2 Kanal
        /// 2 = AAC 5.1 Kanal
        /// 3 = mp3
        /// </summary>
        public AAC_MODE Aac { get; set; }
        
        /// <summary>
        /// Beschneidung der Ränder oben
        /// </summary>
        public int CropTop { get; set; }

        /// <summary>
        /// Beschneidung der Ränder unten
        /// </summary>
        public int CropBottom { get; set; }

        /// <summary>
        /// Beschneidung der Ränder links
        /// </summary>
        public int CropLeft { get; set; }

        /// <summary>
        /// Beschneidung der Ränder rechts
        /// </summary>
        public int CropRight { get; set; }

        /// <summary>
        /// Gibt an, ob eine automatische Randfindung gewünscht wird
        /// </summary>
        public bool UseAutoCrop { get; set; }

        /// <summary>
        /// Horizontale Auflösung des neuen Videos
        /// </summary>
        public int ResolutionX { get; set; }

        /// <summary>
        /// Vertikale Auflösung des neuen Videos
        /// </summary>
        public int ResolutionY { get; set; }

        /// <summary>
        /// Gibt an, ob Format des Ausgangsvideos beibehalten werden soll
        /// </summary>
        public bool KeepRatio { get; set; }
        
        /// <summary>
        /// Gibt an, ob die Auflösung des Ausgangsvideos beibehalten werden soll
        /// </summary>
        public bool KeepResolution { get; set; }

        /// <summary>
        /// Kodierungsmodus
        /// 0 = VBR
        /// 1 = CQT
        /// 2 = CBR
        /// </summary>
        public ENCODING_MODE EncodingMode { get; set; }

        /// <summary>
        /// Datenrate Modus
        /// </summary>
        public DATARATE_MODE DataRateMode { get; set; }

        /// <summary>
        /// Manuell eingestellter Datenraten-Wert
        /// </summary>
        public int DataRateManValue { get; set; }

        /// <summary>
        /// Gibt an, o dieses Profil gelöscht werden kann
        /// </summary>
        public bool IsDeletable { get; set; }

        /// <summary>
        /// Gibt an, wie oft das Profil abgerufen wurde
        /// </summary>
        public int UsageCount { get; set; }

        /// <summary>
        /// Gibt die Tiefe an, mit der die MUX- und AUDIO-RAW-Datei für Berechnungen gelesen werden soll
        /// </summary>
        public int CalculationDepth { get; set; }

        /// <summary>
        /// Null unless set, so readers of CoreValues must expect a missing value after
        /// deserializing older data.
        /// </summary>
        public CoreValueSettings CoreValues { get; set; }

        /// <summary>
        /// The existing comment lists only 0 and 1; M2TS adds 2, and the numeric values are what
        /// gets stored.
        /// </summary>
        public enum FILE_FORMAT
        {
            MP4 = 0,
            TS = 1,
            M2TS = 2
        }
        /// <summary>
        /// Stored by numeric value, so renumbering members changes the meaning of saved profiles.
        /// </summary>
        public enum AAC_MODE
        {
            NO_CONVERSION = 0,
            AAC_2_0 = 1,
            AAC_5_1 = 2,
            MP3 = 3
        }
        /// <summary>
        /// Values match the numbering listed on EncodingMode and must stay aligned with it.
        /// </summary>
        public enum ENCODING_MODE
        {
            VBR = 0,
            CQT = 1,
            CBR = 2
        }
        /// <summary>
        /// Apart from MANUAL, the values are not ordered by quality: VERY_LOW is the largest number
        /// and VERY_HIGH the smallest. Do not compare these members with &lt; or &gt;.
        /// </summary>
        public enum DATARATE_MODE
        {
            /// <summary>
            /// MANUAL is zero, so a profile with no value set falls back to manual mode and uses
            /// DataRateManValue.
            /// </summary>
            MANUAL = 0,
            VERY_LOW = 133,
            LOW = 57,
            MIDDLE = 36,
            HIGH = 22,
            VERY_HIGH = 14
        }
        /// <summary>
        /// KeepVideo and AudioOnly are not codecs; code that switches on this type must handle them
        /// separately.
        /// </summary>
        public enum CODEC_TYPE
        {
            MPEG2 = 0,
            H264 = 1,
            H265 = 2,
            KeepVideo = 3,
            AudioOnly = 4
        }

        #endregion

        #region Weitere Funktionen
        /// <summary>
        /// Nested type holding the base values of a profile; XML serialization needs its public
        /// parameterless constructor.
        /// </summary>
        public class CoreValueSettings
        {
            /// <summary>
            /// Basiert das Profil auf einem Grundprofil
            /// </summary>
            public string ProfileNameBase { get; set; }

            /// <summary>
            /// 1 = very uglz, 2 = ugly, 4 = medium, 5 = good, 6 = perfect
            /// </summary>
            public int InternProfileMode { get; set; }
            /// <summary>
            /// Defaults to MPEG2, because that member is zero.
            /// </summary>
            public CODEC_TYPE CodecType { get; set; }
            /// <summary>
            /// Maximaler Datenratenwert
            /// </summary>
            public int MaxDataRate { get; set; }
            /// <summary>
            /// Minimaler Datenratenwert
            /// </summary>
            public int MinDataRate { get; set; }
            /// <summary>
            /// Gibt an, dass die Datenrate der Ausgabedatei die Datenrate der Eingabedatei nicht übersteigen soll
            /// </summary>
            public bool DontExceedOriginalDataRate { get; set; }
        }
        #endregion
    }
    #endregion
}
