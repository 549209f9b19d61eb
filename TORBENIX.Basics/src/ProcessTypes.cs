namespace TORBENIX.Basics
{
	public enum TorbenixProcessStatus
	{
		Running,
		Done,
		Failed,
		Canceled
	}

	/// <summary>
	/// A job the scheduler starts and watches.
	/// </summary>
	public interface ITorbenixProcess
	{
		void Start(params object[] parameter);
		TorbenixProcessStatus Status();
		string StatusMsg();
		double Progress();
		double ProgressRate();
		object ReturnValue();
		void Cancel();
		void TryToPause();
		void TryToResume();
	}
}
