/*
 * Maps an IDE channel index 0 to 3 to a primary or secondary, master or slave name, returning "?"
 * for any other index, and holds one shared conversion constant.
 */
namespace vi
{
	public static class HddHelper
	{
		public static string GetIDEName(int index)
		{
			switch (index)
			{
			case 0: return "Primary master";
			case 1: return "Primary slave";
			case 2: return "Secondary master";
			case 3: return "Secondary slave";
			default: return "?";
			}
		}

		public const double коэффициентПересчётаВНеправильныеМегабайты = 1.048576;
	}
}
