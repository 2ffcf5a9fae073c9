// Stand-in for the Android device and the system that runs the app on it: the activity stack, one
// main thread, the network switch, the data folder, and the screen printed as text. Commands, one a
// line: type ID TEXT, tap ID, key ID search|done, press BUTTON, back, rotate, network on|off, quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Host
{
	public class Device
	{
		readonly Looper looper = new Looper();
		readonly List<Activity> activities = new List<Activity>();
		readonly List<Dialog> dialogs = new List<Dialog>();
		bool quit;

		/// <summary>
		/// Starts the device with its network on; its shared preferences live in dataFolder.
		/// </summary>
		public Device(string dataFolder)
		{
			DataFolder = dataFolder;
			Directory.CreateDirectory(dataFolder);
			Application.Context = new Application { Device = this };
		}

		public string DataFolder { get; }
		public bool NetworkOn { get; set; } = true;
		public Activity Top => activities.LastOrDefault();
		public bool Ended => quit || activities.Count == 0;

		/// <summary>
		/// Starts the app's activity whose [Activity] says MainLauncher and returns the screen once idle.
		/// </summary>
		public string Launch(Assembly app)
		{
			var main = app.GetTypes().First(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			StartActivity(main, null);
			looper.WaitIdle();
			return Screen();
		}

		/// <summary>
		/// Prints the screen after launch, then after each command, until quit, the last activity
		/// finishes or the input ends.
		/// </summary>
		public void Run(Assembly app, TextReader input, TextWriter output)
		{
			output.Write(Launch(app));
			string line;
			while (!Ended && (line = input.ReadLine()) != null)
				output.Write(Execute(line));
		}

		/// <summary>
		/// Runs one command on the main thread and returns what it reports and the screen once idle.
		/// </summary>
		public string Execute(string line)
		{
			string report = null;
			looper.Send(_ => report = Command(line.Trim()), null);
			looper.WaitIdle();
			return (report == null ? "" : report + Environment.NewLine) + Screen();
		}

		string Command(string line)
		{
			var words = line.Split(' ', 2);
			var rest = words.Length > 1 ? words[1].Trim() : "";
			var target = rest.Split(' ', 2);
			var argument = target.Length > 1 ? target[1] : "";
			switch (words[0])
			{
				case "quit":
					quit = true;
					return null;
				case "back":
					if (dialogs.Count == 0)
						Top?.Finish();
					else if (dialogs.Last().Cancelable)
						dialogs.RemoveAt(dialogs.Count - 1);
					return null;
				case "rotate":
					Rotate();
					return null;
				case "network" when rest == "on" || rest == "off":
					NetworkOn = rest == "on";
					return null;
				case "press":
					var dialog = dialogs.LastOrDefault();
					var button = dialog?.Buttons.FirstOrDefault(b => b.Text.Equals(rest, StringComparison.OrdinalIgnoreCase));
					if (button?.Text == null)
						return "no button: " + rest;
					button.Value.Handler?.Invoke(dialog, new DialogClickEventArgs(-1));
					dialogs.Remove(dialog);
					return null;
				case "type":
				case "tap":
				case "key":
					var id = Top == null ? null : AppResources.Id(Top.GetType().Assembly, target[0]);
					var view = id == null ? null : Top.FindViewById(id.Value);
					if (view == null)
						return "unknown id: " + target[0];
					if (words[0] == "tap")
						view.PerformClick();
					else if (words[0] == "type" && view is TextView typed)
						typed.Text = argument;
					else if (view is TextView edited && (argument == "search" || argument == "done"))
						edited.OnEditorAction(argument == "search" ? ImeAction.Search : ImeAction.Done);
					else
						return "cannot " + line;
					return null;
			}
			return "unknown command: " + line;
		}

		internal void StartActivity(Type type, Activity from)
		{
			looper.Post(_ => Start(type, from), null);
		}

		/// <summary>
		/// Puts the new activity on top, and finishes the one it leaves when that one is NoHistory.
		/// </summary>
		void Start(Type type, Activity from)
		{
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Device = this;
			activities.Add(activity);
			activity.OnCreate(null);
			activity.OnResume();
			if (from != null && from.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
				Finish(from);
		}

		/// <summary>
		/// Removes the activity and its dialogs; the one below a finished top activity comes back.
		/// </summary>
		internal void Finish(Activity activity)
		{
			var wasTop = activity == Top;
			if (!Destroy(activity))
				return;
			if (wasTop && Top != null)
			{
				Top.OnRestart();
				Top.OnResume();
			}
		}

		/// <summary>
		/// Turns the screen: unless its orientation is fixed, the top activity is destroyed with its
		/// dialogs and a new one of its type takes its place.
		/// </summary>
		void Rotate()
		{
			var turned = Top;
			if (turned?.GetType().GetCustomAttribute<ActivityAttribute>()?.ScreenOrientation != ScreenOrientation.Unspecified)
				return;
			Destroy(turned);
			Start(turned.GetType(), null);
		}

		/// <summary>
		/// Takes a running activity off the stack with its dialogs and destroys it; false when it was
		/// not running.
		/// </summary>
		bool Destroy(Activity activity)
		{
			if (!activities.Remove(activity))
				return false;
			dialogs.RemoveAll(dialog => dialog.Owner == activity);
			activity.OnDestroy();
			return true;
		}

		internal void Show(Dialog dialog)
		{
			if (!dialogs.Contains(dialog))
				dialogs.Add(dialog);
		}

		internal void Dismiss(Dialog dialog)
		{
			dialogs.Remove(dialog);
		}

		/// <summary>
		/// The top activity's name, each view with an id, each list row's texts, and the dialogs.
		/// </summary>
		public string Screen()
		{
			var screen = new StringBuilder();
			if (Top == null)
				return "(no activity)" + Environment.NewLine;
			screen.AppendLine("== " + Top.GetType().Name);
			Describe(Top.Content, Top.GetType().Assembly, screen);
			foreach (var dialog in dialogs)
			{
				screen.AppendLine("[dialog] " + dialog.Title + ": " + dialog.Message);
				screen.AppendLine("  " + string.Join(" ", dialog.Buttons.Select(b => "[" + b.Text + "]")));
			}
			return screen.ToString();
		}

		static void Describe(View view, Assembly app, StringBuilder screen)
		{
			var name = AppResources.Name(app, "Id", view.Id);
			if (name != null)
			{
				screen.Append(name + " " + view.GetType().Name);
				if (view is TextView text)
					screen.Append((text.Text == "" ? "" : " text=\"" + text.Text + "\"") + (text.Hint == "" ? "" : " hint=\"" + text.Hint + "\""));
				screen.AppendLine(view.Visibility == ViewStates.Gone ? " (gone)" : "");
			}
			if (view is ListView list)
			{
				foreach (var row in list.Children)
					screen.AppendLine("  | " + string.Join(" | ", Tree(row).OfType<TextView>().Select(t => t.Text)));
			}
			else if (view is ViewGroup group)
			{
				foreach (var child in group.Children)
					Describe(child, app, screen);
			}
		}

		static IEnumerable<View> Tree(View view)
		{
			return new[] { view }.Concat((view as ViewGroup)?.Children.SelectMany(Tree) ?? Enumerable.Empty<View>());
		}
	}

	/// <summary>
	/// The app's Resource class (Resource.Layout, Resource.Id), read by name and by value.
	/// </summary>
	static class AppResources
	{
		static FieldInfo[] Fields(Assembly app, string kind)
		{
			var resource = app.GetTypes().First(type => type.Name == "Resource" && type.GetNestedType("Layout") != null);
			return resource.GetNestedType(kind).GetFields();
		}

		public static string Name(Assembly app, string kind, int value)
		{
			return Fields(app, kind).FirstOrDefault(field => (int)field.GetValue(null) == value)?.Name;
		}

		public static int? Id(Assembly app, string name)
		{
			return (int?)Fields(app, "Id").FirstOrDefault(field => field.Name == name)?.GetValue(null);
		}
	}

	/// <summary>
	/// The main thread: runs posted work in order. Idle when nothing is queued or running and every
	/// async void method started on it has completed.
	/// </summary>
	class Looper : SynchronizationContext
	{
		readonly Queue<Action> queue = new Queue<Action>();
		readonly Thread thread;
		int busy;

		public Looper()
		{
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		public override void Post(SendOrPostCallback work, object state)
		{
			lock (queue)
			{
				queue.Enqueue(() => work(state));
				Monitor.PulseAll(queue);
			}
		}

		public override void Send(SendOrPostCallback work, object state)
		{
			using (var done = new ManualResetEventSlim())
			{
				Post(_ => { try { work(state); } finally { done.Set(); } }, null);
				done.Wait();
			}
		}

		public override void OperationStarted()
		{
			lock (queue)
				busy++;
		}

		public override void OperationCompleted()
		{
			lock (queue)
			{
				busy--;
				Monitor.PulseAll(queue);
			}
		}

		public void WaitIdle()
		{
			lock (queue)
			{
				while (queue.Count > 0 || busy > 0)
					Monitor.Wait(queue);
			}
		}

		void Loop()
		{
			SetSynchronizationContext(this);
			while (true)
			{
				Action work;
				lock (queue)
				{
					while (queue.Count == 0)
						Monitor.Wait(queue);
					work = queue.Dequeue();
					busy++;
				}
				try
				{
					work();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
				}
				OperationCompleted();
			}
		}
	}
}
