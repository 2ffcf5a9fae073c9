/*
 * Base activity that marks itself disposed when destroyed, disposes every view under its content
 * root and forces garbage collection. It also forces a collection on restart and on low memory.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Mirebex.MD
{
	public class CustomActivity:Activity
	{
		public bool IsDisposed
		{
			get;
			private set;
		}

		protected override void OnDestroy()
		{
			// This is set first so that code resuming after an await, such as LoadCard, can see
			// the screen is gone.
			this.IsDisposed = true;

			var rootView = (ViewGroup) this.FindViewById(Android.Resource.Id.Content);
			this.DisposeViews(rootView);

			GC.Collect();

			base.OnDestroy();
		}
		protected override void OnRestart ()
		{
			GC.Collect ();
			base.OnRestart ();
		}
		void DisposeViews(ViewGroup group)
		{
			for (int i = 0; i < group.ChildCount; i++) 
			{
				var v = group.GetChildAt(i);
				if (v is ViewGroup) 
				{
					DisposeViews((ViewGroup)v);
				}
				v.SetBackgroundDrawable(null);

				v.Dispose();
			}
		}
		public override void OnLowMemory ()
		{
			System.Console.WriteLine("OnLowMemory!!!! Puuuurge...");
			GC.Collect();
			base.OnLowMemory();
		}
	}
}
