/*
 * Edits one camera's rectangular privacy zone through its video cell. начатьРедактирование binds
 * the zone, shows it in the matching cell and puts a clear button on the command panel. A click
 * sets an anchor snapped to an 8-unit grid, and a left-button drag builds a rectangle from that
 * anchor to the current snapped point and displays it. сохранитьРедактирование writes the
 * rectangle back, or clears the zone when the rectangle is empty. закончитьРедактирование releases
 * the cell and removes the button.
 */
using System;
using System.Windows.Forms;

namespace ВидеоКлиент.Логика
{
	using System.Drawing;
	using vi;
	using Cells;
	using Imp;
	using Domination.Drawing;
	using utils;

	/// <summary>
	/// privacyZone being null means no edit is in progress. The clear button exists only while it
	/// is non-null.
	/// </summary>
	public class МеханизмРедактированияPrivacyZone
	{
		ILogSystem				logSystem;
		IТаймер					секундныйТаймер;
		VideoPanelsManager		videoPanelsManager;
		ПанельКомманд			панельКомманд;

		TVideoCell				редактируемаяЯчейка;

		/// <summary>
		/// Grid step for zone corners. For example, 13/8 = 1.625 rounds to 2, giving 16. Math.Round
		/// sends midpoints to even, so 20/8 = 2.5 also gives 16.
		/// </summary>
		const int минимальныйБлок = 8;

		Imp.PrivacyZone			privacyZone;
		public Imp.Видеовход Камера
		{
			get
			{
				return privacyZone == null ? null : privacyZone.Камера;
			}
		}

		Button		button_Clear;

		Rectangle	newPrivacyZoneRectangle;
		bool		newPrivacyZoneRectangleValid;

		public МеханизмРедактированияPrivacyZone(VideoPanelsManager videoPanelsManager, ПанельКомманд панельКомманд, ILogSystem logSystem, IТаймер секундныйТаймер)
		{
			this.logSystem = logSystem;
			this.секундныйТаймер = секундныйТаймер;
			this.videoPanelsManager = videoPanelsManager;
			this.панельКомманд = панельКомманд;
		}


		public void начатьРедактирование(Imp.PrivacyZone privacyZone)
		{
			// Starting any session, even for the same zone, discards an unsaved drag rectangle.
			newPrivacyZoneRectangleValid = false;

			if ( this.privacyZone == null)
			{
				this.privacyZone = privacyZone;
				показатьКнопкиУправления();
			}
			else if (this.privacyZone == privacyZone)
			{
                // тот же privacyzone  - ничего не делаем
				return;
			}
			else
			{
				// Switching zones clears the previous cell's display first. The existing button is
				// kept, and only its enabled state is refreshed.
				освободитьЯчейки();
				this.privacyZone = privacyZone;
				обновитьСостояниеКнопок();
			}

			// The cell is null when the camera is not shown. The zone still stays bound for
			// editing.
			редактируемаяЯчейка = Imp.Helpers.найтиСоответствующуюЯчейку(privacyZone.Камера,videoPanelsManager as Cells.VideoPanelsManager) as Cells.TVideoCell;
			if (редактируемаяЯчейка != null)
			{
				Rectangle area = privacyZone.PrivacyRectangle;
				редактируемаяЯчейка.PrivacyZone = area;
				редактируемаяЯчейка.ShowPrivacyZone( true );
			}
		}

		void освободитьЯчейки()
		{
			if (редактируемаяЯчейка != null)
			{
				редактируемаяЯчейка.ClearPrivacyRectangle();
				редактируемаяЯчейка.ShowPrivacyZone( false );
				редактируемаяЯчейка = null;
			}
		}

		public void закончитьРедактирование()
		{
			освободитьЯчейки();

			// The button is hidden only when a zone was bound, since it is created only in that
			// case.
			if (privacyZone == null)
				return;

			скрытьКнопкиУправления();
			privacyZone = null;
			newPrivacyZoneRectangleValid = false;
		}

