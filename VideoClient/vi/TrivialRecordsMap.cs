/*
 * Keeps an ordered list of time markers and presents each one as a record piece with a fixed
 * duration of 360. Add records simple markers flagged from the piece's priority, and Remove
 * appends a cutter marker. Paint draws every marker and then may add one extra marker when the
 * markers near end are present but narrow.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace vi
{
	public class TrivialRecordsMap : IRecordsMap
	{
		private List<ProjectiveRecordsMap.Маркер> маркеры2 = new List<ProjectiveRecordsMap.Маркер>();

		#region Implementation of IEnumerable

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public IEnumerator<IRecordPiece> GetEnumerator()
		{
            // Every piece is rebuilt from its marker, with Start set to the marker time and
            // Duration fixed at 360. Any stored priority is not reflected here.
            return маркеры2.Select(m => new RecordPiece { Start = m.время, Duration = 360 }).GetEnumerator();
		}

		#endregion

		public void Add(RecordPiece record)
		{
			// Priority 1, 2 and 3 set exactly one of the three flags. Any other priority gives a
			// marker with no flags set.
			маркеры2.Add(new ProjectiveRecordsMap.МаркерПростой(record.Start, record.Priority == 1, record.Priority == 2, record.Priority == 3));
		}

		public void Remove(int start, int duration)
		{
			// Duration is not used. A cutter is appended only when the list is non-empty and the
			// last marker is not already a cutter, so repeated calls add at most one in a row.
			if (маркеры2.Count > 0 && !(маркеры2[маркеры2.Count - 1] is ProjectiveRecordsMap.МаркерОтсекатель))
			{
				маркеры2.Add(new ProjectiveRecordsMap.МаркерОтсекатель(start));
			}
		}

		/// <summary>
		/// Last and First return null on an empty list. Otherwise they build a fresh piece from the
		/// marker time, just as the enumerator does.
		/// </summary>
		public IRecordPiece Last {get{
			if (маркеры2.Count == 0) return null;
			var маркер = маркеры2[маркеры2.Count - 1];
			return маркер != null ? new RecordPiece { Start = маркер.время, Duration = 360 } : null;
		}}

		public IRecordPiece First
		{
			get
			{
				if (маркеры2.Count == 0) return null;
				var маркер = маркеры2[0];
				return маркер != null ? new RecordPiece { Start = маркер.время, Duration = 360 } : null;
			}
		}

		public void Clear()
		{
			маркеры2.Clear();
		}

		public void Paint(Graphics graphics, Size size, int start, int end)
		{
			// chunk is span / 360 in integer division, and chunkPixels is the width divided by
			// chunk. For example, span 720 and width 720 give chunk 2 and chunkPixels 360.
			int span = start - end + 1;
			int chunk = span / 360;
			float chunkPixels = ((float)size.Width / (float)chunk);

			bool сигнал = false;
			bool тревога = false;
			bool аналитика = false;
			float тревогиPixels = 0.0f;

			foreach (ProjectiveRecordsMap.Маркер маркер in маркеры2)
			{
				маркер.нарисовать(graphics, size, start, end, span, chunkPixels, false);
				// Markers at or after end - 60 add to a running width, and their flags are merged
				// with OR so the extra marker carries every flag seen.
				if(маркер.время >= end-60)				
				{					
					тревогиPixels += (1 + end - маркер.время) / chunkPixels;
					var ts = маркер as ProjectiveRecordsMap.МаркерПростой;
					if (ts != null)
					{
						сигнал |= ts.сигнал;
						тревога |= ts.тревога;
						аналитика |= ts.аналитика;
					}
				}
			}

			// The extra marker is drawn only when that width is greater than 0 and less than 50.
			// It is placed 2 * chunk before 86400 and uses the merged flags.
			if (тревогиPixels > 0.0f && тревогиPixels < 50)
			{
				var smallSize = 2 * chunk;
				var markerToDraw = new ProjectiveRecordsMap.МаркерПростой(86400 - smallSize, 
						сигнал, тревога, аналитика);
				markerToDraw.нарисовать(graphics, size, start, end, span, chunkPixels, false);
			}
		}
	}
}
