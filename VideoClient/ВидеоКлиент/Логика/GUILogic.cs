/*
 * Sizes the object inspector (by width) and the event log (by height) on the main form. Each panel
 * is sized either as a proportion of the form, stored in the user settings in thousandths, or as
 * whatever space remains once the video panel is fitted to a chosen aspect ratio. Process is the
 * single entry point, reached from splitter drags, visibility toggles, the two keep-ratio
 * checkboxes and the ratio context menu. For each panel it picks the mode, computes pixels, clamps
 * to a minimum and decides visibility. In aspect-ratio mode the resulting size is written back to
 * the settings as a proportion, and the click handlers save the settings to the project after
 * processing.
 */
using System;
using System.Linq;
using vi;
using System.Windows.Forms;
using Cells;
using System.Drawing;
using ВидеоКлиент.utils;
using commonUtils;

namespace ВидеоКлиент.Логика
{
	public class GUILogic
	{
		/// <summary>
		/// The minimum log height in pixels. It is also the threshold used by the log visibility
		/// check.
		/// </summary>
		public const int Log_MinHeight = 84;

		private readonly IУправляемаяФорма управляемаяФорма;
		private readonly Control главнаяФорма;
		private readonly Control инспектор;
		private readonly Splitter разделительРабочегоПространства;
		private readonly Control log;
		private readonly Splitter разделительНижний;
		private readonly Control panel_менюИТулбаров;
		/// <summary>
		/// Not readonly, because it can be replaced through VideoPanel.
		/// </summary>
		private IVideoPanelControl videoPanel;

		private readonly Control ползунок;

		private readonly TProject project;
		private readonly IViewManager менеджерВидов;

		private readonly CheckBox button_KeepRatioInspector;
		private readonly CheckBox button_KeepRatioLog;

		public GUILogic(IУправляемаяФорма управляемаяФорма,
			Control главнаяФорма, Control инспектор, Splitter разделительРабочегоПространства,
			Control log, Splitter разделительНижний, Control panel_менюИТулбаров,
			IVideoPanelControl videoPanel, Control ползунок,
			TProject project, IViewManager менеджерВидов,
			CheckBox button_KeepRatioInspector, CheckBox button_KeepRatioLog)
		{
			this.управляемаяФорма = управляемаяФорма;
			this.главнаяФорма = главнаяФорма;
			this.инспектор = инспектор;
			this.разделительРабочегоПространства = разделительРабочегоПространства;
			this.log = log;
			this.разделительНижний = разделительНижний;
			this.panel_менюИТулбаров = panel_менюИТулбаров;
			this.videoPanel = videoPanel;
			this.ползунок = ползунок;
			this.project = project;
			this.менеджерВидов = менеджерВидов;

			this.button_KeepRatioInspector = button_KeepRatioInspector;
			this.button_KeepRatioLog = button_KeepRatioLog;

			button_KeepRatioLog.Click += button_KeepRatioLog_Click;
			button_KeepRatioInspector.Click += button_KeepRatioInspector_Click;

			button_KeepRatioLog.MouseDown += button_KeepRatio_MouseDown;
			button_KeepRatioInspector.MouseDown += button_KeepRatio_MouseDown;

			// Brings the checkbox states and captions into line with the saved settings at
			// construction.
			updateButtonsKeepRatio(project.GetПользовательскиеУстановки());
		}

		public IVideoPanelControl VideoPanel
		{
			set { videoPanel = value; }
		}

		/// <summary>
		/// Inspector proportions are stored per value of this flag. When the flag is false, the log
		/// height calculation also subtracts the slider.
		/// </summary>
		bool вид_вРеальномВремени
		{
			get { return менеджерВидов.Вид.вРеальномВремени; }
		}

		public void Process()
		{
			Process(project.GetПользовательскиеУстановки());
		}

