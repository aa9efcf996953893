using System;
using System.Windows.Forms;

namespace Alrelin.Auto.Controls.OptionControls
{
	/// <summary>
	/// A page of the options: it loads its parameters when it is first shown and saves them on AcceptChanges
	/// (a page that was never loaded saves nothing).
	/// </summary>
	public abstract class OptionsControlBase : UserControl
	{
		protected bool _base_alreadyLoad;

		public abstract void AcceptChanges();

		protected abstract void LoadParams();

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!_base_alreadyLoad && !DesignMode)
			{
				LoadParams();
				_base_alreadyLoad = true;
			}
		}
	}
}
