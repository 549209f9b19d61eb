/*
 * Describes the method that called GetCurrentInfo, using the frame one level up: its class full
 * name, method name and frame text. It returns an empty list if that frame has no method or
 * declaring type.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace TORBENIX.TS
{
	public static class BinaryReaderOverviewInfo
	{
		public static List<string> GetCurrentInfo()
		{
			var stackFrame = new StackFrame(1, true);
			var infos = new List<string>();
			MethodBase methodBase = stackFrame.GetMethod();
			if (methodBase == null || methodBase.DeclaringType == null)
			{
				return infos;
			}
			infos.Add("Class  = " + methodBase.DeclaringType.FullName);
			infos.Add("Method = " + methodBase.Name);
			infos.Add("Stack  = " + stackFrame.ToString());
			return infos;
		}
	}
}