		public void Process(ПользовательскиеУстановкиType установки)
		{
			// Nothing is resized while the form is minimized.
			if (управляемаяФорма.WindowState == FormWindowState.Minimized)
			{ return; }

			// In the last branch, inspector proportional with log proportional or not, the
			// inspector stays proportional and the log follows the aspect ratio. In the middle
			// branch the log is sized first, so the video panel height read for the inspector
			// width is taken after the log has been resized.
			if (установки.ИспользоватьПропорциональныеРазмерыИнспектора && установки.ИспользоватьПропорциональныеРазмерыЛога)
			{
				изменитьИнспекторСогласноПропорцииКглавнойФорме(установки);
				изменитьЛогСогласноПропорцииКглавнойФорме(установки);
			}
			else if (!установки.ИспользоватьПропорциональныеРазмерыИнспектора && установки.ИспользоватьПропорциональныеРазмерыЛога)
			{
				изменитьЛогСогласноПропорцииКглавнойФорме(установки);
				изменитьИнспекторСогласноОтношениюVideoPanel(установки);
			}
			else
			{
				изменитьИнспекторСогласноПропорцииКглавнойФорме(установки);
				изменитьЛогСогласноОтношениюVideoPanel(установки);
			}

			updateButtonsKeepRatio(установки);
		}

		public void разделительРабочегоПространства_SplitterMoved(ПользовательскиеУстановкиType установки)
		{
			установки.ИнспектораОбъектовВидим = true;
			// Converts the dragged pixel width to thousandths for the current view. It then
			// switches the inspector to proportional mode so the dragged size survives later
			// resizes.
			установки.setРазмерИнспектораОбъектов(
				рассчитатьОтносительнуюШиринуИнспектора(unchecked((uint)инспектор.Width)), вид_вРеальномВремени);
			установки.ИспользоватьПропорциональныеРазмерыИнспектора = true;
			Process(установки);
		}

		public void разделительНижний_SplitterMoved(ПользовательскиеУстановкиType установки)
		{
			установки.ОкноСобытийВидимо = true;
			// Does the same as the inspector handler for the log height. Only one log proportion
			// is kept, not one per view.
			установки.setРазмерОкнаСобытий(рассчитатьОтносительнуюВысотуЛога(unchecked((uint)log.Height)));
			установки.ИспользоватьПропорциональныеРазмерыЛога = true;
			Process(установки);
		}

		private int рассчитатьАбсолютнуюШиринуИнспектора(uint относительнаяШирина)
		{
			// Converts thousandths to pixels. For example, a 1200-pixel form with 250 gives 300.
			return (int)(this.главнаяФорма.Width * (Math.Abs((long)относительнаяШирина) / 1000f));
		}

		private uint рассчитатьОтносительнуюШиринуИнспектора(uint абсолютнаяШирина)
		{
			// With a zero-width form the input is returned unchanged instead of dividing by zero.
			if (this.главнаяФорма.Width == 0)
			{ return абсолютнаяШирина; }

			// Integer division, so the result truncates. For example, 300 pixels on a 1200-pixel
			// form gives 250.
			return (uint)((абсолютнаяШирина * 1000u) / this.главнаяФорма.Width);
		}

		private int рассчитатьАбсолютнуюВысотуЛога(uint относительнаяВысота)
		{
			return (int)(this.главнаяФорма.Height * (Math.Abs((long)относительнаяВысота) / 1000f));
		}

		private uint рассчитатьОтносительнуюВысотуЛога(uint абсолютнаяВысота)
		{
			if (this.главнаяФорма.Height == 0)
			{ return абсолютнаяВысота; }

			return (uint)((абсолютнаяВысота * 1000u) / this.главнаяФорма.Height);
		}

		private int рассчитатьОптимальнуюВысотуVideoPanel(Size отношениеСторон)
		{
			// Returns the height that fits the panel's width at the ratio, plus the caption and
			// frame height. For example, 800 wide at 4:3 gives 600 plus that extra.
			return (int)(videoPanel.Width * (((float)отношениеСторон.Height) / отношениеСторон.Width) + videoPanel.ВысотаТитровИРамокОтнимаемаяОтВысотыПанели);
		}

