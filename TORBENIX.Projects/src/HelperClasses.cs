using System.Runtime.Remoting.Lifetime;
using System.Windows;
using System.Xml.Serialization;
using TORBENIX.Gui;
using TORBENIX.Resources;

namespace TORBENIX.Projects
{
    /// <summary>
    /// Aspect Ratio
    /// </summary>
    public enum AspectRatio
    {
        // Achtung: Diese nummern entsprechen _nicht_ denen der Enkoder-Produkte!
        AR_NA = 0,
        /// <summary>
        /// These numbers do not match those of the encoder products, so map explicitly.
        /// </summary>
        AR_Square = 1,
        [XmlIgnore] AspectRatio_1_1 = AR_Square,
        AR_4_3 = 2,
        AR_16_9 = 3,
        AR_221_1 = 4,
    };

	/// <summary>
	/// Frames per second
	/// </summary>
	public enum FramesPerSecond
	{
        /// <summary>
        /// A negative marker, so it never collides with a real rate.
        /// </summary>
        FPS_NA = -100,
        /// <summary>
        /// Values are the rate times 100 with the fraction cut off, so 23.976 gives 2300 and cannot
        /// be used as an exact rate.
        /// </summary>
        FPS_23_97 = 2300,		// 24 * 1000 / 1001
        [XmlIgnore] FPS_23_976 = FPS_23_97,
        [XmlIgnore] Unknown = FPS_NA,
        FPS_25 = 2500,
        FPS_24 = 2400,
        FPS_29_97 = 2900,		// 30 * 1000 / 1001
        FPS_30 = 3000,
        FPS_50 = 5000,
        FPS_59_94 = 5900,		// 60 * 1000 / 1001
        FPS_60 = 6000,
        FPS_100 = 10000
    };

    /// <summary>
    /// Packet Size (TS/TP)
    /// </summary>
    public enum PacketSize
    {
        /// <summary>
        /// The values are the packet length in bytes: 188 for a plain transport stream, 192 for
        /// M2TS, which adds 4 bytes to each packet.
        /// </summary>
        TS = 188,
        M2TS = 192,
        [XmlIgnore] DefaultSize = TS
    };
}
