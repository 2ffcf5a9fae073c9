// Stand-in for Mono.Android's Android.Content: contexts, intents and shared preferences, served by
// the stand-in device (Android.Host.Device).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.App;
using Android.Host;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0
	}

	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor Remove(string key);
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
	}

	public class Context : Java.Lang.Object
	{
		internal Device Device;

		/// <summary>
		/// Each name is one file in the device's data folder, so values survive a restart.
		/// </summary>
		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			return new SharedPreferences(Path.Combine(Device.DataFolder, name + ".json"));
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			// Gives null for every name but "connectivity", while Android also serves its other
			// system services.
			return name == "connectivity" ? new Net.ConnectivityManager(Device) : null;
		}

		public void StartActivity(Intent intent)
		{
			Device.StartActivity(intent.ActivityType, this as Activity);
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}
	}

	public class Intent : Java.Lang.Object
	{
		public Intent(Context packageContext, Type type)
		{
			ActivityType = type;
		}

		internal Type ActivityType { get; }
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}

	/// <summary>
	/// One preferences file; its editor changes the values read from the file and Commit writes them.
	/// </summary>
	class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string file;
		readonly Dictionary<string, string> values;

		public SharedPreferences(string file)
		{
			this.file = file;
			values = File.Exists(file)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
				: new Dictionary<string, string>();
		}

		public string GetString(string key, string defValue)
		{
			return values.TryGetValue(key, out var value) ? value : defValue;
		}

		public ISharedPreferencesEditor Edit()
		{
			// The editor is the preferences object itself, so PutString and Remove change what
			// GetString reads before Commit, while Android's editor holds changes until Commit or
			// Apply.
			return this;
		}

		public ISharedPreferencesEditor Remove(string key)
		{
			values.Remove(key);
			return this;
		}

		public ISharedPreferencesEditor PutString(string key, string value)
		{
			values[key] = value;
			return this;
		}

		public bool Commit()
		{
			File.WriteAllText(file, JsonSerializer.Serialize(values));
			return true;
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1
	}
}
