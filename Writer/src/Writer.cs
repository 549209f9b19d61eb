using System;

namespace Writer
{
	public partial class Writer : IDisposable
	{
		/// <summary>
		/// Returned unchanged by GetLastError.
		/// </summary>
		private ErrAvWriter lastErr;

		public Writer()
		{
		}

		/// <summary>
		/// Maps each listed media type to its display label; any other value falls to "Unknown",
		/// including MEDIA_DVD_RW_DL, which has no case here.
		/// </summary>
		string GetBookType(avMediaType MediaType)
		{
			string result;
			switch ((MediaType))
			{
				case avMediaType.MEDIA_CD_ROM:
		result = "CD-ROM";
					break;
				case avMediaType.MEDIA_CD_R:
		result = "CD-R";
					break;
				case avMediaType.MEDIA_CD_RW:
		result = "CD-RW";
					break;
				case avMediaType.MEDIA_DVD_ROM:
		result = "DVD-ROM";
					break;
				case avMediaType.MEDIA_DVD_R:
		result = "DVD-R";
					break;
				case avMediaType.MEDIA_DVD_RW:
		result = "DVD-RW";
					break;
				case avMediaType.MEDIA_DVD_RAM:
		result = "DVD-RAM";
					break;
				case avMediaType.MEDIA_DVD_PLUS_R:
		result = "DVD+R";
					break;
				case avMediaType.MEDIA_DVD_PLUS_RW:
		result = "DVD+RW";
					break;
				case avMediaType.MEDIA_DVD_ROW:
		result = "DVD-ROW";
					break;
				case avMediaType.MEDIA_DVD_PLUS_R_DL:
		result = "DVD+R DL";
					break;
				case avMediaType.MEDIA_DVD_R_DL:
		result = "DVD-R DL";
					break;
				case avMediaType.MEDIA_BD_ROM:
		result = "BD-ROM";
					break;
				case avMediaType.MEDIA_BD_R:
		result = "BD-R";
					break;
				case avMediaType.MEDIA_BD_RE:
		result = "BD-RE";
					break;
				default:
		result = "Unknown";
					break;
			}
			return result;
		}

        /// <summary>
        /// Media types outside both ranges return 1. Inside a range, integer division truncates, so
        /// MEDIA_DVD_ROM with speed 5540 gives 4, MEDIA_BD_ROM with 8990 gives 2, and a speed below
        /// the divisor gives 0.
        /// </summary>
        int GetWriteSpeed(avMediaType MediaType, int speed)
        {
        	int result;
			result = 1;
			// The range tests rely on the declaration order of the avMediaType members.
			if (MediaType >= avMediaType.MEDIA_DVD_ROM && MediaType <= avMediaType.MEDIA_DVD_RW_DL)
			{
				result = (speed / 1385);
			}
			if (MediaType >= avMediaType.MEDIA_BD_ROM && MediaType <= avMediaType.MEDIA_BD_RE)
			{
				result = (speed / 4495);
			}
			return result;
		}

        /// <summary>
        /// Builds a snapshot from Module1's progress fields and casts the stored state number to
        /// avProgressState.
        /// </summary>
        public avProgress GetCurrentProgress()
        {
        	avProgress result;
        	result = default(avProgress);
			result.Progress = Module1._progress;
			result.State = (avProgressState)Module1._progressState;
			return result;
		}

		public ErrAvWriter GetLastError()
		{
			return lastErr;
		}

		#region IDisposable Members

		protected virtual void Dispose(bool disposing)
		{
			// Resources are released only on the explicit Dispose path, not from a finalizer.
			if (disposing)
			{
				ReleaseResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

    }
}
