// Stand-in for the statistics service, whose address is unknown: actions are logged to a local file.
using System;
using System.IO;

namespace CyraDor.Model
{
    /// <summary>
    /// Records usage actions. The statistics service's address is unknown, so each action is
    /// appended to the local file "statistic.log" in the data folder; nothing leaves the machine.
    /// </summary>
    public class StatisticHelper
    {
        private static readonly StatisticHelper instance = new StatisticHelper();
        private readonly object locker = new object();

        public static StatisticHelper Instance
        {
            get { return instance; }
        }

        public void AutoStatisticFunc(StatisticAction action, string extra = "")
        {
            try
            {
                var line = string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}{4}", DateTime.Now, (int)action, action, extra, Environment.NewLine);
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(DirectoryHelper.ApplicationData, "statistic.log"), line);
                }
            }
            catch
            {
            }
        }
    }
}
