/*
 * Fetches a gift card statement by sending the card number to the service and returning its
 * deserialized reply unchanged.
 */
using System;
using System.Threading.Tasks;
using Mirebex.Businesslogic.ResponseTypes;

namespace Mirebex.BusinessLogic
{
	public static class GiftCardOperations
	{
		public static async Task<StatementResponse> GetStatement(string cardNumber)
		{
			var request = new Statement { CardNumber = cardNumber };
			var response = await ControllerBase.GetAsync<StatementResponse>(request, "", "", false);
			return response;
		}
	}
}
