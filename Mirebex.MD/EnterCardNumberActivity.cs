/*
 * Takes a card number and fetches its statement asynchronously behind a progress dialog. On
 * success it stores the response in UIConstants.StatementResponse and opens CardBalanceActivity.
 * On failure it shows an alert with the response description and clears the field.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Mirebex.BusinessLogic;
using Android.Views;

namespace Mirebex.MD
{
	[Activity (Theme= "@android:style/Theme.NoTitleBar",Label = "EnterCardNumberActivity")]
	public class EnterCardNumberActivity : CustomActivity
	{
		ProgressDialog dialog;
		TextView txtCardNumber;
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Window.SetSoftInputMode (SoftInput.StateHidden);

			SetContentView(Resource.Layout.EnterCardNumber);

			ImageView btnLoad = FindViewById<ImageView>(Resource.Id.imgLoad);
			txtCardNumber = FindViewById<TextView>(Resource.Id.txtCardNumber);
			btnLoad.Click+=(sender,e)=>LoadCard();
			// The keyboard's Search or Done key starts a load, just like tapping the load image.
			txtCardNumber.EditorAction+=(s,ev)=>{
				if(ev.ActionId==Android.Views.InputMethods.ImeAction.Search||
					ev.ActionId==Android.Views.InputMethods.ImeAction.Done)
				LoadCard();
			};
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			// Clears the text and the hint each time the screen returns, for example after backing
			// out of the balance screen.
			txtCardNumber.Text = string.Empty;
			txtCardNumber.Hint = string.Empty;
		}

		async private void LoadCard()
		{
			// Blank input sends no request; the hint prompts for a number instead.
			if(string.IsNullOrWhiteSpace(txtCardNumber.Text))
			{
				txtCardNumber.Hint="Enter Card Number";
				return;
			}
			dialog = ProgressDialog.Show(this, "", "Loading Card Information...");
		
			var response=await GiftCardOperations.GetStatement(txtCardNumber.Text);

			// The screen was left while the request ran: its views and windows are gone.
			if(IsDisposed)
				return;
			dialog.Dismiss();
			
			if (response.WasSuccessful)
			{
				// This must be stored before the balance screen starts, because its OnCreate reads
				// it.
				UIConstants.StatementResponse=response;
				
				this.StartActivity(new Intent(this,typeof(CardBalanceActivity)));
			}
			else
			{
				Alerter.ShowAlert(this,"Please try again!",response.Description);
				txtCardNumber.Text=string.Empty;
			}
		}
	}
}
