/*
 * Fills a panel with up to three command controls. Показать docks them side by side and gives each
 * an equal share of the width, which is recomputed on every resize. Убрать detaches the resize
 * handler, hides the panel and removes the controls.
 */
using System;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
public class ПанельКомманд
{
    private Panel панель;

	public ПанельКомманд(Panel панель)
	{
		this.панель = панель;
	}

	public void Убрать()
	{
		панель.Resize -= панель_Resize;

		панель.Visible = false;
		панель.Controls.Clear();
	}

	/// <summary>
	/// With three controls the docking is Left, Fill, Right. The Fill control is moved to z-index 0
	/// so that it is docked last and takes only the space left between the side controls.
	/// </summary>
	public void Показать(params Control[] list)
	{
		int index = 0;
		foreach (Control control in list)
		{
			control.Dock = выбратьDockStyle(index, list.Length);
			панель.Controls.Add(control);
			if(control.Dock == DockStyle.Fill)
				панель.Controls.SetChildIndex(control, 0);

			index ++;
		}

		панель.Resize += панель_Resize;
		панель.Visible = true;

		// Applies the equal widths at once instead of waiting for the first resize.
		панель_Resize(панель, EventArgs.Empty);
	}

	private DockStyle выбратьDockStyle(int controlIndex, int count)
	{
		// One control fills the panel, two split left and right, and four or more get
		// DockStyle.None.
		if (count == 1)
			return DockStyle.Fill;
		if (count == 2)
			return controlIndex == 0 ? DockStyle.Left : DockStyle.Right;
		if (count == 3)
		{
			if (controlIndex == 0)
				return DockStyle.Left;
			if (controlIndex == 1)
				return DockStyle.Fill;
			if (controlIndex == 2)
				return DockStyle.Right;
		}

		return DockStyle.None;
	}

	private void панель_Resize(object sender, EventArgs e)
	{
		if (панель.Controls.Count <= 0)
			return;

		// Integer division: a 301-pixel panel with three controls gives 100 each, leaving 1 pixel
		// unassigned.
		int width = панель.Width / панель.Controls.Count;
		foreach (Control control in панель.Controls)
			control.Width = width;
	}

}
}
