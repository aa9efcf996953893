using System.Windows.Forms;

namespace Alrelin.AppFramework.BaseControls
{
	/// <summary>
	/// The DataGrid the car lists show their rows in; ColumnHeaderVisible shows or hides its column headers.
	/// </summary>
	public class ParedDataGrid : DataGrid
	{
		public bool ColumnHeaderVisible
		{
			get { return ColumnHeadersVisible; }
			set { ColumnHeadersVisible = value; }
		}
	}
}
