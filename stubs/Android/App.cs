// Stand-in for Mono.Android's Android.App: the application context, activities and dialogs, run by
// the stand-in device (Android.Host.Device).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Application : Context
	{
		/// <summary>
		/// The running device's application context, set when the device starts.
		/// </summary>
		public static Context Context { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public string Theme { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
	}

	public class Activity : Context
	{
		/// <summary>
		/// The frame that SetContentView fills.
		/// </summary>
		internal readonly FrameLayout Content = new FrameLayout { Id = Android.Resource.Id.Content };

		public Window Window { get; } = new Window();

		public LayoutInflater LayoutInflater => new LayoutInflater(this);

		protected internal virtual void OnCreate(Bundle savedInstanceState) { }
		protected internal virtual void OnResume() { }
		protected internal virtual void OnRestart() { }
		protected internal virtual void OnDestroy() { }
		public virtual void OnLowMemory() { }

		/// <summary>
		/// Each call adds the inflated layout to the frame beside any earlier one, while Android's
		/// SetContentView removes the previous content first.
		/// </summary>
		public void SetContentView(int layoutResID)
		{
			LayoutInflater.Inflate(layoutResID, Content, true);
		}

		public View FindViewById(int id)
		{
			return Content.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		public void Finish()
		{
			// The activity leaves the stack and OnDestroy runs before Finish returns, while
			// Android finishes it later, on the main thread.
			Device.Finish(this);
		}
	}

	/// <summary>
	/// Shown over its activity until a button is pressed, Dismiss, or back when cancelable.
	/// </summary>
	public class Dialog : Java.Lang.Object
	{
		internal readonly Context Owner;
		internal readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();
		internal bool Cancelable = true;
		internal string Title;
		internal string Message;

		public Dialog(Context context)
		{
			Owner = context;
		}

		public void Show()
		{
			Owner.Device.Show(this);
		}

		public void SetCancelable(bool flag)
		{
			Cancelable = flag;
		}

		public void Dismiss()
		{
			Owner.Device.Dismiss(this);
		}
	}

	public class AlertDialog : Dialog
	{
		protected AlertDialog(Context context) : base(context) { }

		public void SetIcon(int iconId) { }

		public void SetMessage(string message)
		{
			Message = message;
		}

		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
		{
			Buttons.Add((text, handler));
		}

		public class Builder
		{
			readonly AlertDialog dialog;

			public Builder(Context context)
			{
				dialog = new AlertDialog(context);
			}

			public Builder SetTitle(string title)
			{
				dialog.Title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				dialog.SetMessage(message);
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				dialog.Cancelable = cancelable;
				return this;
			}

			public Builder SetIcon(int iconId)
			{
				return this;
			}

			/// <summary>
			/// Each call adds another button, where Android keeps one positive button and a second
			/// call replaces it.
			/// </summary>
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.SetButton(text, handler);
				return this;
			}

			public AlertDialog Create()
			{
				return dialog;
			}

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }

		/// <summary>
		/// Shows a dialog that back does not cancel.
		/// </summary>
		public static ProgressDialog Show(Context context, string title, string message)
		{
			var dialog = new ProgressDialog(context) { Title = title, Message = message, Cancelable = false };
			dialog.Show();
			return dialog;
		}
	}
}
