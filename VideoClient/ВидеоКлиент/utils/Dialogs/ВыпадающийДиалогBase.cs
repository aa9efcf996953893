/*
 * Base for drop-down forms that close as soon as they lose activation and open with their right
 * edge at a given point. show sizes the form with the overridable calcSize, which by default keeps
 * the current size, and repeats calcSize if showing changed the size.
 */
namespace ВидеоКлиент.utils.Dialogs;

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

public class ВыпадающийДиалогBase : System.Windows.Forms.Form
{
	protected System.ComponentModel.Container components = null;

	protected override void OnDeactivate (EventArgs e)
	{
		base.OnDeactivate (e);
		Close();
	}
	protected override void Dispose( bool disposing )
	{
		if( disposing )
			if (components != null) 
				components.Dispose();
		base.Dispose( disposing );
	}
	

	bool sizeWasChanged;
	public void show (Point location, int column_width)
	{
		Size = calcSize (column_width);
		Location = new Point (location.X - Width, location.Y);

		int offset; //сдвиг влево
		// E.g. width 200 at X 150 gives offset 50: the form narrows to 150 and sits at X 0.
		offset = Width - location.X; //отколько будет превышение

		if (offset > 0)
		{
			Width -= offset;
			Location = new Point (0, Location.Y);
		}

		sizeWasChanged = false;
		SizeChanged += new System.EventHandler(ViewList_SizeChanged);
		Show ();
		SizeChanged -= new System.EventHandler(ViewList_SizeChanged);

		//после открытия диалога
		if (sizeWasChanged)
			Size = calcSize (column_width);

	}

	protected virtual Size calcSize (int column_width)
	{
		return Size;
	}

	private void ViewList_SizeChanged(object sender, System.EventArgs e)
	{
		sizeWasChanged = true;
	}
}
