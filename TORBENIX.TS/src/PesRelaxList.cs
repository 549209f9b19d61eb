/*
 * Pairs a channel name with a PID list. PidList is the list passed in, not a copy, so later
 * changes to it show through.
 */
using System.Collections.Generic;

namespace TORBENIX.TS
{
    public class PesRelaxList
    {
        #region Public Methods

        public PesRelaxList(string name, List<long> pids)
        {
            ChannelName = name;
            PidList = pids;
        }

        #endregion

        #region Public Fields

        public string ChannelName { get; private set; }

        public List<long> PidList { get; private set; }

        #endregion
    }
}
