/*
 * Holds the last successful statement response, shared by the card entry and balance screens.
 */
using Mirebex.Businesslogic.ResponseTypes;

namespace Mirebex.MD
{
	public static class UIConstants
	{
		public static StatementResponse StatementResponse;
	}
}