		private int рассчитатьОптимальнуюШиринуVideoPanel(Size отношениеСторон)
		{
			// The inverse of the height calculation: the caption and frame height is removed
			// first. For example, 620 high with 20 extra at 16:9 gives 600 × 16/9, about 1066.
			return (int)((videoPanel.Height - videoPanel.ВысотаТитровИРамокОтнимаемаяОтВысотыПанели) * ((float)отношениеСторон.Width / отношениеСторон.Height));
		}
		
		void изменитьИнспекторСогласноОтношениюVideoPanel(ПользовательскиеУстановкиType установки)
		{
			if (!установки.ИнспектораОбъектовВидим)
			{
				инспектор_Visible = false;
				return;
			}

			int инспекторОбъектов_MinWidth = calcInspectorMinWidth();

			int optimalVPanelWidth = рассчитатьОптимальнуюШиринуVideoPanel(установки.ОтношениеСторон);
			// Everything not taken by the splitter and the optimal video width goes to the
			// inspector. This can be negative when the video alone needs more than the form's
			// width.
			int реальнаяШиринаИнспектора = (this.главнаяФорма.Width - (разделительРабочегоПространства.Width + optimalVPanelWidth));
			int optimalInspectorWidth = Math.Max(реальнаяШиринаИнспектора, инспекторОбъектов_MinWidth);

			bool инспекторВидим = условиеВидимостиИнспектора(реальнаяШиринаИнспектора, optimalInspectorWidth, инспекторОбъектов_MinWidth);
			this.инспектор_Visible = инспекторВидим;

			if (инспекторВидим)
			{
				this.инспектор.Width = optimalInspectorWidth;
				// Written back as a proportion so the current size is kept if the inspector later
				// switches to proportional mode.
				установки.setРазмерИнспектораОбъектов(
					рассчитатьОтносительнуюШиринуИнспектора(unchecked((uint)(this.инспектор.Width))), вид_вРеальномВремени);
			}
		}

		void изменитьИнспекторСогласноПропорцииКглавнойФорме(ПользовательскиеУстановкиType установки)
		{
			if (!установки.ИнспектораОбъектовВидим)
			{
				инспектор_Visible = false;
				return;
			}

			int инспекторОбъектов_MinWidth = calcInspectorMinWidth();

			uint размерИнспектора = установки.getРазмерИнспектораОбъектов(вид_вРеальномВремени);
			int рассчётнаяШиринаИнспектора = рассчитатьАбсолютнуюШиринуИнспектора(размерИнспектора);
			int реальнаяШиринаИнспектора = Math.Max(рассчётнаяШиринаИнспектора, инспекторОбъектов_MinWidth);

			bool инспекторВидим = условиеВидимостиИнспектора(рассчётнаяШиринаИнспектора, реальнаяШиринаИнспектора, инспекторОбъектов_MinWidth);
			this.инспектор_Visible = инспекторВидим;

			if (инспекторВидим)
			{ this.инспектор.Width = реальнаяШиринаИнспектора; }
		}

		void изменитьЛогСогласноОтношениюVideoPanel(ПользовательскиеУстановкиType установки)
		{
			if (!установки.ОкноСобытийВидимо)
			{
				log_Visible = false;
				return;
			}

			int videoPanel_Height = рассчитатьОптимальнуюВысотуVideoPanel(установки.ОтношениеСторон);
			// The height left over after the video panel, the menu and toolbar panel and the
			// bottom splitter.
			int логВысота = (this.главнаяФорма.Height - (videoPanel_Height + panel_менюИТулбаров.Height + разделительНижний.Height));
			if (!вид_вРеальномВремени)
			{ логВысота -= ползунок.Height; }

			int optimalLogHeight = Math.Max(логВысота, Log_MinHeight);

			bool логВидим = условиеВидимостиЛога(логВысота, optimalLogHeight);
			this.log_Visible = логВидим;

			if (логВидим)
			{
				this.log.Height = optimalLogHeight;
				// Stores the clamped height back in the settings in thousandths, as the inspector
				// does.
				установки.setРазмерОкнаСобытий(рассчитатьОтносительнуюВысотуЛога(unchecked((uint)optimalLogHeight)));
			}
		}

