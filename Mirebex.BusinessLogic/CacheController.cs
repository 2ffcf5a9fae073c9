/*
 * Clears every entry from the shared web-service response cache.
 */
using System;

namespace Mirebex.BusinessLogic
{
    public static class CacheController
	{
		public static void FlushCache()
		{
			Console.WriteLine("Flushing web service cache.");
			ControllerBase.InvalidateCache();
		}
    }
}
