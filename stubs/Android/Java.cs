// Stand-in for Mono.Android's Java.Lang.Object: the base of every Android object, which the app may
// dispose to let go of the Java peer early.
using System;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		/// <summary>
		/// Non-zero while the object is alive; Dispose sets it to zero, as Mono.Android does.
		/// </summary>
		public IntPtr Handle { get; private set; } = new IntPtr(1);

		public void Dispose()
		{
			Handle = IntPtr.Zero;
		}
	}
}