		void изменитьЛогСогласноПропорцииКглавнойФорме(ПользовательскиеУстановкиType установки)
		{
			if (!установки.ОкноСобытийВидимо)
			{
				log_Visible = false;
				return;
			}

			// The log uses a single stored proportion, unlike the inspector's per-view value.
			uint размерОкнаСобытий = установки.РазмерОкнаСобытийNormal;
			int рассчётнаяВысотаЛога = рассчитатьАбсолютнуюВысотуЛога(размерОкнаСобытий);
			int реальнаяВысотаЛога = Math.Max(рассчётнаяВысотаЛога, Log_MinHeight);

			bool логВидим = условиеВидимостиЛога(рассчётнаяВысотаЛога, реальнаяВысотаЛога);
			this.log_Visible = логВидим;

			if (логВидим)
			{ this.log.Height = реальнаяВысотаЛога; }
		}

		bool условиеВидимостиИнспектора(int рассчётнаяШиринаИнспектора, int реальнаяШиринаИнспектора, int инспекторОбъектов_MinWidth)
		{
			// The inspector is hidden only when both conditions hold: the computed width is below
			// the minimum, and the video area left beside the clamped width is narrower than the
			// inspector. For example, form 600, splitter 4, minimum 208, computed 150: the
			// inspector is clamped to 208 and the video gets 388, so it stays visible. On a
			// 400-pixel form the video would get 188, so the inspector is hidden.
			int videoPanelWidth = this.главнаяФорма.Width - (this.разделительРабочегоПространства.Width + реальнаяШиринаИнспектора);
			if (рассчётнаяШиринаИнспектора < инспекторОбъектов_MinWidth && videoPanelWidth < реальнаяШиринаИнспектора)
			{ return false; }

			return true;
		}

		bool условиеВидимостиЛога(int рассчётнаяВысотаЛога, int реальнаяВысотаЛога)
		{
			// Works like the inspector check but compares against half the remaining video height.
			// For example, form 500, toolbar 50, splitter 4, computed 60: the log is clamped to 84
			// and the video gets 362, half of which is 181, so the log stays visible.
			int videoPanelHeight = this.главнаяФорма.Height - (this.panel_менюИТулбаров.Height + this.разделительНижний.Height + реальнаяВысотаЛога);
			if (рассчётнаяВысотаЛога < Log_MinHeight && videoPanelHeight / 2 < реальнаяВысотаЛога)
			{ return false; }

			return true;
		}

		void updateButtonsKeepRatio(ПользовательскиеУстановкиType установки)
		{
			// Checked means the panel keeps the aspect ratio, which is the opposite of
			// proportional sizing. Both buttons show the ratio as "width:height".
			button_KeepRatioLog.Checked = !установки.ИспользоватьПропорциональныеРазмерыЛога;
			button_KeepRatioInspector.Checked = !установки.ИспользоватьПропорциональныеРазмерыИнспектора;
			button_KeepRatioLog.Text = button_KeepRatioInspector.Text = SerializeHelper.Size_ToString(установки.ОтношениеСторон, ':');
		}

		bool инспектор_Visible
		{
			// The splitter is shown or hidden together with its panel.
			set { разделительРабочегоПространства.Visible = инспектор.Visible = value; }
		}

		bool log_Visible
		{
			set { разделительНижний.Visible = log.Visible = value; }
		}

		/// <summary>
		/// Process runs with the new flag first. The visibility is then forced to the requested
		/// value, overriding any hiding that Process's size checks applied.
		/// </summary>
		public void логикаИзмененияВидимостиИнспектора(bool visible, ПользовательскиеУстановкиType установки)
		{
			установки.ИнспектораОбъектовВидим = visible;
			Process(установки);
			this.инспектор_Visible = visible;
		}

		public void логикаИзмененияВидимостиЛога(bool visible, ПользовательскиеУстановкиType установки)
		{
			установки.ОкноСобытийВидимо = visible;
			Process(установки);
			log_Visible = visible;
		}

