/*
 * Keeps a linked list of time pieces, ordered by Start and not overlapping, each with a priority,
 * and draws them as a colored timeline. Add finds the untouched neighbours on each side and cuts
 * out every piece between them. It then slices the cut pieces together with the new one at every
 * boundary, so overlaps take the higher priority. Finally it reinserts the result and joins
 * touching pieces of equal priority at both edges. Remove trims, splits or drops the pieces it
 * overlaps, and Paint maps each piece to pixels colored by priority.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using commonUtils;

namespace vi
{
    public class RecordsMap : IRecordsMap
    {
        /// <summary>
        /// Combines two optional priorities; ScanIntervals passes null for a side that does not
        /// cover a slice and drops the slice when the result is null.
        /// </summary>
        private static readonly Func<uint?, uint?, uint?> MaxFunc = commonUtils.Utils.Lift<uint>(Math.Max);
        // ReSharper disable once PossibleNullReferenceException
        public IRecordPiece First { get { var node = list.First; if (node == null) return null; return node.Value; } }
        public IRecordPiece Last { get { var node = list.Last; if (node == null) return null; return node.Value; } }

        /// <summary>
        /// Add and Remove keep this list ordered by Start with no overlaps; FindNeighbours and the
        /// early break in Remove depend on that order.
        /// </summary>
        private readonly LinkedList<RecordPiece> list = new LinkedList<RecordPiece>();

        /// <summary>
        /// Example: with [0,10) at priority 1 and a new [5,15) at priority 2, nothing lies wholly
        /// outside, so [0,10) is cut. Slicing yields [0,5) p1, [5,10) p2 and [10,15) p2, and Merge
        /// joins the last two, leaving [0,5) p1 and [5,15) p2.
        /// </summary>
        public void Add(RecordPiece record)
        {
            if (record.Duration == 0)
                return;
            if (list.Count == 0)
            {
                // The caller's object itself is stored here, while the other path stores fresh
                // slices, so later Add or Remove calls may change this object.
                list.AddFirst(record);
                return;
            }
            var neighbours = FindNeighbours(list.First, record);
            var merged = Merge(CutBetween(neighbours.Item1, neighbours.Item2), record);
            InsertBetween(neighbours, merged);
        }

        // удаляет интервал из уже существующих
        public void Remove(int start, int duration)
        {
            if (duration == 0 || list.Count == 0)
                return;

            var record = new RecordPiece { Start = start, Duration = duration };

            // The list is built only on the first full removal; nodes are removed after the loop
            // so that current.Next stays valid while iterating.
            var shoudBeRemoved = new Lazy<List<LinkedListNode<RecordPiece>>>(false);
            for (var current = list.First; current != null; current = current.Next)
            {
                var item = current.Value;

                // пропускаем левый не задевающий интервал
                if (item.End <= record.Start)
                    continue;

                // пропускаем правый не задевающий интервал
                if (item.Start >= record.End)
                    break;

                // Left means the piece starts inside the removed range and right means it ends
                // inside it. A piece that spans the whole range on both sides is split in two.
                var left = item.Start >= record.Start;
                var right = item.End <= record.End;

                // интервал полностью перекрывается удаляемым --> удаляем
                if (left && right)
                    shoudBeRemoved.Value.Add(current);
                else if (left)
                    item.ShiftStart(record.End);
                else if (right)
                    item.End = record.Start;
                else
                {
                    // Example: removing [5,10) from [0,20) leaves [0,5) here and inserts [10,20)
                    // with the same priority; the next pass reaches that tail, whose Start equals
                    // record.End, and stops.
                    var tail = new RecordPiece { Start = record.End, End = item.End, Priority = item.Priority };
                    item.End = record.Start;
                    list.AddAfter(current, tail);
                }
            }
            if (shoudBeRemoved.IsValueCreated)
                foreach (var node in shoudBeRemoved.Value)
                    list.Remove(node);
        }

        public void Clear()
        {
            list.Clear();
        }

        // рисует временную шкалу в заданном размере. start и end - области на шкале, по которым рисуем
        public void Paint(Graphics graphics, Size size, int start, int end)
        {
            // длина временной шкалы
            var length = end - start + 1;

            // 1 пиксель в px
            var len_pixel = (float)size.Width / length;

            // length counts end itself, so start 0, end 99 and a width of 200 give 2 pixels per
            // time index.
            foreach (var record in list)
            {
                // интервал не пересекается с нарисованным диапазоном
                if (record.End <= start || record.Start >= end)
                    continue;
                
                // координаты
                var x = (record.Start - start) * len_pixel;
                // x is negative for a piece that begins before start.
                var width = record.Duration * len_pixel;
                // Math.Max keeps pieces shorter than one pixel visible as a 1-pixel bar.
                graphics.FillRectangle(SelectBrush(record.Priority), x, 0, Math.Max(1, width), size.Height);
            }

        }

        // определяет цвет нарисованной шкалы в зависимости от приоритетости записи
        private static Brush SelectBrush(uint priority)
        {
            // Priority 0 and any value above 3 fall through to green.
            switch (priority)
            {
                case 3:
                    return Brushes.Yellow;
                case 2:
                    return Brushes.Red;
                case 1:
                    return Brushes.Blue;
                default:
                    return Brushes.Green;
            }
        }

        /// <summary>
        /// Yields the stored pieces themselves in order; changing the map while enumerating
        /// invalidates the enumerator.
        /// </summary>
        public IEnumerator<IRecordPiece> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        // записывает новый интервал в указанное место, объединяя интервалы
        private void InsertBetween(Tuple<LinkedListNode<RecordPiece>, LinkedListNode<RecordPiece>> neighbours, IEnumerable<RecordPiece> merged)
        {
            // With no left neighbour the first merged piece goes to the head, and each later one
            // follows the previous insert, which keeps the order.
            LinkedListNode<RecordPiece> prev = neighbours.Item1;

            foreach (var record in merged)
            {
                if (prev == null)
                    prev = list.AddFirst(record);
                else
                    prev = list.AddAfter(prev, record);
            }

            // попытка сшить 2 записи, которые вместе становятся длинной записью
            if (neighbours.Item1 != null)
                TrySplice(neighbours.Item1, neighbours.Item1.Next);
            // Merge joins only pieces inside the cut range, so both outer seams are checked here.
            // The right seam is found through Previous because the left splice may already have
            // removed the first merged node.
            if (neighbours.Item2 != null)
                TrySplice(neighbours.Item2.Previous, neighbours.Item2);
        }

        /// <summary>
        /// Walks the slices in order and extends prev while the next slice touches it with the same
        /// priority; otherwise prev is emitted. Empty input gives an empty list.
        /// </summary>
        private static IEnumerable<RecordPiece> Merge(ICollection<RecordPiece> records, RecordPiece record)
        {
            var result = new List<RecordPiece>();

            RecordPiece prev = null;

            foreach (var piece in ScanIntervals(records, record))
            {
                if (prev == null)
                {
                    prev = piece;
                    continue;
                }

                if (prev.End == piece.Start && prev.Priority == piece.Priority)
                {
                    prev.End = piece.End;
                }
                else
                {
                    result.Add(prev);
                    prev = piece;
                }
            }

            if (prev != null)
                result.Add(prev);

            return result;
        }

        // сканирует интервал record пересекаясь с интервалами records, выдавая наружу мерджащуюся структуру интервалов
        // попутно восстанавливает приоритетность
        private static IEnumerable<RecordPiece> ScanIntervals(ICollection<RecordPiece> records, RecordPiece record)
        {
            // With nothing cut, the new piece is returned as a copy.
            if (records.Any() == false)
            {
                yield return new RecordPiece { Start = record.Start, End = record.End, Priority = record.Priority };
                yield break;
            }

            // set holds the boundaries not yet consumed; its Min is the start of the next slice
            // and the following Min its end.
            var set = new SortedSet<int> { record.Start, record.End };

            foreach (var piece in records)
            {
                set.Add(piece.Start);
                set.Add(piece.End);

                // Slices up to the current piece's End are emitted before the next piece's
                // boundaries enter the set, which relies on the cut pieces arriving sorted and
                // disjoint.
                while (set.Min < piece.End)
                {
                    var slice = new RecordPiece();

                    slice.Start = set.Min;
                    set.Remove(set.Min);

                    slice.End = set.Min;

                    var priority = MaxFunc(piece.Include(slice.Start) ? piece.Priority : (uint?)null,
                                               record.Include(slice.Start) ? record.Priority : (uint?)null);
                    // A slice lying in a gap between cut pieces and outside the new piece has no
                    // owner and is skipped.
                    if (priority == null)
                        continue;

                    slice.Priority = priority.Value;

                    yield return slice;
                }
            }

            // The remaining boundaries lie at or beyond the last cut piece's End, so only the new
            // piece can cover them.
            while (set.Count >= 2)
            {
                var slice = new RecordPiece();

                slice.Start = set.Min;
                set.Remove(set.Min);

                slice.End = set.Min;

                if (record.Include(slice.Start) == false)
                    continue;

                slice.Priority = record.Priority;

                yield return slice;
            }
        }

        private void TrySplice(LinkedListNode<RecordPiece> left, LinkedListNode<RecordPiece> right)
        {
            // Joins when left ends at or after right's start and both have equal priority; the
            // joined piece takes right's End.
            if (left == null || right == null ||
                left.Value.End < right.Value.Start ||
                left.Value.Priority != right.Value.Priority)
                return;

            left.Value.End = right.Value.End;
            list.Remove(right);
        }

        /// <summary>
        /// Removes and returns, in order, the nodes strictly between left and right; a null left
        /// means from the head and a null right means to the tail.
        /// </summary>
        private ICollection<RecordPiece> CutBetween(LinkedListNode<RecordPiece> left, LinkedListNode<RecordPiece> right)
        {
            var result = new List<RecordPiece>();
            if (left == null)
            {
                while (list.First != null && list.First != right)
                {
                    result.Add(list.First.Value);
                    list.Remove(list.First);
                }
                return result;
            }
            while (left.Next != null && left.Next != right)
            {
                result.Add(left.Next.Value);
                list.Remove(left.Next);
            }
            return result;
        }

        // определяет соседей, между которыми будем искать дырку - новый отрезок
        private static Tuple<LinkedListNode<RecordPiece>, LinkedListNode<RecordPiece>> FindNeighbours(LinkedListNode<RecordPiece> startNode, RecordPiece record)
        {
            // left becomes the last piece wholly before record and right the first wholly after.
            // Pieces that only touch record at an edge count as neighbours, so they survive the
            // cut and are later joined by TrySplice.
            LinkedListNode<RecordPiece> left = null;
            LinkedListNode<RecordPiece> right = null;

            for (var current = startNode; current != null; current = current.Next)
            {
                var item = current.Value;

                // пропускаем левый не задевающий интервал
                if (item.End <= record.Start)
                {
                    left = current;
                    continue;
                }

                // пропускаем правый не задевающий интервал
                if (item.Start >= record.End)
                {
                    right = current;
                    break;
                }
            }
            return Tuple.Create(left, right);
        }

    }
}
