using System.Windows.Forms;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент
{
	/// <summary>
	/// The object inspector (tree of objects and their property panel) as the editors and dialogs
	/// see it: they get it as a service of the property grid or of the list they fill.
	/// </summary>
	public interface IObjectsInspector
	{
		/// <summary>Images of the tree's objects.</summary>
		ImageList ImageList { get; }

		/// <summary>The object selected in the tree.</summary>
		IОбъектВДереве ВыбранныйОбъект { get; }

		bool НоваяСтратегияПеретаскивания { get; set; }

		/// <summary>The row selected in the property panel.</summary>
		GridItem SelectedGridItem { get; }

		/// <summary>Selects the named property in the property panel.</summary>
		void показатьСвойство(string properyName);

		/// <summary>Selects in the tree the object that the marker names.</summary>
		void ПоказатьЭлементВДереве(МаркерИсточника маркер);
	}
}
