/*
 * Process-wide static state: a lock object, an item list, two counters and a last-update time.
 */
using System;
using System.Collections.Generic;

namespace TORBENIX.TS
{
	internal class ItemRegistry
	{
		internal static object SyncRoot;
		private static DateTime _lastUpdate;
		internal static List<f> Items;
		internal static long Counter;
		internal static long Total;
	}
}
