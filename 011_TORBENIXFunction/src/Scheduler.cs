using System.Collections.Generic;
using System.Windows.Forms;
using TORBENIX.Basics;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    /// <summary>
    /// All state is static, so a single scheduler exists per process, and thisLock guards the three
    /// collections.
    /// </summary>
    public class Scheduler
    {
        #region Eigenschaften
        /// <summary>
        /// Eindeutige ID zur Identifizierung eines Prozesses
        /// </summary>
        static private int _lastProcessId;

        /// <summary>
        /// assembly-Name von Objekten als Schlüssel die im Schedular auszuführen sind
        /// </summary>
        static private Dictionary<string, string> _classNameList;

        /// <summary>
        /// Verzeichnis für die Liste der Prozesse
        /// </summary>
        static private Dictionary<int, SchedulerProcess> _processList;

        /// <summary>
        /// Lock object for _lastProcessId, _classNameList and _processList; it has to be held so
        /// that ids stay unique.
        /// </summary>
        private static object thisLock = new object();
        #endregion
    }

    /// <summary>
    /// Struktur für die Prozessliste
    /// </summary>
    internal struct SchedulerProcess
    {
        /// <summary>
        /// Name des Prozesses
        /// Wird im Debug-Fenster angezeigt
        /// </summary>
        public string processName;
        /// <summary>
        /// Enthalt ein IDVRProcess-Objekt
        /// </summary>
        public ITorbenixProcess process;
    }

    #region Prozess-Priorität
    /// <summary>
    /// Numbering does not follow priority order: AboveNormal is 3, after Lowest. Map members by
    /// name, not by value.
    /// </summary>
    public enum SchedulerPrio
    {
        Normal = 0,
        Lower = 1,
        Lowest = 2,
        AboveNormal = 3,
    }
    #endregion
}
