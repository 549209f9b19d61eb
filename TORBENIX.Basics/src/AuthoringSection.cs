using System.Configuration;
#pragma warning disable

namespace TORBENIX.Basics
{
    using System;
    using System.Reflection;


    using System.Configuration;

    /// <summary>
    /// Authoring parameters.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class AuthoringSection : ConfigurationSection
    {
        /// <summary>
        /// The attribute name is the key written to the configuration file. Renaming it orphans
        /// values already stored under the old key.
        /// </summary>
        [ConfigurationProperty("OutputFolder")]
        public string OutputFolder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("TemporaryFolder")]
        public string TemporaryFolder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("OwnLayoutTemplatesFolder")]
        public string OwnLayoutTemplatesFolder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("LayoutsFolder")]
        public string LayoutsFolder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("StylesFolder")]
        public string StylesFolder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("GalleriesFolder")]
        public string GalleriesFolder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// The stored value is a plain string with no DefaultValue, so an absent key comes back as
        /// the configuration system's own default rather than a chosen device.
        /// </summary>
        [ConfigurationProperty("WriterDevice")]
        public string WriterDevice
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// DefaultValue must match the property type exactly. A mismatched literal, such as 0 for a
        /// bool, fails when the section is loaded.
        /// </summary>
        [ConfigurationProperty("ErrorWriterDevice", DefaultValue = false)]
        public bool ErrorWriterDevice
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// A stored integer whose meaning is set by its readers. The default of 0 applies when the
        /// key is absent.
        /// </summary>
        [ConfigurationProperty("WriterInterface", DefaultValue = 0)]
        public int WriterInterface
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("ReduceWriteSpeed", DefaultValue = false)]
        public bool ReduceWriteSpeed
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("NoLayerOptim", DefaultValue = false)]
        public bool NoLayerOptim
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// SD and HD book types are kept as separate keys, so each disc class can carry its own
        /// value. Both default to 0 when unset.
        /// </summary>
        [ConfigurationProperty("BookTypeSd", DefaultValue = 0)]
        public int BookTypeSd
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("BookTypeHd", DefaultValue = 0)]
        public int BookTypeHd
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether remove h264 filler.
        /// h264 filler packet are inserted in bitstream convert to
        /// get a constant bitrate may cause som problem (typically weird playback behaviour) with
        /// some commercial player, so feature will be avalaible to use or not this h264 filler filler
        /// packets</summary>
        [ConfigurationProperty("RemoveH264Filler", DefaultValue = false)]
        public bool RemoveH264Filler
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether (m2ts stream) audio are reconstituated (instead of audio pid copy)
        /// to align audio packet</summary>
        [ConfigurationProperty("M2tsNewAudioPacketize", DefaultValue = true)]
        public bool M2tsNewAudioPacketize
        {
            // The default of true means audio is repacketized unless the key is explicitly stored
            // as false.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether subtitle (textst) are included.
        /// </summary>
        [ConfigurationProperty("KeepSubtitle", DefaultValue = false)]
        public bool KeepSubtitle
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether SRT files are exported.
        /// </summary>
        [ConfigurationProperty("ExportSubtitleSrt", DefaultValue = false)]
        public bool ExportSubtitleSrt
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether archive metada are exported.
        /// </summary>
        [ConfigurationProperty("ArchiveMetadata", DefaultValue = true)]
        public bool ArchiveMetadata
        {
            // Defaults to true, so metadata export happens when nothing is stored.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether fingerprint are included in bd image.
        /// </summary>
        [ConfigurationProperty("WriteFingerprint", DefaultValue = true)]
        public bool WriteFingerprint
        {
            // Defaults to true, so fingerprints are written into the image unless explicitly
            // disabled.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether consistent aspect ratio flag.
        /// Feature is used to avoid some problem in player behaviour when stream are changed (from h264 to mpeg2 for example).
        /// Iso-format stream representation allow to inform player decoder to resynchronize itself in case of changing.
        /// Currentely PowerDvd require this feature to behave properly.</summary>
        [ConfigurationProperty("ConsistentAr", DefaultValue = true)]
        public bool ConsistentAr
        {
            // Defaults to true, so the flag is on for a fresh configuration.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ac3 track are modified to be compliant
        /// with known player limitation (like PowerDvd playback)</summary>
        /// <value><c>true</c> if player limitation are expected; otherwise, <c>false</c>.</value>
        [ConfigurationProperty("PatchAc3", DefaultValue = true)]
        public bool PatchAc3
        {
            // Defaults to true, so AC3 tracks are adjusted unless the user turns this off.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets interval of the auto generate chapter
        /// </summary>
        [ConfigurationProperty("AutoChapterInterval", DefaultValue = 0)]
        public int AutoChapterInterval
        {
            // Together with AutoChapterAmount this drives automatic chapters. Both default to 0
            // when the keys are missing.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets amount of the auto generate chapter
        /// </summary>
        [ConfigurationProperty("AutoChapterAmount", DefaultValue = 0)]
        public int AutoChapterAmount
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating how blu-ray disc will organized playlist/clpi and m2ts file (bdav, bdmv).
        /// </summary>
        [ConfigurationProperty("BdAuthorModeIndex", DefaultValue = 0)]
        public int BdAuthorModeIndex
        {
            // An index into the authoring modes. Its default of 0 selects the first mode, so
            // reordering the modes changes what existing stored values mean.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether defect management table should be used.
        /// </summary>
        [ConfigurationProperty("UseDefectMngmt", DefaultValue = false)]
        public bool UseDefectMngmt
        {
            // Defaults to false, so no defect management table is used unless requested.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether bd contraints should be used.
        /// This mean bd image restrictions which came from original bd specification.
        /// Explanation: In the case when this setting is unchecked (default), all kind of iso will be produced like: 
        ///   Oridinal Video aspect ratio within HD M2TS stream(causes the odd resolution like 720x409);
        ///   Menu M2TS stream resolution (Might be different from the Video M2TS streams);
        ///   all kind of iproduction frequency.
        /// For example: to use this with a bd commercial player you have to create a valid bd image.
        /// In the case when this setting is checked, all method which does not confirm with bd
        /// specification are not used.
        /// </summary>
        [ConfigurationProperty("UseBdConstraints", DefaultValue = false)]
        public bool UseBdConstraints
        {
            // Defaults to false, so non-conforming output such as odd resolutions is allowed
            // unless this is set.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether bd uop limitationsq (user operation).
        /// 
        /// On blu-ray system chapter changing in video stream sometimes produce
        /// a problems: in the case when the chapter is changed
        /// the playback is changed not on the POSTGAP of the chapter 
        /// but on the I-frame. To resolve this problem we can
        /// introduce way of automatical changing of chapter to a next chapter
        /// when the chapter is shorter than POSTGAP duration and we can increase chapter POSTGAP.
        /// On Panasonic cd-players POSTGAP changing to 5 sec is possible,
        /// on Pioneer cd-players POSTGAP is fixed and changing is not possible.
        /// </summary>
        [ConfigurationProperty("UseBdUop", DefaultValue = false)]
        public bool UseBdUop
        {
            // Defaults to false, so the chapter and postgap handling described above stays off by
            // default.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether hight export process priority.
        /// </summary>
        [ConfigurationProperty("HightExportPrio", DefaultValue = false)]
        public bool HightExportPrio
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether empty writer are ignored.</summary>
        [ConfigurationProperty("IgnoreEmptyWriter", DefaultValue = true)]
        public bool IgnoreEmptyWriter
        {
            // Defaults to true, so writers with no medium are skipped unless this is cleared.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Initializes a new instance of the AuthoringSection class.
        /// </summary>
        public AuthoringSection()
        {
            // A ConfigurationSection must have a public parameterless constructor so the
            // configuration system can create it while reading the file.
            throw new ApplicationException();
        }
    }
}