		public bool обработатьКлик( AbsoluteCoords mouseAbsoluteCoords )
		{
			Cells.TVideoCell ячейка;

			// clickPoint is overwritten even if the camera check below then fails.
			if (!получитьЯчейкуИОтносительныеКоординатыВНей(mouseAbsoluteCoords, out clickPoint, out ячейка))
				return false;

			// меняем координаты относительные в координаты блоков.
			clickPoint.X = (int)Math.Round(clickPoint.X / (float)минимальныйБлок) * минимальныйБлок;
			clickPoint.Y = (int)Math.Round(clickPoint.Y / (float)минимальныйБлок) * минимальныйБлок;

			// Only the cell showing the zone's camera accepts the click; any other cell returns
			// false.
			if (privacyZone.Камера == ячейка.Tag as Imp.Видеовход)
			{
				ячейка.PrivacyZone = new Rectangle(clickPoint, Size.Empty);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Старая точка, с которой начали drag
		/// </summary>
		Point clickPoint;

		bool получитьЯчейкуИОтносительныеКоординатыВНей( AbsoluteCoords mouseAbsoluteCoords, out Point относительныеКоординаты, out Cells.TVideoCell ячейка)
		{
			ячейка = videoPanelsManager.GetCellByCoords( mouseAbsoluteCoords ) as Cells.TVideoCell;
			if (ячейка == null)
			{
				относительныеКоординаты = Point.Empty;
				return false;
			}
			// The width and height of TVideoPanel.PrivacyZoneRect are passed as the extent for the
			// relative coordinates.
			относительныеКоординаты = ячейка.получитьОтносительныеКоординаты(mouseAbsoluteCoords, Cells.TVideoPanel.PrivacyZoneRect.Width, Cells.TVideoPanel.PrivacyZoneRect.Height);
			return true;
		}

		public bool OnVideoPanelMouseMove( Control control, MouseEventArgs e )
		{
			if (e.Button != MouseButtons.Left)	// т.к. изменение зоны только при зажатой левой кнопке
				return false;

			Point относительныеКоординаты;
			Cells.TVideoCell ячейка;
			if (!получитьЯчейкуИОтносительныеКоординатыВНей( AbsoluteCoords.CreateFromArgs(control.PointToScreen, e),  out относительныеКоординаты, out ячейка))
				return false;

			if (privacyZone.Камера == ячейка.Tag as Imp.Видеовход)
			{
				// The current point is snapped exactly like the anchor, so both corners lie on the
				// 8-unit grid.
				newPrivacyZoneRectangle = Imp.Helpers.ValidRectangle_FromLTRB(clickPoint.X, clickPoint.Y, (int)Math.Round(относительныеКоординаты.X / (float)минимальныйБлок) * минимальныйБлок, (int)Math.Round(относительныеКоординаты.Y / (float)минимальныйБлок) * минимальныйБлок);

				ячейка.PrivacyZone = newPrivacyZoneRectangle;
				// Marks that there is a rectangle for сохранитьРедактирование to write.
				newPrivacyZoneRectangleValid = true;
				return true;
			}

			return false;
		}

		public void сохранитьРедактирование()
		{
			if (newPrivacyZoneRectangleValid)
			{
				// A drag that stays within one grid step gives zero size. For example, from 16 to
				// 19: 19/8 = 2.375 rounds to 16. Such a rectangle clears the zone instead of being
				// saved.
				if (newPrivacyZoneRectangle.Width == 0 || newPrivacyZoneRectangle.Height == 0)
				{
					privacyZone.Clear();
					return;
				}

				privacyZone.PrivacyRectangle = newPrivacyZoneRectangle;
			}
		}

		void показатьКнопкиУправления()
		{
			// A new button is made on each show and disposed in скрытьКнопкиУправления.
			button_Clear = new Button();
			button_Clear.Text = "Очистить";
			button_Clear.Click += button_Clear_Click;
			button_Clear.ForeColor = Color.Blue;
			обновитьСостояниеКнопок();
			панельКомманд.Показать( button_Clear );
		}

		void обновитьСостояниеКнопок()
		{
			// The button is enabled only when the zone has a camera whose МожемНастраивать is
			// true.
			if ( privacyZone == null || privacyZone.Камера == null || !privacyZone.Камера.МожемНастраивать )
				button_Clear.Enabled = false;
			else
				button_Clear.Enabled = true;
		}

		void скрытьКнопкиУправления()
		{
			панельКомманд.Убрать();
			button_Clear.Dispose();
		}

		void button_Clear_Click(object sender, EventArgs e)
		{
			// Clears the zone at once, without waiting for a save. It also drops the pending
			// rectangle so a later save cannot write it back.
			privacyZone.Clear();
			newPrivacyZoneRectangleValid = false;
			if (редактируемаяЯчейка != null)
				редактируемаяЯчейка.ClearPrivacyRectangle();
		}
	}
}
