/*
 * Keeps control2's width as a percentage of the parent's width, stored and read through the
 * delegates passed to Init, which must run before any resize or splitter move calls them. Splitter
 * moves save a new percentage, parent resizes reapply the saved one, and Toggle collapses or
 * restores control2. Clear detaches both handlers.
 */
using System;
using System.Windows.Forms;

namespace ВидеоКлиент.UI
{
	/// <summary>
	/// ChangeLogic для markPanel, tabUC для PlayBackForm
	/// </summary>
	public class ControlSizeChangeLogic
	{
		readonly Control parentControl;
		readonly Control control2;
		readonly Splitter splitter;

		/// <summary>
		/// The stored percentage is negative while control2 is collapsed; its magnitude keeps the
		/// size to restore.
		/// </summary>
		Func<int> getSplitterRelativePosition;
		Action<int> setSplitterRelativePosition;

		public ControlSizeChangeLogic(Control parentControl, Control control2, Splitter splitter)
		{
			this.parentControl = parentControl;
			this.control2 = control2;
			this.splitter = splitter;
			splitter.MinSize = 0;
			parentControl.Resize += ParentControlOnResize;
			splitter.SplitterMoved += SplitterOnSplitterMoved;
		}

		public void Init(Func<int> getSplitterPos, Action<int> setSplitterPos)
		{
			this.getSplitterRelativePosition = getSplitterPos;
			this.setSplitterRelativePosition = setSplitterPos;
			SetControlsSize(getSplitterRelativePosition());
		}

		/// <summary>
		/// Call it when control being disposed
		/// </summary>
		public void Clear()
		{
			parentControl.Resize -= ParentControlOnResize;
			splitter.SplitterMoved -= SplitterOnSplitterMoved;
		}

		void SplitterOnSplitterMoved(object sender, SplitterEventArgs splitterEventArgs)
		{
			int pw = parentControl.Size.Width;
			// For example, control2 at 196 plus a 4-pixel splitter in an 800-pixel parent gives
			// 25.
			int relativePosition = ((control2.Width + splitter.Width) * 100) / pw;
			bool changeSize = false;
			// Positions within 3 percent of either edge snap to 100 or 0 and resize the control at
			// once.
			if (relativePosition >= 97)
			{
				relativePosition = 100;
				changeSize = true;
			}
			else if (relativePosition <= 3)
			{
				relativePosition = 0;
				changeSize = true;
			}

			if (changeSize)
			{
				SetControlsSize(relativePosition);
			}
			setSplitterRelativePosition(relativePosition);
		}

		//Устанавливает размер для control2, используя
		//splitterRelativePosition.
		void SetControlsSize(int splitterRelativePosition)
		{
			if (splitterRelativePosition < 0)
			{
				control2.Width = 0;
				return;
			}

			int pw = parentControl.Size.Width;
			// For example, 25 percent of 800 minus a 4-pixel splitter gives a width of 196.
			control2.Width = (pw * splitterRelativePosition) / 100 - splitter.Width;
		}

		void ParentControlOnResize(object sender, EventArgs eventArgs)
		{
			SetControlsSize(getSplitterRelativePosition());
		}

		public void SetSplitter(int position)
		{
			splitter.SplitPosition = position;
		}

		public void Toggle()
		{
			// For example, 30 toggles to -30 (collapsed) and back to 30, while 0 opens to 10.
			int size = -getSplitterRelativePosition();
			if (size == 0)
			{
				size = 10;
			}
			setSplitterRelativePosition(size);
			SetControlsSize(size);
		}
	}
}
