// Stand-in for Mono.Android's Android.OS, Android.Net and Android.Resource: what the app asks of the
// device it runs on.
using Android.Host;

namespace Android
{
	public sealed class Resource
	{
		public sealed class Id
		{
			/// <summary>
			/// The frame that holds an activity's content view.
			/// </summary>
			public const int Content = 16908290;
		}
	}
}

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object { }

	public class Build
	{
		public static string Model => "Mirebex stand-in device";

		public class VERSION
		{
			public static string Release => "4.4.2";
		}
	}
}

namespace Android.Net
{
	public class ConnectivityManager : Java.Lang.Object
	{
		readonly Device device;

		internal ConnectivityManager(Device device)
		{
			this.device = device;
		}

		/// <summary>
		/// Null while the device's network is switched off.
		/// </summary>
		public NetworkInfo ActiveNetworkInfo => device.NetworkOn ? new NetworkInfo() : null;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected => true;
	}
}
