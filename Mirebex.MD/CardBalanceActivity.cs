/*
 * Shows the statement held in UIConstants.StatementResponse: the balance and card number go in two
 * fields, and each statement item becomes a row in a list. The response must be set before this
 * activity starts, as EnterCardNumberActivity does on success. The nested adapter reads the item
 * list directly and turns each item into a row with a date, an amount and a description.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Mirebex.Businesslogic.ResponseTypes;
using Android.Views;

namespace Mirebex.MD
{
	[Activity (Label = "CardBalanceActivity",Theme= "@android:style/Theme.NoTitleBar")]			
	public class CardBalanceActivity : CustomActivity
	{
		StatementListAdapter adapter;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Window.SetSoftInputMode (SoftInput.StateHidden);
			SetContentView (Resource.Layout.CardDetails);
			adapter=new StatementListAdapter(this,UIConstants.StatementResponse.Statement);
			var lstHistory=FindViewById<ListView>(Resource.Id.lstHistory);
			lstHistory.Adapter=adapter;
			var imgMen=FindViewById<ImageView>(Resource.Id.imgMen);
			imgMen.SetAlpha(50);
			var btnBack=FindViewById<ImageView>(Resource.Id.imgAnotherCard);
			// The back image only closes this screen, which returns to card entry below it on the
			// stack.
			btnBack.Click+= (sender, e) => {
				Finish ();
			};
			var txtBalance = FindViewById<EditText> (Resource.Id.txtBalance);
			var txtCardNumber = FindViewById<EditText> (Resource.Id.txtCardNumber);
			txtBalance.Text = UIConstants.StatementResponse.Balance;
			txtCardNumber.Text = UIConstants.StatementResponse.CardNumber;

		}
		private class StatementListAdapter:BaseAdapter<StatementItem>
		{
			List<StatementItem> items;
			Activity context;

			public StatementListAdapter(Activity context,List<StatementItem> statementItems)
			{
				// The adapter keeps the caller's list itself rather than a copy, so Count and the
				// indexer follow that list.
				this.items=statementItems;
				this.context = context;

			}
			public override long GetItemId(int position)
			{
				// The row position serves as the row's id.
				return position;
			}

			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				var item = items[position];
				var view = context.LayoutInflater.Inflate(
					Resource.Layout.TransactionHistory_Item, 
					parent, false) as RelativeLayout;
				var txtDate = view.FindViewById<TextView>(Resource.Id.txtDate);
				var txtAmount = view.FindViewById<TextView>(Resource.Id.txtAmount);
				var txtDescription = view.FindViewById<TextView>(Resource.Id.txtDescription);
				// The DateTime(long) constructor reads TransactionDate as ticks, so a value of 0
				// gives 0001-01-01.
				txtDate.Text = new DateTime(item.TransactionDate).ToString("yyyy-MM-dd");
				txtAmount.Text = item.Amount;
				txtDescription.Text = item.Description;
				return view;
			}

			
			public override int Count 
			{ 
				get
				{
					return items.Count;
				}
			}

			public override StatementItem this[int position] 
			{ 
				get
				{
					return items[position];
				}
			}
		}
	}
}
