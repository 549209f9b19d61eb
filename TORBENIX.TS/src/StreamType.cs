using System;

namespace TORBENIX.TS
{
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// The Stream Types (i.e. the first byte after the PID field) - Private Stream Id:  
    /// </summary>
    public struct StreamType
    {
        /// <summary>
        /// PES stream_id values as defined for MPEG-2 systems; compare against the byte following
        /// the start code prefix 00 00 01.
        /// </summary>
        public const Byte program_stream_map = 0xBC;
        /// a private stream is a "general purpose data" stream such as an elementary stream encoding data transmissions.
        public const Byte private_stream_1 = 0xBD;
        /// <summary>
        /// Padding payload carries no media and can be skipped.
        /// </summary>
        public const Byte padding_stream = 0xBE;
        /// encrypted private data stream.
        public const Byte private_stream_2 = 0xBF;
        public const Byte ECM_stream = 0xF0;
        public const Byte EMM_stream = 0xF1;
        public const Byte DSMCC_stream = 0xF2;
        public const Byte ITU_T_Rec_H_222_1_type_E = 0xF8;
        /// <summary>
        /// 0xFD is the extended stream id, used here for Blu-ray audio that does not appear in the
        /// PMT.
        /// </summary>
        public const Byte program_stream_directory = 0xFF;
        // "blu-ray_AUDIO_stream" (bluray ac3/hdac3/mp3 audio is in ne teil der pid 0xFD, der aber nicht in der PMT erscheint) 
        public const Byte blu_ray_audio_stream = 0xFD;
    }
}
