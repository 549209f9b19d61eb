// Stand-in for the disc burning SDK's interop types that Writer uses (media types, progress, error codes).
// The burner is a device: these are plain types with no device behind them.
namespace Writer
{
	/// <summary>Media in the drive. DVD and BD members are contiguous, as Writer's range tests need.</summary>
	public enum avMediaType
	{
		MEDIA_UNKNOWN = 0,
		MEDIA_CD_ROM,
		MEDIA_CD_R,
		MEDIA_CD_RW,
		MEDIA_DVD_ROM,
		MEDIA_DVD_R,
		MEDIA_DVD_RW,
		MEDIA_DVD_RAM,
		MEDIA_DVD_PLUS_R,
		MEDIA_DVD_PLUS_RW,
		MEDIA_DVD_ROW,
		MEDIA_DVD_PLUS_R_DL,
		MEDIA_DVD_R_DL,
		MEDIA_DVD_RW_DL,
		MEDIA_BD_ROM,
		MEDIA_BD_R,
		MEDIA_BD_RE
	}

	public enum avProgressState
	{
		Idle = 0,
		Preparing,
		Writing,
		Finishing,
		Done,
		Failed
	}

	public struct avProgress
	{
		/// <summary>Percent done, 0..100.</summary>
		public int Progress;
		public avProgressState State;
	}

	/// <summary>Error codes of the writer.</summary>
	public enum ErrAvWriter
	{
		ERR_NONE = 0,
		ERR_NO_DEVICE,
		ERR_NO_MEDIA,
		ERR_MEDIA_NOT_WRITABLE,
		ERR_WRITE,
		ERR_CANCELED
	}
}
