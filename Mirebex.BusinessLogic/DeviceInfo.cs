/*
 * Reports the platform name, Android OS release and device model, which are sent with requests to
 * the service.
 */
using System;

namespace Mirebex.BusinessLogic
{
	public static class DeviceInfo
	{
		public static String DeviceOS
		{
			get
			{
				return "android";
			}
		}

		public static String OperatingSystemVersion
		{
			get
			{
				return Android.OS.Build.VERSION.Release;
			}
		}

		public static String DeviceModel
		{
			get
			{
				return Android.OS.Build.Model;
			}
		}
	}
}
