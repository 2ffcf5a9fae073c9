using System;
using System.Collections.Generic;
using ServiceStack;

/******************************************************/
// IMPORTANT !!!
// Any changes made to the classes below will affect
// how the WTM SDK communicates with WTM Mobile Services
// Do not change the properties unnessarily
/******************************************************/

namespace Mirebex.Businesslogic.ResponseTypes
{
	/// <summary>
	/// Property names form the wire contract with the service, so renaming one changes the request
	/// or response format.
	/// </summary>
	public class Statement : IReturn<StatementResponse>
	{
		public string CardNumber { get; set; }
	}

	public class StatementResponse : ServiceResponse
	{
		/// <summary>
		/// Balance and Amount stay as text, exactly as received from the service.
		/// </summary>
		public string Balance { get; set; }
		public List<StatementItem> Statement { get; set; }
		public string CardNumber { get; set; }
	}

	public class StatementItem
	{
		/// <summary>
		/// The transaction date is carried as a 64-bit number as the service sends it.
		/// </summary>
		public Int64 TransactionDate { get; set; }
		public string Amount { get; set; }
		public string Description { get; set; }
	}
}
