using System;
using System.IO;
using System.Resources;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using TORBENIX.Basics.Cryptography;
using TORBENIX.Basics.Serialization;

using String = System.String;
using Timer = System.Timers.Timer;
using Path = System.IO.Path;


namespace TORBENIX.Projects
{
    //####################################################################################
    //####################################################################################
    //
    /// <summary>
    /// <para>DE: Enthält die xml-Metadata von <see cref="Project"/>.</para>
    /// <para>EN: Contains the xml metadata of <see cref="Project"/>.</para>
    /// </summary>
    /// 
    [Serializable()]
    public partial class RecordingMetadata
    {
        //####################################################################################
        #region Fields

        public struct VideoFormatStruct
        {
            /// <summary>
            /// Holds the picture format copied from the video track in FillData.
            /// </summary>
            public Resolution Resolution;
            public FramesPerSecond FPS;
            public AspectRatio AR;
        }

        /// <summary>
        /// One entry per audio track, holding its type and language as text.
        /// </summary>
        public struct AudioFormatStruct
        {
            public string Type;
            public string Language;
        }

        private const string XML_PATH = @"C:\Users\Public\Pictures\Sample Pictures\test.xml";
        private const string KEY = "<RC4_KEY_PLACEHOLDER>";

        private static object syncLock = new object();

        /// <summary>
        /// Not written to or read from XML. ReadXML sets it to true after loading.
        /// </summary>
        [XmlIgnore]
        public bool LoadedFromSourceFile;
        private string _fingerPrint;
        private string _externalDataSrc;
        private string _externalDataId;

        private RecordingMetadata.VideoFormatStruct _videoFormat;
        private List<AudioFormatStruct> _audioFormat;
        private string _medium;
        private int _rank;
        private int _seenBefore;
        private string _comment;
        private string _storagePlace;
        private CustomImage _cover;
        private CustomDictionary<long, CustomImage> _imageSequence;
        private string _title;
        private string _titleEpisode;
        private string _description;
        private List<string> _genre;
        private List<string> _actors;
        private List<string> _directors;
        private int _fsk;
        private DateTime _publishedDate;
        private int _season;
        private int _episode;
        private int _duration;
        private string _xmlVersion;
        private DateTime _lastModificationDatetime;
        #endregion Fields

        //####################################################################################
        #region Properties

        /// <summary>
        /// <para>DE: Setzen. Wird verwendet, um ExternalDataSrc und ExternalDataId vor XmlSerializer auszublenden.</para>
        /// <para>EN: Sets. Used to hide ExternalDataSrc and ExternalDataId from XmlSerializer.</para>
        /// </summary>
        public string PresetExternalDataSrc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            get { return _externalDataSrc; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            set { _externalDataSrc = value; }
        }

        /// <summary>
        /// <para>DE: Setzen. Wird verwendet, um ExternalDataSrc und ExternalDataId vor XmlSerializer auszublenden.</para>
        /// <para>EN: Sets. Used to hide ExternalDataSrc and ExternalDataId from XmlSerializer.</para>
        /// </summary>
        public string PresetExternalDataId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            get { return _externalDataId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            set { _externalDataId = value; }
        }
        #endregion

        //####################################################################################
        #region Methods

