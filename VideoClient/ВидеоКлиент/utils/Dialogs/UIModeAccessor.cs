/*
 * Exposes the AXIS PTZ dialog's user settings, stored in a vi.TProject, through
 * AXIS_PTZ_Dialog.IUIModeAccessor. Every getter reads a fresh settings object from the project.
 * Every setter reads that object, changes one field and writes the whole object back with
 * SetПользовательскиеУстановки. PanelVisible and SplitPosition share one stored integer: its
 * magnitude is the split position and its sign is the visibility.
 */
using System;

namespace ВидеоКлиент.utils.Dialogs
{
	public class UIModeAccessor : AXIS_PTZ_Dialog.IUIModeAccessor
	{
		private vi.TProject project;

		public UIModeAccessor(vi.TProject project)
		{
			this.project = project;
		}

		#region IUIModeAccessor Members

		public System.Drawing.Rectangle DialogBounds
		{
			get
			{
				vi.ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
				return установки.AXIS_PTZ_DialogBounds;
			}
			set
			{
				vi.ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
				установки.AXIS_PTZ_DialogBounds = value;
				project.SetПользовательскиеУстановки(установки);
			}
		}

		public bool UIModeIsRelative
		{
			get
			{
				vi.ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
				return установки.AXIS_PTZ_IsRelative;
			}
			set
			{
				vi.ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
				установки.AXIS_PTZ_IsRelative = value;
				project.SetПользовательскиеУстановки(установки);
			}
		}

		public bool PanelVisible
		{
			get
			{
				vi.ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
				// A stored 0 reads as hidden, and so does a stored -120, whose SplitPosition is
				// still 120.
				return установки.AXIS_PTZ_SplitPosition > 0;
			}
			set
			{
				vi.ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
				// Only the sign changes: a stored -120 set to true becomes 120. A stored 0 stays
				// 0, so the panel keeps reading as hidden even after it is set to true.
				int SplitPosition = Math.Abs(установки.AXIS_PTZ_SplitPosition);
				установки.AXIS_PTZ_SplitPosition = value ? SplitPosition : -SplitPosition;
				project.SetПользовательскиеУстановки(установки);
			}
		}

		public int SplitPosition
		{
			get
			{
				vi.ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
				return Math.Abs(установки.AXIS_PTZ_SplitPosition);
			}
			set
			{
				vi.ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
				// The current sign is read first so that moving the split keeps visibility: value
				// -50 stores 50 when visible and -50 when hidden. Setting 0 stores 0, which then
				// reads as hidden.
				bool visible = установки.AXIS_PTZ_SplitPosition > 0;
				int SplitPosition = Math.Abs(value);
				установки.AXIS_PTZ_SplitPosition = visible ? SplitPosition : -SplitPosition;
				project.SetПользовательскиеУстановки(установки);
			}
		}

		#endregion
	}
}
