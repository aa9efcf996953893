/*
 * Keeps process-wide lists of marks, colours and per-mark models in one shared instance, with
 * every read and write under a single lock. The Add methods skip null, empty and duplicate values.
 * The Get methods return a new array, or null when nothing has been added, so callers must handle
 * null rather than an empty array. ClearLists empties all three.
 */
using System.Collections.Generic;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// Marks, models and colours typed in the owner editors that are not in the database yet, so
    /// the drop-downs offer them until the owners are saved (ClearLists).
    /// </summary>
    public class DBPreHelper
    {
        private static readonly DBPreHelper _instance = new DBPreHelper();

        public static DBPreHelper Instance
        {
            get { return _instance; }
        }

        private readonly List<string> _marks = new List<string>();
        private readonly List<string> _colors = new List<string>();
        private readonly Dictionary<string, List<string>> _models = new Dictionary<string, List<string>>();
        private readonly object _sync = new object();

        private static string[] ToArray(List<string> l)
        {
            // The copy is made inside the caller's lock, so the returned array can be used without
            // holding it.
            return l == null || l.Count == 0 ? null : l.ToArray();
        }

        private static void Add(List<string> l, string value)
        {
            // Duplicates are found with case-sensitive string equality, so "Audi" and "audi" are
            // both kept.
            if (!string.IsNullOrEmpty(value) && !l.Contains(value))
                l.Add(value);
        }

        public string[] GetMark()
        {
            lock (_sync) return ToArray(_marks);
        }

        public void AddMark(string mark)
        {
            lock (_sync) Add(_marks, mark);
        }

        public string[] GetColors()
        {
            lock (_sync) return ToArray(_colors);
        }

        public void AddColor(string color)
        {
            lock (_sync) Add(_colors, color);
        }

        public string[] GetModel(string mark)
        {
            List<string> l;
            // A null mark is looked up as the empty string, matching AddModel, so models added
            // with no mark come back for both null and "".
            lock (_sync) return ToArray(_models.TryGetValue(mark ?? string.Empty, out l) ? l : null);
        }

        public void AddModel(string model, string mark)
        {
            lock (_sync)
            {
                List<string> l;
                if (!_models.TryGetValue(mark ?? string.Empty, out l))
                    _models[mark ?? string.Empty] = l = new List<string>();
                Add(l, model);
            }
        }

        public void ClearLists()
        {
            lock (_sync)
            {
                // Clears all three under one lock, so no reader sees a partly cleared state.
                _marks.Clear();
                _colors.Clear();
                _models.Clear();
            }
        }
    }
}
