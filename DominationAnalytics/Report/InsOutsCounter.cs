/*
 * Pairs an in-count with an out-count; the internal setters let only this assembly change them
 * after construction.
 */
namespace DominationAnalytics.Report
{
	public class InsOutsCounter
	{
		public static readonly InsOutsCounter Empty = new InsOutsCounter(0, 0);

		public int Ins { get; internal set; }
		public int Outs { get; internal set; }

		public InsOutsCounter(int ins, int outs)
		{
			Ins = ins;
			Outs = outs;
		}

		public override string ToString()
		{
			return string.Format("Ins:{0}; Outs:{1}", Ins, Outs);
		}
	}
}
