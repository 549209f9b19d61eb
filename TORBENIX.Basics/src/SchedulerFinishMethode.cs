/*
 * Keeps two separate static maps from a process object to a completion callback, one for
 * sub-thread finishing and one for parent-thread finishing. Callers register a callback with an
 * Add method and later fetch the same delegate with the matching Get.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TORBENIX.Basics 
{
  /// <summary>
  /// Process-wide registry of completion callbacks per ITorbenixProcess. Each list is created lazily on
  /// its first add.
  /// </summary>
  public class SchedulerFinishMethode {

    private static System.Collections.Generic.Dictionary<ITorbenixProcess, Action<Object>> _subThreadFinishMethodeList = null;
    private static System.Collections.Generic.Dictionary<ITorbenixProcess, Action<Object>> _parentThreadFinishMethodeList = null;

    public static void AddSubThreadFinishMethode(ITorbenixProcess process, Action<Object>  methode) {
      if (_subThreadFinishMethodeList == null) _subThreadFinishMethodeList = new System.Collections.Generic.Dictionary<ITorbenixProcess, Action<Object>>();
      // Dictionary.Add throws ArgumentException when the same process is registered twice; keys
      // match by the process object's equality.
      _subThreadFinishMethodeList.Add(process, methode);
    }

    public static Action<Object> GetSubThreadFinishMethode(ITorbenixProcess processId) {
      if (_subThreadFinishMethodeList == null) throw new ApplicationException("No subThreadFinishMethodeList found");
      // Throws ApplicationException before any registration, and KeyNotFoundException for a
      // process that was never added.
      return _subThreadFinishMethodeList[processId];
    }

    public static void AddParentThreadFinishMethode(ITorbenixProcess process, Action<Object>  methode) {
      if (_parentThreadFinishMethodeList == null) _parentThreadFinishMethodeList = new System.Collections.Generic.Dictionary<ITorbenixProcess, Action<Object>>();
      // This map is separate from the sub-thread map: registering one kind neither creates nor
      // fills the other.
      _parentThreadFinishMethodeList.Add(process, methode);
    }

    public static Action<Object> GetParentThreadFinishMethode(ITorbenixProcess processId) {
      if (_parentThreadFinishMethodeList == null) throw new ApplicationException("No parentThreadFinishMethodeList found");
      return _parentThreadFinishMethodeList[processId];
    }
  }
}