        /// <summary>
        /// <para>DE: Speichert die xml-Metadata als externe xml Datei.
        ///           Wird von den Projekte Gui Buttons aufgerufen.</para>
        /// <para>EN: Saves the xml metadata as side car xml file.
        ///           Is called from the project's buttons Gui.</para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveXML(string videoFingerPrint)
        {
            // The timestamp is local time and is set before the save is tried, so the object keeps
            // the new value even if writing fails.
            this.LastModificationDatetime = DateTime.Now;
            // Namespaces are registered on this instance before it is serialized.
            XmlNamespaces.Add(this);
            try
            {
                TORBENIX.Basics.Serialization.XmlSerializer<RecordingMetadata> xmlSerializer = new TORBENIX.Basics.Serialization.XmlSerializer<RecordingMetadata>();
                xmlSerializer.Save(Settings.GetXmlPath(videoFingerPrint), this);
                // Logs only the part of the fingerprint before the first '!'.
                Debug.Write(Localizer.GetString("RecordingMetadata_XmlSaved"), videoFingerPrint.Split('!')[0]);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// <para>DE: Lädt die externe xml-Metadata Datei in ein Projekt.
        ///           Wird bei RestoreFiles und ImportVideoFiles verwendet.</para>
        /// <para>EN: Loads the external xml metadata file into a project.
        ///           Is used on RestoreFiles and ImportVideoFiles.</para>
        /// </summary>
        /// <param name="fingerPrint">
        /// <para>DE: Das FingerPrint, aus dem der Pfad des xml files ermittelt wird.</para>
        /// <para>EN: The finger print from which the path of the xml file is determined.</para>
        /// </param>
        /// <returns>
        /// RecordingMetadata
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static RecordingMetadata ReadXML(string fingerPrint)
        {
            RecordingMetadata result = null;

            try
            {
                TORBENIX.Basics.Serialization.XmlSerializer<RecordingMetadata> xmlSerializer = new TORBENIX.Basics.Serialization.XmlSerializer<RecordingMetadata>();
                result = xmlSerializer.Load(Settings.GetXmlPath(fingerPrint));
                // This flag is set before the upgrade and is never written to the file
                // (XmlIgnore), so it only marks instances read through this method.
                result.LoadedFromSourceFile = true;
                // Upgrade hands back the object through its out parameter and it replaces result.
                // Use the returned instance, not the one from Load.
                XmlNamespaces.Upgrade(result, out result);
                // Only the part of the fingerprint before the first '!' is logged. Without a '!'
                // the whole string is logged.
                Debug.Write(Localizer.GetString("RecordingMetadata_XmlLoaded"), fingerPrint.Split('!')[0]);
            }
            catch
            {
            }

            return result;
        }


        /// <summary>
        /// <para>DE: Berechnet das FingerPrint für den Export.
        ///           Wie im VCD-Header (siehe Track.cs).</para>
        /// <para>EN: Calculate the FingerPrint for export.
        ///           As in VCD-Header (See Track.cs).</para>
        /// </summary>
        /// <returns>
        /// FingerPrint
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateFingerPrintForExport()
        {
            // The clock is shifted by Settings.TimeZone hours, then forward 10000 days, then back
            // 1968 years. For 2024-01-01 00:00 UTC with TimeZone 1 this gives 2024-01-01 01:00,
            // then 2051-05-19 01:00, then year 83, month 5, day 19, hour 1.
            DateTime time = DateTime.UtcNow.AddHours(Settings.TimeZone).AddDays(10000).AddYears(-1968);
            RC4 rc4 = new RC4();
            // Only year, month, day and hour go into the cipher, so every call within the same
            // shifted hour returns the same hex string. The shifted year stays small enough for
            // the ushort cast.
            return Methods.ToHex(rc4.Encrypt(14, RecordingMetadata.KEY, (ushort)time.Year, (ushort)time.Month, (ushort)time.Day, (ushort)time.Hour));
        }

        /// <summary>
        /// <para>DE: Berechnet das FingerPrint für Recml-Files. Es wird im RECML als Dateiname verwendet.</para>
        /// <para>EN: Calculate the FingerPrint for Recml-Files. It is used as file name in RECML.</para>
        /// </summary>
        /// <param name="videoTrack">
        /// <para>DE: Das Video-Track welches die Daten liefert.</para>
        /// <para>EN: The video track that delivers the data.</para>
        /// </param>
        /// <returns>
        /// FingerPrint
        /// </returns>
        /// <remarks>Es wird nicht benutzt, die später hinzukommenden Felder abwärtskompatibel zu halten.
        /// Um dies zu erreichen, muss man als erstes sicherstellen das alle Einträge immer gesetzt werden, auch wenn noch kein Wert vorhanden ist.</remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateFingerPrintForRecml(VideoTrack videoTrack)
        {
            // The six fields are joined with ';' in this fixed order. Reordering or adding a field
            // changes every fingerprint made from now on.
            string text = string.Concat( //
                                        videoTrack.StreamDescription.Organisation, ';',
                                        videoTrack.StreamDescription.Channelname, ';',
                                        videoTrack.EventInfo.EventStart.ToString("s"
                , CultureInfo.InvariantCulture), ';',
                                        videoTrack.EventInfo.EventEnd.ToString("s"
                , CultureInfo.InvariantCulture), ';',
                                        videoTrack.EventInfo.Title, ';',
                                        DateTime.Now.ToString("s", CultureInfo.InvariantCulture)
                );
            RC4 rc4 = new RC4();
            // Uses the same key and the same first argument as the export fingerprint, but
            // encrypts the whole joined text instead of date parts.
            return Methods.ToHex(rc4.Encrypt(14, RecordingMetadata.KEY, text.ToCharArray()));
        }

        /// <summary>
        /// <para>DE: Baut die DeviceDescription als String auf (See RecML-Specs.pdf, Seite 17).</para>
        /// <para>EN: Builds the DeviceDescription as string (See RecML-Specs.pdf, Seite 17).</para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string BuildDeviceDescriptionAddon()
        {
            // The result has the form
            // "<DeviceDescription><Extensions>[..][..][..][Fsk]</Extensions> " followed by height,
            // FPS and aspect ratio, each followed by one space.
            return string.Concat( //
                                 "<DeviceDescription><Extensions>[",
                                 string.Join(",", this.Genre ?? new List<string>()),
                                 "][",
                                 string.Join(",", this.Actors ?? new List<string>()),
                                 "][",
                                 string.Join(",", this.Directors ?? new List<string>()),
                                 "][",
                                 this.Fsk, "]</Extensions> ",
                                 this.VideoFormat.Resolution.Y.ToString(CultureInfo.InvariantCulture.NumberFormat),
                                 ' ',
                                 this.VideoFormat.FPS,
                                 ' ',
                                 this.VideoFormat.AR, ' ');
        }

        /// <summary>
        /// <para>DE: Liest für das Track-Objekt die vorhandenen Werte aus,
        ///           für die der Benutzer keinen Wert eintragen muss. Oder füllt den Wert mit plausiblen Schätzwerten.</para>
        /// <para>EN: Reads for the Track-Object the values that are available,
        ///           not requird be filled by the user. Or else replaces a value with a "best-guess" estimate.</para>
        /// </summary>
        /// <param name="video">
        /// <para>DE: Kapselt alle Video-Track-Daten.</para>
        /// <para>EN: Encapsulates all video track data.</para>
        /// </param>
        /// <param name="outputDirectory">
        /// <para>DE: Die Ausgabe Directory.</para>
        /// <para>EN: The output directory.</para>
        /// </param>
        /// <param name="medium">
        /// <para>DE: Das Aufnahmemedium.</para>
        /// <para>EN: The recording medium.</para>
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillData(VideoTrack video, string outputDirectory, string medium)
        {
            // Every field is overwritten. Anything the user entered earlier is discarded.
            this.Medium = medium;
            this.Rank = 0;
            this.SeenBefore = 0;
            this.Comment = string.Empty;
            this.StoragePlace = outputDirectory;
            // The cover is bound to OnStartTimeChanged from the start. The image sequence starts
            // empty.
            this.Cover = new CustomImage(this.OnStartTimeChanged);
            this.ImageSequence = new CustomDictionary<long, CustomImage>();
            this.Title = video.EventInfo.Title;
            this.TitleEpisode = string.Empty;
            this.Description = video.EventInfo.Description;
            // A missing genre gives an empty list, so Genre is never null after this method.
            if (video.EventInfo.Genre != null)
            {
                this.Genre = new List<string> {video.EventInfo.Genre};
            }
            else
            { 
                this.Genre = new List<string>();
            }
            this.Actors = new List<string>();
            this.Directors = new List<string>();
            this.Fsk = GetFsk(video.EventInfo.EventRating);
            this.PublishedDate = video.DateTime;
            // -1 marks season and episode as not known.
            this.Season = -1;
            this.Episode = -1;
            
            // With a rough cut, only the cut's content part is counted. Otherwise the span from
            // the first to the last extractor timestamp is used. The value is truncated to int in
            // the timestamps' own units.
            if (video.HasRoughCutArea)
                this.Duration = (int) (video.RoughCutEnd - video.RoughCutStart); // content-part only
            else 
                this.Duration = (int)(video.LastExtractorEndTimestamp - video.FirstExtractorStartTimestamp); // whole vcd

            RecordingMetadata.VideoFormatStruct videoFormatStruct;
            // Only X and Y are copied, so IsInterlaced is left false here.
            videoFormatStruct.Resolution = new Resolution { X = video.VideoFormat.X, Y = video.VideoFormat.Y };
            videoFormatStruct.FPS = video.VideoFormat.FPS;
            videoFormatStruct.AR = video.VideoFormat.AR;
            this.VideoFormat = videoFormatStruct;

            this.AudioFormat = new List<AudioFormatStruct>();
            // Audio entries keep the order of video.AudioTracks. No tracks gives an empty list,
            // not null.
            for (int i = 0; i < video.AudioTracks.Count; i++)
            {
                RecordingMetadata.AudioFormatStruct audioFormatStruct;
                audioFormatStruct.Type = video.AudioTracks[i].AudioType;
                audioFormatStruct.Language = video.AudioTracks[i].Language;
                this.AudioFormat.Add(audioFormatStruct);
            }
        }

        /// <summary>
        /// Reads the teletext tracks from the .prg file named after the track fingerprint in the
        /// previews folder. It then replaces the whole image sequence with one image at key 0
        /// holding those bytes under Mpg's name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Test(VideoTrack video)
        {
            var teletextTrackList = TeletextTrack.ReadFromPRG(System.IO.Path.Combine(Settings.PreviewsLocation, video.FingerPrint + ".prg"));
            
            CustomDictionary<String, byte[]> customDictionary = new CustomDictionary<string, byte[]>();
            customDictionary.Add(Mpg.ToString(), teletextTrackList.ToBytes);
            this.ImageSequence = new CustomDictionary<long, CustomImage>();
            this.ImageSequence.Add(0, new CustomImage(customDictionary, () => true));
        }
        #endregion Methods

        #region Members

        #region VideoFormat

        public VideoFormatStruct VideoFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _videoFormat; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _videoFormat = value; }
        }

