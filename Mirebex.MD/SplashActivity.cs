/*
 * Launch screen that runs one-time initialization and then opens card entry. If initialization has
 * already run, it goes straight on. On success it may first show an upgrade notice that can't be
 * cancelled, whose Ok button continues to card entry. On failure it shows the error and a retry
 * button that runs the same steps again.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Mirebex.BusinessLogic;
using Android.Widget;
using Android.Content;

namespace Mirebex.MD
{
	/// <summary>
	/// NoHistory keeps this screen off the back stack once card entry opens.
	/// </summary>
	[Activity (MainLauncher = true, Theme="@style/Theme.Splash", NoHistory=true,ScreenOrientation=ScreenOrientation.Portrait)]
	public class SplashActivity : Activity
	{
		Button btnRetry;
		TextView txtError;
		ProgressBar prgLoading;
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.SplashLayout);
			btnRetry = FindViewById<Button>(Resource.Id.Splash_btnRetry);
			prgLoading = FindViewById<ProgressBar>(Resource.Id.Splash_prgLoading);
			txtError = FindViewById<TextView>(Resource.Id.Splash_txtError);
			btnRetry.Visibility=ViewStates.Gone;
			txtError.Visibility = ViewStates.Gone;

			// DoInit is async void, so it returns at its first await and the rest runs when
			// initialization completes.
			this.DoInit();
			btnRetry.Click+= (sender, e) => {

				// The visibility reset below runs before the awaited result arrives, so a
				// ShowRetry from a failed retry still takes effect.
				DoInit ();
				prgLoading.Visibility = ViewStates.Visible;
				btnRetry.Visibility = ViewStates.Gone;
				txtError.Visibility = ViewStates.Gone;
			};

		}

		async void DoInit(){		
			
			if (!InitializationController.Initialized)
			{  
				var init = await InitializationController.Initialize("");
				if (init.WasSuccessful)
				{
					if (init.NewVersionAvailable)
					{
						var builder = new Android.App.AlertDialog.Builder(this);
						var alert = builder.Create();
						alert.SetIcon(17301659);

						alert.SetMessage(init.UpgradeMessage);
						// Back and outside taps would close the dialog without going on to card entry.
						alert.SetCancelable(false);

						alert.SetButton("Ok", OnUpgradeConfirmed);

						alert.Show();
						// Returning here leaves the move to card entry to OnUpgradeConfirmed.
						return;
					}
					StartActivity(typeof(EnterCardNumberActivity));
				}
				else ShowRetry(init.Description);
			}else StartActivity(typeof(EnterCardNumberActivity));

		}

		void ShowRetry(string error){
			btnRetry.Visibility = ViewStates.Visible;
			prgLoading.Visibility = ViewStates.Gone;
			txtError.Visibility = ViewStates.Visible;
			txtError.Text = error;
		}
		void OnUpgradeConfirmed(object s,DialogClickEventArgs ev){
			StartActivity (typeof(EnterCardNumberActivity));
		}
	}
}
