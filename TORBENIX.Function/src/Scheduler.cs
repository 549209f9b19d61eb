using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TORBENIX.Basics;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    /// <summary>
    /// All state is static, so a single scheduler exists per process, and thisLock guards the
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

        #region Prozesse anlegen und starten
        /// <summary>
        /// Registers a job class (name as key, its assembly as value), so that Start can create it by name.
        /// </summary>
        public static void RegisterClass(string className, string assemblyName)
        {
            lock (thisLock)
            {
                if (_classNameList == null)
                    _classNameList = new Dictionary<string, string>();
                _classNameList[className] = assemblyName;
            }
        }

        /// <summary>
        /// Creates the job of the given class (short or full name; the job classes are internal), from the
        /// registered assembly or, failing that, from the loaded assemblies.
        /// </summary>
        public static ITorbenixProcess CreateProcess(string className)
        {
            string assemblyName = null;
            lock (thisLock)
            {
                if (_classNameList != null)
                    _classNameList.TryGetValue(className, out assemblyName);
            }
            var assemblies = new List<Assembly>();
            if (assemblyName != null)
                assemblies.Add(Assembly.Load(assemblyName));
            assemblies.Add(typeof(Scheduler).Assembly);
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type type in types)
                {
                    if (type == null || type.IsAbstract || !typeof(ITorbenixProcess).IsAssignableFrom(type) ||
                        (type.Name != className && type.FullName != className))
                        continue;
                    RegisterClass(className, assembly.FullName);
                    return (ITorbenixProcess)Activator.CreateInstance(type, true);
                }
            }
            throw new TypeLoadException("Scheduler: unknown process class " + className);
        }

        /// <summary>
        /// Creates the job by class name and starts it on a worker thread (see the overload below).
        /// </summary>
        public static int Start(string className, Action<object> subThreadFinish, Action<object> parentThreadFinish,
            params object[] parameter)
        {
            ITorbenixProcess process = CreateProcess(className);
            if (subThreadFinish != null)
                SchedulerFinishMethode.AddSubThreadFinishMethode(process, subThreadFinish);
            if (parentThreadFinish != null)
                SchedulerFinishMethode.AddParentThreadFinishMethode(process, parentThreadFinish);
            return StartProcess(className, process, parameter);
        }

        /// <summary>
        /// Starts the process with its parameters on a worker thread and keeps it in the process list.
        /// When it ends, the finish methods registered in SchedulerFinishMethode are called with the process:
        /// the sub thread one on the worker thread, the parent thread one on the starting thread's context.
        /// Returns the process id.
        /// </summary>
        public static int StartProcess(string processName, ITorbenixProcess process, params object[] parameter)
        {
            int id;
            lock (thisLock)
            {
                if (_processList == null)
                    _processList = new Dictionary<int, SchedulerProcess>();
                id = ++_lastProcessId;
                _processList[id] = new SchedulerProcess { processName = processName, process = process };
            }
            SynchronizationContext parentContext = SynchronizationContext.Current;
            Thread worker = new Thread(() =>
            {
                try
                {
                    process.Start(parameter);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error("Scheduler: " + processName + " ended with " + ex);
                }
                finally
                {
                    lock (thisLock)
                    {
                        _finishedList.Add(id);
                    }
                    CallFinishMethode(process, false, null);
                    CallFinishMethode(process, true, parentContext);
                }
            });
            worker.Name = "Scheduler " + id + " " + processName;
            worker.IsBackground = true;
            lock (thisLock)
            {
                _threadList[id] = worker;
            }
            worker.Start();
            return id;
        }

        private static void CallFinishMethode(ITorbenixProcess process, bool parent, SynchronizationContext context)
        {
            Action<object> methode;
            try
            {
                methode = parent ? SchedulerFinishMethode.GetParentThreadFinishMethode(process)
                                 : SchedulerFinishMethode.GetSubThreadFinishMethode(process);
            }
            catch (Exception)
            {
                return; // none registered for this process
            }
            if (context != null)
                context.Post(o => methode(o), process);
            else
                methode(process);
        }

        private static List<int> _finishedList = new List<int>();
        private static Dictionary<int, Thread> _threadList = new Dictionary<int, Thread>();
        #endregion

        #region Prozesse abfragen und steuern
        private static ITorbenixProcess Get(int processId)
        {
            lock (thisLock)
            {
                SchedulerProcess entry;
                if (_processList == null || !_processList.TryGetValue(processId, out entry))
                    throw new KeyNotFoundException("Scheduler: no process " + processId);
                return entry.process;
            }
        }

        /// <summary>
        /// True while the process runs on its worker thread.
        /// </summary>
        public static bool IsRunning(int processId)
        {
            lock (thisLock)
            {
                return _processList != null && _processList.ContainsKey(processId) && !_finishedList.Contains(processId);
            }
        }

        /// <summary>
        /// Waits until the process has ended (its finish methods included); false on timeout.
        /// </summary>
        public static bool Wait(int processId, int millisecondsTimeout)
        {
            Thread worker;
            lock (thisLock)
            {
                if (!_threadList.TryGetValue(processId, out worker))
                    return true;
            }
            return worker.Join(millisecondsTimeout);
        }

        public static TorbenixProcessStatus Status(int processId) { return Get(processId).Status(); }
        public static string StatusMsg(int processId) { return Get(processId).StatusMsg(); }
        public static double Progress(int processId) { return Get(processId).Progress(); }
        public static double ProgressRate(int processId) { return Get(processId).ProgressRate(); }
        public static object ReturnValue(int processId) { return Get(processId).ReturnValue(); }
        public static void Pause(int processId) { Get(processId).TryToPause(); }
        public static void Resume(int processId) { Get(processId).TryToResume(); }
        public static void Cancel(int processId) { Get(processId).Cancel(); }

        /// <summary>
        /// Cancels every running process.
        /// </summary>
        public static void CancelAll()
        {
            foreach (int id in ProcessIds(false))
                Cancel(id);
        }

        /// <summary>
        /// Ids of the listed processes: all, or only the running ones.
        /// </summary>
        public static List<int> ProcessIds(bool all)
        {
            lock (thisLock)
            {
                var ids = new List<int>();
                if (_processList != null)
                    foreach (int id in _processList.Keys)
                        if (all || !_finishedList.Contains(id))
                            ids.Add(id);
                return ids;
            }
        }

        /// <summary>
        /// Name of a listed process, as the debug window shows it.
        /// </summary>
        public static string ProcessName(int processId)
        {
            lock (thisLock)
            {
                return _processList[processId].processName;
            }
        }

        /// <summary>
        /// Drops an ended process from the list; false while it still runs.
        /// </summary>
        public static bool Remove(int processId)
        {
            lock (thisLock)
            {
                if (_processList == null || !_finishedList.Contains(processId))
                    return false;
                _finishedList.Remove(processId);
                _threadList.Remove(processId);
                return _processList.Remove(processId);
            }
        }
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
        RealTime = 4,
        High = 5,
        Low = 6,
    }
    #endregion
}