        #endregion VideoFormat

        #region AudioFormat

        public List<AudioFormatStruct> AudioFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _audioFormat; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _audioFormat = value; }
        }

        #endregion AudioFormat

        #region Medium

        public string Medium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _medium; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _medium = value; }
        }

        #endregion Medium

        #region Rank

        public int Rank
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _rank; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _rank = value; }
        }

        #endregion Rank

        #region SeenBefore

        public int SeenBefore
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _seenBefore; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _seenBefore = value; }
        }

        #endregion SeenBefore

        #region Comment

        public string Comment
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _comment; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _comment = value; }
        }

        #endregion Comment

        #region StoragePlace

        public string StoragePlace
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _storagePlace; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _storagePlace = value; }
        }

        #endregion StoragePlace

        #region Cover

        public CustomImage Cover
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _cover; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _cover = value; }
        }

        #endregion Cover

        #region ImageSequence

        public CustomDictionary<long, CustomImage> ImageSequence
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _imageSequence; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _imageSequence = value; }
        }

        #endregion ImageSequence

        #region Title

        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _title; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _title = value; }
        }

        #endregion Title

        #region TitleEpisode

        public string TitleEpisode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _titleEpisode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _titleEpisode = value; }
        }

        #endregion TitleEpisode

        #region Description

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _description; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _description = value; }
        }

        #endregion Description

        #region Genre

        public List<string> Genre
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _genre; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _genre = value; }
        }

        #endregion Genre

        #region Actors

        public List<string> Actors
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _actors; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _actors = value; }
        }

        #endregion Actors

        #region Directors

        public List<string> Directors
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _directors; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _directors = value; }
        }

        #endregion Directors

        #region Fsk

        public int Fsk
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _fsk; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _fsk = value; }
        }

        #endregion Fsk

        #region PublishedDate

        public DateTime PublishedDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _publishedDate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _publishedDate = value; }
        }

        #endregion PublishedDate

        #region Season

        public int Season
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _season; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _season = value; }
        }

        #endregion Season

        #region Episode

        public int Episode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _episode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _episode = value; }
        }

        #endregion Episode

        #region Duration

        public int Duration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _duration; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _duration = value; }
        }

        #endregion Duration

        #region XmlVersion

        /// <summary>
        /// Read-only here. Nothing in this class assigns _xmlVersion.
        /// </summary>
        public string XmlVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _xmlVersion; }
        }

        #endregion XmlVersion

        #region LastModificationDatetime
        /// <summary>
        /// Set by SaveXML just before each save.
        /// </summary>
        public DateTime LastModificationDatetime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _lastModificationDatetime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _lastModificationDatetime = value; }
        }

        #endregion LastModificationDatetime

        #endregion Members
    }
    //####################################################################################
    #region Other classes/structs

    /// <summary>
    /// <para>DE: Definiert die Auflösung. </para>
    /// <para>EN: Defines the resolution. </para>
    /// </summary>
    /// <example>
    /// Resolution[720,576,false] 
    /// </example><example>
    /// Resolution[720,576,true]
    /// </example>
    public struct Resolution
    {
        #region Fields

        /// <summary>
        /// X, Y and IsInterlaced are written as XML attributes, not as child elements.
        /// </summary>
        [XmlAttribute]
        public int X;
        [XmlAttribute]
        public int Y;
        [XmlAttribute]
        public bool IsInterlaced;

        #endregion 

        public Resolution(int width, int height)
        {
            X = width;
            Y = height;
            IsInterlaced = false;
        }

        [XmlIgnore]
        public int Width { get { return X; } }

        [XmlIgnore]
        public int Height { get { return Y; } }

        /// <summary>No size known.</summary>
        public bool IsNull()
        {
            return X == 0 && Y == 0;
        }

        public static bool operator ==(Resolution a, Resolution b)
        {
            return a.X == b.X && a.Y == b.Y && a.IsInterlaced == b.IsInterlaced;
        }

        public static bool operator !=(Resolution a, Resolution b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Resolution && this == (Resolution)obj;
        }

        public override int GetHashCode()
        {
            return X * 10000 + Y;
        }
    }

    #endregion Other classes/structs

    //####################################################################################
    #region Classes

    /// <summary>
    /// <para>DE: Repräsentiert eine Untertitel-Spur.</para>
    /// <para>EN: Represents a subtitle track.</para>
    /// </summary>
    public class SubtitleTrack : OtherTrack
    {
        #region Properties
        /// <summary>
        /// The composition page id of a DVB subtitle stream.
        /// </summary>
        public int DvbSub_composition_page_id { get; set; }

        #endregion Properties
    }

    /// <summary>
    /// <para>DE: Repräsentiert eine Teletext-Spur.</para>
    /// <para>EN: Represents a teletext track.</para>
    /// </summary>
    public class TeletextTrack : OtherTrack
    {
        #region Fields

        private int _subtitlePage;
        /// <summary>
        /// Maps teletext page numbers to language codes.
        /// </summary>
        private SerializableDictionary<int, string> _subtitlePagesLangCodes;

        #endregion Fields

        #region Properties

        [XmlElement]
        public int SubtitlePage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _subtitlePage; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _subtitlePage = value; }
        }

        [XmlElement]
        public SerializableDictionary<int, string> SubtitlePagesLangCodes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _subtitlePagesLangCodes; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _subtitlePagesLangCodes = value; }
        }

        #endregion Properties

        /// <summary>The teletext data of a recording, as the .prg file holds it.</summary>
        public class PrgData
        {
            public byte[] ToBytes { get; set; }
        }

        /// <summary>Reads a .prg file; a missing file gives no bytes.</summary>
        public static PrgData ReadFromPRG(string path)
        {
            return new PrgData { ToBytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0] };
        }
    }

    /// <summary>
    /// <para>DE: Beschreibt einen Audio- oder Video-Track.</para>
    /// <para>EN: Describes an audio- or video-track.</para>
    /// </summary>
    public partial class Track : ICloneable, IComparable
    {
        #region Fields

        private TrackType _trackType;
        private int _pid;
        private byte _streamId;
        /// <summary>
        /// A flag stored with the track and serialized like the other track fields.
        /// </summary>
        private bool _hasTooManyInvalidScramblingControlFlag;

        #endregion Fields

        #region Properties

        [XmlElement]
        public TrackType TrackType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _trackType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _trackType = value; }
        }

        [XmlElement]
        public int PID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            get { return _pid; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            set { _pid = value; }
        }

        [XmlElement]
        public byte StreamId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            get { return _streamId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            set { _streamId = value; }
        }

        [XmlElement]
        public bool HasTooManyInvalidScramblingControlFlag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            get { return _hasTooManyInvalidScramblingControlFlag; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            set { _hasTooManyInvalidScramblingControlFlag = value; }
        }
        #endregion Properties
    }

    /// <summary>
    /// <para>DE: Ein Wörterbuch von Track-Objekten.</para>
    /// <para>EN: A dictionary of track objects.</para>
    /// </summary>
    public class TrackDictionary : Dictionary<long, Track>
    {
    }

    /// <summary>
    /// <para>DE: Zuständig für alle Vorgänge mit der Rückgängig machen-Funktion.</para>
    /// <para>EN: Responsible for any undo operations.</para>
    /// </summary>
    public class UndoController
    {
        #region Fields

        /// <summary>
        /// The highest number of undo levels.
        /// </summary>
        private const int MaxUndoLevels = 10;

        public delegate void GuiBtnUndoDel(bool isEnabled);
        /// <summary>
        /// <para>DE: Delegat für die Projects.Gui.ButtonUndo</para>
        /// <para>EN: Delegate for Projects.Gui.ButtonUndo</para>
        /// </summary>
        public static GuiBtnUndoDel GuiBtnUndo;

        public delegate void GuiBtnRedoDel(bool isEnabled);
        /// <summary>
        /// <para>DE: Delegat für die Projects.Gui.ButtonRedo</para>
        /// <para>EN: Delegate for Projects.Gui.ButtonRedo</para>
        /// </summary>
        public static GuiBtnRedoDel GuiBtnRedo;

        /// <summary>
        /// All undo state is static, so one history is shared by every project in the process.
        /// </summary>
        private static string _lastToken;
        private static bool _dirty;
        private static List<Item> _redoStack;
        private static List<Item> _undoStack;
        #endregion Fields

        #region Events

        /// <summary>
        /// Static event, raised with the project that undo or redo restores.
        /// </summary>
        public static event EventHandler<TORBENIX.Basics.GenericEventArgs<Project>> Update;

        #endregion Events

        /// <summary>
        /// <para>DE: Kapselt ein Project-Clone für die Undo- und Redo-Reihen.</para>
        /// <para>EN: Encapsulates a Project Clone for the undo and redo stacks.</para>
        /// </summary>
        internal class Item
        {
            #region Fields

            private string _token;
            private Project _project;
            #endregion Fields

            #region Properties

            public string Token
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return _token; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { _token = value; }
            }
            public Project Project
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return _project; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { _project = value; }
            }
            #endregion Properties
        }
        #region Properties

        /// <summary>
        /// Static flag shared by all projects.
        /// </summary>
        public static bool Dirty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _dirty; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _dirty = value; }
        }

        /// <summary>
        /// Both stacks are static lists and start null until assigned.
        /// </summary>
        internal static List<Item> RedoStack
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _redoStack; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _redoStack = value; }
        }
        internal static List<Item> UndoStack
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _undoStack; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _undoStack = value; }
        }
        #endregion Properties
    }

    /// <summary>
    /// <para>DE: Definiert einen Ausschnitt (Start-, Endpunkte im MPG), in dem das VideoFormat verändert wird.</para>
    /// <para>EN: Defines a cut area (start, end points within the MPG) in which the video format changes.</para>
    /// </summary>
    public class VideoFormatArea : CutArea
    {
        #region Fields

        private AspectRatio _ar;
        private FramesPerSecond _fps;
        private Resolution _resolution;
        /// <summary>
        /// Identifies the stream this format segment belongs to.
        /// </summary>
        private int _pid;

        #endregion Fields

        #region Properties

        [XmlElement]
        public AspectRatio AR
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            get { return _ar; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            set { _ar = value; }
        }

        /// <summary>
        /// Stored separately from AR, as a float.
        /// </summary>
        [XmlElement]
        public float PreviewAR { get; set; }

        [XmlElement]
        public FramesPerSecond FPS
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            get { return _fps; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            set { _fps = value; }
        }

        [XmlElement]
        public Resolution Resolution
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            get { return _resolution; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            set { _resolution = value; }
        }

        [XmlElement]
        public int PID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            get { return _pid; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            [DebuggerStepThrough]
            set { _pid = value; }
        }

        /// <summary>
        /// Stored with the segment alongside the picture-format fields.
        /// </summary>
        [XmlElement]
        public bool IsRadio { get; set; }

        [XmlElement]
        public bool ContainsUnsupportedVideo { get; set; }

        /// <summary>Seconds the format lasts.</summary>
        [XmlIgnore]
        public double DurationSec
        {
            get { return (StartTime == null || EndTime == null) ? 0.0 : EndTime.ToDouble() - StartTime.ToDouble(); }
        }

        [XmlIgnore]
        public FramesPerSecond FramesPerSecond
        {
            get { return _fps; }
            set { _fps = value; }
        }

        [XmlIgnore]
        public int Width { get { return _resolution.X; } }

        [XmlIgnore]
        public int Height { get { return _resolution.Y; } }

        [XmlIgnore]
        public bool IsProgressive { get { return !_resolution.IsInterlaced; } }

        /// <summary>Same picture format (size, rate, aspect ratio).</summary>
        public bool SameFormat(VideoFormatArea other)
        {
            return other != null && _resolution == other._resolution && _fps == other._fps && _ar == other._ar;
        }

        public override object Clone()
        {
            VideoFormatArea copy = (VideoFormatArea)base.Clone();
            copy._ar = _ar;
            copy._fps = _fps;
            copy._resolution = _resolution;
            copy._pid = _pid;
            copy.PreviewAR = PreviewAR;
            copy.IsRadio = IsRadio;
            copy.ContainsUnsupportedVideo = ContainsUnsupportedVideo;
            return copy;
        }
        #endregion
    }

    /// <summary>
    /// <para>DE: Kapselt eine Liste der Klasse <see cref="TORBENIX.Projects.VideoFormatArea"/>.</para>
    /// <para>EN: Encapsulates a list of the class <see cref="TORBENIX.Projects.VideoFormatArea"/>.</para>
    /// </summary>
    public class VideoFormatList : BaseAreaList<VideoFormatArea, VideoFormatList> 
    {
        /// <summary>Text of the formats for the GUI.</summary>
        [XmlIgnore]
        public string Description { get; set; }

        /// <summary>The format changes within the recording.</summary>
        public bool HasFormatChange
        {
            get
            {
                for (int i = 1; i < Count; i++)
                    if (!this[i].SameFormat(this[i - 1]))
                        return true;
                return false;
            }
        }

        /// <summary>Some part has no picture format.</summary>
        public bool HasMissingOrIntransigentFormat
        {
            get { return Exists(a => a.Resolution.IsNull() || a.FPS == FramesPerSecond.FPS_NA); }
        }

        /// <summary>Error when no part has a format, Warning when some have none.</summary>
        public SeriousErrorEnum MissingOrIntransigentPicgture
        {
            get
            {
                int missing = FindAll(a => a.Resolution.IsNull() || a.FPS == FramesPerSecond.FPS_NA).Count;
                if (missing == 0)
                    return SeriousErrorEnum.None;
                return missing == Count ? SeriousErrorEnum.Error : SeriousErrorEnum.Warning;
            }
        }

        /// <summary>Start times of the parts whose format differs from the part before.</summary>
        public bool GetQualityChanges(out List<TimeSpan> changes)
        {
            changes = new List<TimeSpan>();
            for (int i = 1; i < Count; i++)
                if (!this[i].SameFormat(this[i - 1]) && this[i].StartTime != null)
                    changes.Add(this[i].StartTime.ToTimeSpan());
            return changes.Count > 0;
        }

        /// <summary>
        /// The formats of the kept parts of the cut list, moved onto the cut-down time line.
        /// </summary>
        public static new VideoFormatList OfCutList(VideoFormatList formats, CutList cuts)
        {
            VideoFormatList result = BaseAreaList<VideoFormatArea, VideoFormatList>.OfCutList(formats, cuts);
            if (formats != null)
                result.Description = formats.Description;
            return result;
        }
    }
    #endregion Classes
}
