// Does the Android host's part: starts a stand-in device on the app, launches its MainLauncher
// activity and hands standard input to the device as commands.
// Arguments: [card service URL, default http://127.0.0.1:5080/] [device data folder].
using System;
using System.IO;
using Android.Host;
using Mirebex.BusinessLogic;

namespace Mirebex.Launcher
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			InitializationController.WebServiceURL = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
			var dataFolder = args.Length > 1 ? args[1]
				: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mirebex", "device");
			var device = new Device(dataFolder);
			device.Run(typeof(Mirebex.MD.SplashActivity).Assembly, Console.In, Console.Out);
		}
	}
}
