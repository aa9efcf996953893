using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs.События
{
	/// <summary>
	/// Choice of detector zones: one check box a zone (by its name); the chosen zones are the bits
	/// of Зоны (bit i = zone i).
	/// </summary>
	public class ВыборЗонДетектораДиалог : CheckedListBox
	{
		private readonly IНазванияЗонДетектора названияЗонДетектора;
		private bool установка;

		/// <summary>The user checked or unchecked a zone.</summary>
		public event ВыбраныЗоныHandler ЗоныИзменены;

		public ВыборЗонДетектораДиалог(IНазванияЗонДетектора названияЗонДетектора)
		{
			this.названияЗонДетектора = названияЗонДетектора;
			CheckOnClick = true;
			IntegralHeight = false;
			for (int i = 0; i < названияЗонДетектора.Count && i < 32; i++)
				Items.Add(названияЗонДетектора[i]);
			Height = (Items.Count < 1 ? 1 : Items.Count) * ItemHeight + 4;
		}

		public IНазванияЗонДетектора НазванияЗонДетектора
		{
			get { return названияЗонДетектора; }
		}

		public uint Зоны
		{
			get
			{
				uint зоны = 0;
				foreach (int i in CheckedIndices)
					зоны |= 1u << i;
				return зоны;
			}
			set
			{
				установка = true;
				for (int i = 0; i < Items.Count; i++)
					SetItemChecked(i, (value & (1u << i)) != 0);
				установка = false;
			}
		}

		protected override void OnItemCheck(ItemCheckEventArgs ice)
		{
			base.OnItemCheck(ice);
			if (установка || ЗоныИзменены == null)
				return;
			// ItemCheck comes before the box changes: the new state is taken from the event.
			uint бит = 1u << ice.Index;
			uint зоны = ice.NewValue == CheckState.Checked ? Зоны | бит : Зоны & ~бит;
			ЗоныИзменены(this, зоны);
		}
	}
}
