/*
 * Reads picture size, aspect code and frame-rate code from an MPEG-2 sequence header. The buffer
 * either begins with a PES header whose start code 00 00 01 E0 sits at indexes 7 to 10, or begins
 * with the sequence header itself. Both constructors parse the same way, one over a BinaryList and
 * one over a byte array. Every result is fixed at construction and is read back through the
 * properties and Get methods.
 */
using TORBENIX.Basics;

namespace TORBENIX.TS
{
    public class Mpeg2VideoInfo
    {
        #region Private Fields

        // die Reihenfolge der Framerates bestimmt der MPEG-TS
        private readonly float[] frame_rates = new float[]
                                                   {
                                                       0, 24000 / 1001.0f, 24.0f, 25.0f, 30000 / 1001.0f, 30.0f,
                                                       50.0f, 60000 / 1001.0f, 60.0f
                                                   };

        private readonly int[] frame_widths = new int[]
                                                  {
                                                      720, 704, 544, 360, 352, 480, 640, 704, 720, 1280, 1280, 1280,
                                                      1280, 1440, 1440, 1440, 1920, 1920, 1920
                                                  };

        // auch aktuelle Variablen des MPEG-2-VideoStream-HeaderPaket
        private int framerate_ext_n;

        private int framerate_ext_d;
        private int offset;

        #region MPEG Variablen

        private int video_format;

        // wegen der Sch..dreckigen WM-Codec MSMMpeg2VidDecd.dll im 100% Progressivmodus
        private bool m_Progressiv;

        #endregion

        #endregion

        #region Public Fields

        /// <summary>
        /// Seven bytes: the sequence end code 00 00 01 B7, preceded by three more zero bytes. It is
        /// a static array shared by all instances.
        /// </summary>
        public static readonly byte[] sequence_end_code =
            {
                0x00, 0x00, 00, 0x00, 0x00, 0x01, 0xB7
            };

        public int Height { get; private set; }

        public int Width { get; private set; }

        public bool Progressive
        {
            get { return m_Progressiv; }
        }

        /// <summary>
        /// Set from the four-bit aspect code: 0.75 for code 2, 100/189 for code 3, 9/16 for code 4,
        /// and 1.0 for any other code.
        /// </summary>
        public float PreviewAR { get; private set; }

        #endregion

        #region Public Methods

        // für IPTV 
        public Mpeg2VideoInfo(BinaryList pes)
        {
            // aus dem PID-Header
            int payloadOffset = 0;

            // When the PES start code is present, offset becomes 9 and the header is looked for at
            // 9 plus the byte at index 8. Otherwise the header is expected at index 0 and offset
            // stays 0.
            if ((pes[7 + 0] == 0x00) && (pes[7 + 1] == 0x00) && (pes[7 + 2] == 0x01) && (pes[7 + 3] == 0xe0))
            {
                offset = 9;

                payloadOffset = 9 + pes[8];
            }

            // This check only sets video_format. The size and rate fields below are read at the
            // same positions whether it matched or not.
            if ((pes[payloadOffset] == 0x00) && (pes[payloadOffset + 1] == 0x00) && (pes[payloadOffset + 2] == 0x01) &&
                (pes[payloadOffset + 3] == 0xb3))
                video_format = 0xb3;

            // Width and height are 12 bits each, spread over the three bytes after the start code.
            // Example: 2D 02 40 gives width 0x2D0 = 720 and height 0x240 = 576.
            int Horizontal_size_value = (pes[payloadOffset + 4 + 0] << 4) | ((pes[payloadOffset + 4 + 1] & 0xf0) >> 4);
            int Vertical_size_value = ((pes[payloadOffset + 4 + 1] & 0x0f) << 8) | pes[payloadOffset + 4 + 2];

            switch ((pes[payloadOffset + 4 + 3] >> 4) & 0x0f)
            {
                default:
                    PreviewAR = 1.0f;
                    break;

                case 2:
                    PreviewAR = 3.0f/4;
                    break;

                case 3:
                    PreviewAR = 100.0f/189;
                    break;
                case 4:
                    PreviewAR = 9.0f/16;
                    break;
            }

            Height = Vertical_size_value;
            Width = Horizontal_size_value;

            // frame_rate_code (low nibble of byte 7) indexes frame_rates; n/d is the rate
            int frame_rate_code = pes[payloadOffset + 4 + 3] & 0x0f;
            // The rate is kept as a fraction over 1001. Code 3 gives 25.0 * 1001 + 0.5, truncated
            // to 25025, and code 4 gives 30000. Codes 9 to 15 fall back to index 0, a rate of 0.
            framerate_ext_n = (int) (frame_rates[frame_rate_code < frame_rates.Length ? frame_rate_code : 0] * 1001 + 0.5f);
            framerate_ext_d = 1001;

            if (video_format == 0xb5)
            {
                int a7 = pes[payloadOffset + 4 + 7];
                m_Progressiv = (a7 & 0x80) > 0;


                switch ((a7 >> 5) & 0x03)
                {
                    case 1:
                        Width = (int) (Width*16/(Height*PreviewAR));
                        break;
                    case 2:
                        Width = Width*4/(Height*3);
                        break;
                    case 3:
                        Width = Width*16/(Height*9);
                        break;
                }
            }
        }

