/*
 * Carries the single Record an event concerns, set once when the event args are created.
 */
using System;

namespace CyraDor.ViewModel
{
    public class RecordEventArgs : EventArgs
    {
        public RecordEventArgs(Record record)
        {
            Record = record;
        }

        public Record Record { get; private set; }
    }
}
