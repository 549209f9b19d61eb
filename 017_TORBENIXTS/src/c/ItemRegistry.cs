using System;
using System.Collections.Generic;

namespace c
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
