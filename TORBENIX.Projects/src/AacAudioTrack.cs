/*
 * An AAC audio track that adds a profile, an MPEG id and a LATM flag to the general audio track
 * data. The profile and id are stored as plain ints (XML elements ProfileIdx and AacIdIdx), and
 * the enums give names to their values. A new track starts with both set to _None (99). Clone
 * copies these three extra values onto the base copy. ToString casts the ints back to the enums
 * for display.
 */
using System;
using System.Xml.Serialization;

namespace TORBENIX.Projects
{
    public class AacAudioTrack : AudioTrack
    {
        /// <summary>
        /// Members without a value count up from the one before, so LC=1, SSR=2, LTP=3; _None is
        /// set apart at 99.
        /// </summary>
        public enum AACProfiles
        {
            [XmlEnum(Name = "MAIN")]
            MAIN = 0,
            [XmlEnum(Name = "LC")]
            LC,
            [XmlEnum(Name = "SSR")]
            SSR,
            [XmlEnum(Name = "LTP")]
            LTP,
            [XmlEnum(Name = "_None")]
            _None = 99
        }

        public enum AACIds
        {
            [XmlEnum(Name = "MPEG4")]
            MPEG4 = 0,
            [XmlEnum(Name = "MPEG2")]
            MPEG2,
            [XmlEnum(Name = "_None")]
            _None = 99
        }

        // This is an abstraction of how is stored the profile and Id into AudioTrack
        private int _profileIdx;
        private int _aacIdIdx;

        [XmlElement]
        public int AacIdIdx
        {
            get { return _aacIdIdx; }
            set { _aacIdIdx = value; }
        }

        [XmlElement]
        public int ProfileIdx
        {
            get { return _profileIdx; }
            set { _profileIdx = value; }
        }

        [XmlElement]
        public bool IsLATM { get; set; }

        public AacAudioTrack()
        {
            TrackType = Projects.TrackType.AacAudio;
            // Starting at 99 rather than 0 keeps a fresh track from reading as MAIN/MPEG4.
            _profileIdx = (int)AACProfiles._None;
            _aacIdIdx = (int)AACIds._None;
        }

        public override object Clone()
        {
            AacAudioTrack result = (AacAudioTrack)base.Clone();
            result._profileIdx = _profileIdx;
            result._aacIdIdx = _aacIdIdx;
            result.IsLATM = IsLATM;
            return result;
        }

        public override string ToString()
        {
            // An int with no enum member prints as its number. Example: profile 1, id 0, LATM on,
            // 48000 gives "AAC LATM LC MPEG4 48000Hz".
            return string.Format("AAC{0} {1} {2} {3}Hz", IsLATM ? " LATM" : "", (AACProfiles)_profileIdx, (AACIds)_aacIdIdx, Samplingrate);
        }
    }
}
