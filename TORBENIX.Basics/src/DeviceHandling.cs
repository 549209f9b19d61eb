/*
 * Carries a set of recording and output settings as plain get/set properties over backing fields,
 * with no validation and no derived values, so callers keep the values consistent with one
 * another. Four settings are stored as ints but exposed as enums (SplitSettings, OutputDefFormat,
 * Container, HandlingStatus), and each get and set converts with a cast.
 */
using TORBENIX.Basics.Controlfile;
using System.Windows;
using System.Windows.Media.Effects;

namespace TORBENIX.Basics {
    public partial class DeviceHandling {
        /// <summary>
        /// On a new instance every int field starts at 0 and every string at null, so each enum
        /// property first reads as whichever member has the value 0.
        /// </summary>
        private int handlingsId;
        private int recordingType;
        private int tsPacketSize;
        private int pat;
        private int pmt;
        private int stuffingNullPacket;
        /// <summary>
        /// Stored as long, so split sizes above Int32.MaxValue fit.
        /// </summary>
        private long splitSize;
        /// <summary>
        /// Backing int for SplitOption; any int is kept as given, and a value with no matching
        /// SplitSettings member reads back as an unnamed enum value instead of failing.
        /// </summary>
        private int splitOption;
        private string fileNameFirst;
        private string fileNameN;
        /// <summary>
        /// Backing int for the OutputDefinitionFormat enum property.
        /// </summary>
        private int outputDefinitionFormat;
        private int separatePcr;
        private string pathRoot;
        private string pathRecord;
        /// <summary>
        /// Backing int for the ContainerFormat enum property.
        /// </summary>
        private int containerFormat;
        private int ownHeaderEndOffset;
        private int ownHeaderStartOffset;
        private int controlFileType_ID;
        /// <summary>
        /// Backing int for the Status enum property.
        /// </summary>
        private int handlingStatus;
        private string _className;

        public int HandlingsId {
            get { return handlingsId; }
            set { handlingsId = value; }
        }

        public int RecordingType {
            get { return recordingType; }
            set { recordingType = value; }
        }

        public int TsPacketSize {
            get { return tsPacketSize; }
            set { tsPacketSize = value; }
        }

        public int Pat {
            get { return pat; }
            set { pat = value; }
        }

        public int Pmt {
            get { return pmt; }
            set { pmt = value; }
        }

        public int StuffingNullPaket {
            get { return stuffingNullPacket; }
            set { stuffingNullPacket = value; }
        }

        public long SplitSize {
            get { return splitSize; }
            set { splitSize = value; }
        }

        /// <summary>
        /// The casts copy the number unchanged in both directions, so nothing checks that the value
        /// is a defined member.
        /// </summary>
        public SplitSettings SplitOption {
            get { return (SplitSettings)splitOption; }
            set { splitOption = (int)value; }
        }

        public string FileNameFirst {
            get { return fileNameFirst; }
            set { fileNameFirst = value; }
        }

        public string FileNameN {
            get { return fileNameN; }
            set { fileNameN = value; }
        }

        /// <summary>
        /// Same int-to-enum cast pattern as SplitOption, unchecked either way.
        /// </summary>
        public OutputDefFormat OutputDefinitionFormat {
            get { return (OutputDefFormat)outputDefinitionFormat; }
            set { outputDefinitionFormat = (int)value; }
        }

        public int SeparatePcr {
            get { return separatePcr; }
            set { separatePcr = value; }
        }

        public string PathRoot {
            get { return pathRoot; }
            set { pathRoot = value; }
        }

        public string PathRecord {
            get { return pathRecord; }
            set { pathRecord = value; }
        }

        /// <summary>
        /// Same unchecked cast pattern, here to Container.
        /// </summary>
        public Container ContainerFormat {
            get { return (Container)containerFormat; }
            set { containerFormat = (int)value; }
        }

        public int OwnHeaderEndOffset {
            get { return ownHeaderEndOffset; }
            set { ownHeaderEndOffset = value; }
        }

        public int OwnHeaderStartOffset {
            get { return ownHeaderStartOffset; }
            set { ownHeaderStartOffset = value; }
        }

        public int ControlFileType_ID {
            get { return controlFileType_ID; }
            set { controlFileType_ID = value; }
        }

        /// <summary>
        /// Same unchecked cast pattern, here to HandlingStatus.
        /// </summary>
        public HandlingStatus Status {
            get { return (HandlingStatus)handlingStatus; }
            set { handlingStatus = (int)value; }
        }

        public string ClassName {
            get { return _className; }
            set { _className = value; }
        }
    }

}
