/*
 * ViewName splits a separator-delimited full name into a parent Path and a last segment Name, and
 * compares only by FullName. ВидType describes a view: its panel layouts, CellType cells, filters,
 * sound, icon, hotkey, hold time, load limit, and whether it is real-time or archive. ВидType's
 * equality, hashing and ordering all use the view's full name. Static helpers map a grid type and
 * size to an icon index and a cell count, and числоЯчеек sums the cell count over all panels.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using Domination.Net;
using Domination.VideoOutput;
using Cells;

namespace vi {
	public struct ViewName {
		/// <summary>
		/// This is the platform's directory separator ('\' on Windows), so view names are split
		/// like file paths.
		/// </summary>
		public static readonly char Separator = System.IO.Path.DirectorySeparatorChar;

		public string Path { get; private set; }
		public string FullName { get; private set; }
		public string Name { get; private set; }

		public bool IsEmpty {
			get { return FullName == String.Empty; }
		}
		public bool HasParent {
			get { return Path != String.Empty; }
		}

		public ViewName(string fullName) : this() {
			// A null or empty name sets all three parts to String.Empty, which makes IsEmpty true.
			if (string.IsNullOrEmpty(fullName)) {
				Name = Path = FullName = String.Empty;
				return;
			}

			FullName = fullName;

			// For example, "a\b\c" gives Path "a\b" and Name "c". A name without a separator, or
			// one whose only separator is at index 0 such as "\c", gives an empty Path and Name
			// "c".
			var separatorIndex = fullName.LastIndexOf(Separator);
			Name = fullName.Substring(separatorIndex + 1);
			Path = separatorIndex > 0 ? fullName.Substring(0, separatorIndex) : String.Empty;
		}

		public override string ToString() {
			return FullName;
		}

		public override int GetHashCode() {
			return FullName.GetHashCode();
		}

		public override bool Equals(object obj) {
			if (!(obj is ViewName))
				return false;
			var v = (ViewName)obj;
			// The comparison is ordinal and case-sensitive; GetHashCode uses the same FullName, so
			// the two stay consistent.
			return FullName.Equals(v.FullName);
		}

		public static bool operator == (ViewName viewName1, ViewName viewName2) {
			return viewName1.Equals(viewName2);
		}

		public static bool operator != (ViewName viewName1, ViewName viewName2) {
			return !(viewName1 == viewName2);
		}

		public static implicit operator string(ViewName viewName) {
			return viewName.FullName;
		}
	}

	/// <summary>
	/// Вид
	/// </summary>
	public class ВидType : IComparable {
		/// <summary>
		/// Empty has an empty name, so Виртуальный is true, and a one-element Panels array left at
		/// its default. Пустой is a named-empty 1x1 Simple real-time view.
		/// </summary>
		public static readonly ВидType Empty = new ВидType(String.Empty);
		public static readonly ВидType Пустой = new ВидType(GridType.Simple, "", true, 1, 1);

		public const int MinHoldTime = 2;  // in seconds
		public ViewName имя;
		public PanelConfiguration[]	Panels;
		public bool вРеальномВремени;
		public bool Autoplay;

		public List<CellType> Cells = new List<CellType>();

		/// <summary>
		/// The filter list is created only on the first access to Filters.Value.
		/// </summary>
		public Lazy<List<Tuple<МаркерИсточника, int>>> Filters = new Lazy<List<Tuple<МаркерИсточника, int>>>();

		public Tuple<Host, int> Sound { get; set; }

		public string IconName = String.Empty;
		public int ImageIndex = -1;
		public string Символ = String.Empty;
		public Keys горячаяКлавиша;
		private int maxНагрузка = 80;
		private int времяУдержания = 0;

		public string ПутьЭкспорта = String.Empty;

		public bool Виртуальный { get {return имя.IsEmpty;} }
		public int ВремяУдержания { get { return времяУдержания; } set { времяУдержания = value; } }
		public int MaxНагрузка { get { return maxНагрузка; } set { maxНагрузка = value; } }

		public string	тип {
			get { return типВида(вРеальномВремени); }
			set {
				// Only the string "real" selects real time; any other string, such as "arch",
				// selects archive.
				вРеальномВремени = (value.CompareTo("real")==0);
			}
		}

		/// <summary>
		/// For example, a Simple 2x3 panel plus a Plus7 panel gives 6 + 7 = 13 cells.
		/// </summary>
		public int числоЯчеек { get { return Panels.Sum(cfg => числоЯчеекВВиде(cfg.Type, cfg.Rows, cfg.Columns)); } }

		public ВидType(string имя) {
			this.имя = new ViewName(имя);
			this.ImageIndex = -1;
			Panels = new PanelConfiguration[1];
		}

		public ВидType(GridType типПанели, string имя, bool вРеальномВремени, int строк, int колонок) {
			Panels = new PanelConfiguration[] { new PanelConfiguration { Type = типПанели, Rows = строк, Columns = колонок } };
			this.имя = new ViewName(имя);
            this.вРеальномВремени = вРеальномВремени;
			this.ImageIndex = -1;
		}
		public ВидType(GridType типПанели, string имя, bool вРеальномВремени, int строк, int колонок, int imageIndex)
			: this(типПанели, имя, вРеальномВремени, строк, колонок) {
				this.ImageIndex = imageIndex;
			}
		public ВидType(GridType типПанели, string имя, bool вРеальномВремени, int строк, int колонок, string символ)
			: this(типПанели, имя, вРеальномВремени, строк, колонок) {
				this.Символ = символ;
			}

        public ВидType(string viewName, bool isReal, IEnumerable<PanelConfiguration> panels) {
			имя = new ViewName(viewName);
			вРеальномВремени = isReal;
			ImageIndex = -1;
			// An empty sequence still leaves one default panel slot, the same as the name-only
			// constructor.
			Panels = panels.Any() ? panels.ToArray() : new PanelConfiguration[1];
		}

		public override string ToString() {
			return имя.Name;
		}

		public int CompareTo(object obj) {
			if (obj is ВидType) {
				return String.Compare(this.имя.FullName, ((ВидType)obj).имя.FullName, StringComparison.Ordinal);
			}
			else {
				// Any object that is not a view, including null, makes this view compare as
				// greater.
				return 1;
			}
		}

		public ВидType Сlone() {
			// This is a shallow copy: the clone shares the Cells list, the Panels array and the
			// Filters instance with the original.
			return (ВидType)this.MemberwiseClone();
		}
		public static int подобратьImageIndex(GridType тип, int строк, int колонок) {
			switch (тип) {
			case GridType.Pip1:
				return 2;
			case GridType.Pip2:
				return 3;
			case GridType.Plus7:
				return 6;
			case GridType.Plus10:
				return 7;
			case GridType.Plus13:
				return 8;
			case GridType.Simple:
				// Simple grids are chosen by their larger side: 1 gives 0, 2 gives 1 and 3 gives
				// 4. Larger grids, such as 2x4, and any unlisted type fall through to 5.
				if (Math.Max(строк, колонок) == 1) return 0;
				else if (Math.Max(строк, колонок) == 2) return 1;
				else if (Math.Max(строк, колонок) == 3) return 4;
				break;
			}
			return 5;
		}
		public static string типВида(bool isReal) {
			return (isReal) ? "real" : "arch";
		}
		public static int числоЯчеекВВиде(GridType тип,int строк,int колонок)
		{
			switch (тип)
			{
			case GridType.Simple:
				// Only Simple uses rows and columns; the other layouts have fixed counts, and
				// unknown types count as 0.
				return строк * колонок;
			case GridType.Pip1:
				return 6;
			case GridType.Pip2:
				return 8;
			case GridType.Plus7:
				return 7;
			case GridType.Plus10:
				return 10;
			case GridType.Plus13:
				return 13;
			default:
				return 0;
			}
		}

		public static bool operator == (ВидType view1, ВидType view2) {
			// Two null references or the same instance are equal. If only one side is null, they
			// are not equal. Otherwise the ViewName operator compares full names.
			if (ReferenceEquals(view1, view2)) {
				return true;
			}
			if ((object)view1 == null || (object)view2 == null) {
				return false;
			}
			return view1.имя == view2.имя;
		}

		public static bool operator != (ВидType view1, ВидType view2) {
			return !(view1 == view2);
		}

		public override bool Equals(object obj) {
			return this == (obj as ВидType);
		}

		public override int GetHashCode() {
			return имя.GetHashCode();
		}
	}

}