        /// <summary>
        /// Same parsing as the BinaryList constructor, over a plain array. It always reads index 10
        /// and up to payloadOffset + 7, so a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public Mpeg2VideoInfo(byte[] pes)
        {
            // aus dem PID-Header
            int payloadOffset = 0;

            if ((pes[7 + 0] == 0x00) && (pes[7 + 1] == 0x00) && (pes[7 + 2] == 0x01) && (pes[7 + 3] == 0xe0))
            {
                offset = 9;
                payloadOffset = 9 + pes[8];
            }

            if ((pes[payloadOffset] == 0x00) && (pes[payloadOffset + 1] == 0x00) && (pes[payloadOffset + 2] == 0x01) &&
                (pes[payloadOffset + 3] == 0xb3))
                video_format = 0xb3;

            int Horizontal_size_value = (pes[payloadOffset + 4 + 0] << 4) | ((pes[payloadOffset + 4 + 1] & 0xf0) >> 4);
            int Vertical_size_value = ((pes[payloadOffset + 4 + 1] & 0x0f) << 8) | pes[payloadOffset + 4 + 2];

            switch ((pes[payloadOffset + 4 + 3] >> 4) & 0x0f)
            {
                default:
                    PreviewAR = 1.0f;
                    break;

                case 2:
                    PreviewAR = 3.0f/4;
                    break;
                case 3:
                    PreviewAR = 100.0f/189;
                    break;
                case 4:
                    PreviewAR = 9.0f/16;
                    break;
            }

            Height = Vertical_size_value;
            Width = Horizontal_size_value;

            // frame_rate_code (low nibble of byte 7) indexes frame_rates; n/d is the rate
            int frame_rate_code = pes[payloadOffset + 4 + 3] & 0x0f;
            framerate_ext_n = (int) (frame_rates[frame_rate_code < frame_rates.Length ? frame_rate_code : 0] * 1001 + 0.5f);
            framerate_ext_d = 1001;

            if (video_format == 0xb5)
            {
                int a7 = pes[payloadOffset + 4 + 7];
                m_Progressiv = (a7 & 0x80) > 0;


                switch ((a7 >> 5) & 0x03)
                {
                    case 1:
                        Width = (int) (Width*16/(Height*PreviewAR));
                        break;
                    case 2:
                        Width = Width*4/(Height*3);
                        break;
                    case 3:
                        Width = Width*16/(Height*9);
                        break;
                }
            }
        }

        /// <summary>
        /// True whenever the parsed 12-bit width is nonzero, whether or not the start code check
        /// matched.
        /// </summary>
        public bool IsMpeg2Video
        {
            get { return (Width != 0); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Compares PreviewAR by exact equality with the same float expressions the constructor
        /// assigns, so only those four values match. 1.0 and 100/189 give 4, 0.75 gives 3, 9/16
        /// gives 9, and anything else gives 0.
        /// </summary>
        public int GetAspectRatio()
        {
            if (PreviewAR == 1)
                return 4;
            if (PreviewAR == 3.0f/4)
                return 3;
            if (PreviewAR == 100.0f/189)
                return 4;
            if (PreviewAR == 9.0f/16)
                return 9;

            return 0;
        }

        public int GetFrameRate()
        {
            // Adding 0.03 before truncating lifts fractional rates to the whole number above them:
            // 24000/1001 (about 23.976) gives 24 and 30000/1001 gives 30, while 25025/1001 gives
            // 25.
            return (int) (framerate_ext_n/(float) framerate_ext_d + 0.03f);
        }

        public float GetAspectRatioFormated()
        {
            return PreviewAR;
        }

        /// <summary>
        /// Same computation as GetFrameRate.
        /// </summary>
        public int GetFrameRateFormated()
        {
            return (int) (framerate_ext_n/(float) framerate_ext_d + 0.03f);
        }

        /// <summary>
        /// 9 when the constructor found the PES start code at index 7, otherwise 0.
        /// </summary>
        public int GetOffset()
        {
            return offset;
        }

        #endregion
    }
}