		/// <summary>
		/// An optional control whose width can raise the inspector's minimum width.
		/// </summary>
		Control объектЗадающийМинимальнуюШиринуИнспектора;
		public Control ОбъектЗадающийМинимальнуюШиринуИнспектора
		{
			set { объектЗадающийМинимальнуюШиринуИнспектора = value; }
		}

		const int inspector_MinWidth = 208;
		/// <summary>
		/// Returns the larger of 208 and that control's width. For example, a 250-pixel control
		/// gives 250.
		/// </summary>
		public int calcInspectorMinWidth()
		{
			int minWidth = inspector_MinWidth;
			if (объектЗадающийМинимальнуюШиринуИнспектора != null)
			{
				return Math.Max(inspector_MinWidth, объектЗадающийМинимальнуюШиринуИнспектора.Width); 
			}

			return minWidth;
		}
		

#region Click

		/// <summary>
		/// Checking either button clears the other and returns that panel to proportional mode, so
		/// only one panel follows the aspect ratio at a time. Settings are saved after Process so
		/// that any sizes written back are kept.
		/// </summary>
		private void button_KeepRatioLog_Click(object sender, EventArgs e)
		{
			ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
			if (button_KeepRatioInspector.Checked)
			{
				установки.ИспользоватьПропорциональныеРазмерыИнспектора = true;
				button_KeepRatioInspector.Checked = false;
			}
			
			установки.ИспользоватьПропорциональныеРазмерыЛога = !button_KeepRatioLog.Checked;

			Process(установки);

			project.SetПользовательскиеУстановки(установки);
		}

		private void button_KeepRatioInspector_Click(object sender, EventArgs e)
		{
			ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
			if (button_KeepRatioLog.Checked)
			{
				установки.ИспользоватьПропорциональныеРазмерыЛога = true;
				button_KeepRatioLog.Checked = false;
			}
			
			установки.ИспользоватьПропорциональныеРазмерыИнспектора = !button_KeepRatioInspector.Checked;

			Process(установки);

			project.SetПользовательскиеУстановки(установки);
		}

		/// <summary>
		/// Builds one item per ratio in VideoPanelRatios and checks the current ratio. The item
		/// text is later parsed back by the click handler.
		/// </summary>
		private ContextMenu построитьКонтекстноеМенюСОтношениями()
		{
			ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
			ContextMenu ratioContextMenu = new ContextMenu();
			foreach (Size новоеОтношение in utils.Dialogs.СвойстваПроекта.VideoPanelRatios)
			{
				MenuItem menuItem = new MenuItem(SerializeHelper.Size_ToString(новоеОтношение, ':'), menuItem_SetRatio_Click);
				menuItem.Checked = (установки.ОтношениеСторон == новоеОтношение);
				ratioContextMenu.MenuItems.Add(menuItem);
			}

			return ratioContextMenu;
		}

		private void menuItem_SetRatio_Click(object sender, EventArgs e)
		{
			Size новоеОтношение = Size.Empty;
			try
			{
				// The item text is the "width:height" string. If it does not parse, the click is
				// ignored.
				новоеОтношение = SerializeHelper.Size_Parse(((MenuItem)sender).Text, ':');
			}
			catch
			{ return; }

			ПользовательскиеУстановкиType установки = project.GetПользовательскиеУстановки();
			// Choosing the ratio already in use changes nothing.
			if (установки.ОтношениеСторон == новоеОтношение)
			{ return; }

			установки.ОтношениеСторон = новоеОтношение;

			Process(установки);

			project.SetПользовательскиеУстановки(установки);
		}

		private void button_KeepRatio_MouseDown(object sender, MouseEventArgs e)
		{
			// Only right-button presses are handled. The menu is rebuilt on each press so its
			// check mark reflects the current ratio.
			if ((e.Button & MouseButtons.Right) == 0)
			{ return; }

			((CheckBox)sender).ContextMenu = построитьКонтекстноеМенюСОтношениями();
		}

#endregion
	}
}
