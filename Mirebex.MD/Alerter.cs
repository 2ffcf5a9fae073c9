/*
 * Builds and shows a modal alert with the small alert icon and one OK button that only closes it,
 * returning the shown dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;

namespace Mirebex.MD
{
	class Alerter
	{
		public static AlertDialog ShowAlert (Context context,string title, string message)
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(context); 
			alert.SetMessage(message);
			alert.SetTitle(title);
			alert.SetCancelable(false);
			alert.SetIcon(Resource.Drawable.alertSml);
			alert.SetPositiveButton("OK", (s,ev)=>{});
			return alert.Show();

		}
	}
}
