using System.Reflection;
using System.Xml.Serialization;

namespace TORBENIX.Projects
{
	/// <summary>
	/// Track-Typen
	/// </summary>
	[ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
	public enum TrackType
	{
		/// <summary>
		/// Values are explicit and may be stored in projects, so existing numbers must not change;
		/// 3 is unused.
		/// </summary>
		Unknown=0,
		H264Video=1,
		MpegVideo=2,
		MpegAudio=4,
		Ac3Audio=5,
		PAT=6,
		PMT=7,
		PCR=8,
		Teletext=9,
		DvbSubtitle=10,
		Radio=11,
		AacAudio=12,
		DtsAudio=13,
		EAc3Audio=14,
		H265Video=15,
		Encrypted=40,
		BluRaySubtitle=99,
		/// <summary>
		/// For Python productions, where the track type is not queried.
		/// </summary>
		UnkownInProduct=100,	// für Python-Produktionen, da dort der Track-Typ nicht abgefragt wird

		/// <summary>
		/// Only used at runtime and never saved in the project, so it must not reach the project
		/// XML.
		/// </summary>
		Helper_AacLATMAudio=1000,		// Wird nicht im Projekt gespeichert

		// Names the callers use, on the numbers above (stored values stay the same; XML keeps the names above).
		[XmlIgnore] None=Unknown,
		[XmlIgnore] Other=Unknown,
		[XmlIgnore] Mp2=MpegAudio,
		[XmlIgnore] AC3=Ac3Audio,
		[XmlIgnore] Dts=DtsAudio,
		[XmlIgnore] EAc3=EAc3Audio,
		[XmlIgnore] H265=H265Video,
		[XmlIgnore] Subtitle=DvbSubtitle,
		[XmlIgnore] GraphicSubtitle=DvbSubtitle,
		[XmlIgnore] BdSubtitle=BluRaySubtitle,
		[XmlIgnore] Cat=Encrypted,	// conditional access table: the stream is encrypted
	};

}
