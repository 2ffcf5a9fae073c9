#pragma warning disable 1591
// The app's resource ids, as Xamarin.Android keeps them from Resources/.

namespace Mirebex.MD
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int alertSml = 2130837504;
		}

		public partial class Id
		{
			public const int Splash_btnRetry = 2131034112;
			public const int Splash_prgLoading = 2131034113;
			public const int Splash_txtError = 2131034114;
			public const int imgAnotherCard = 2131034115;
			public const int imgLoad = 2131034116;
			public const int imgMen = 2131034117;
			public const int lstHistory = 2131034118;
			public const int txtAmount = 2131034119;
			public const int txtBalance = 2131034120;
			public const int txtCardNumber = 2131034121;
			public const int txtDate = 2131034122;
			public const int txtDescription = 2131034123;
		}

		public partial class Layout
		{
			public const int CardDetails = 2130903040;
			public const int EnterCardNumber = 2130903041;
			public const int SplashLayout = 2130903042;
			public const int TransactionHistory_Item = 2130903043;
		}
	}
}
