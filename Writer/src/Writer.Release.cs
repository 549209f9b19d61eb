namespace Writer
{
	/// <summary>
	/// State the burner's callbacks (the SDK) write: percent done and the SDK's progress state.
	/// </summary>
	public static class Module1
	{
		public static int _progress;
		public static int _progressState;
	}

	public partial class Writer
	{
		/// <summary>
		/// Releases the burner: the progress goes back to idle.
		/// </summary>
		private void ReleaseResources()
		{
			Module1._progress = 0;
			Module1._progressState = (int)avProgressState.Idle;
		}
	}
}
