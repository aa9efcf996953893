/*
 * Tests the main form's views tree. TreeOfViewsSerializer writes a tree of folders (string nodes)
 * and views (ВидType nodes) into the user's profile and reads it back, leaving out live views for
 * anonymous users. FavoritesViews offers every view of a ViewsTree until a list of its own is
 * saved, and then only that list. Removing, through TreeOfViewsPresenter, the folder that holds
 * the open view opens a view outside it. FormViewsToolbarTests checks the toolbar that
 * TreeOfViewsLogic.OnLogin builds and that a view's button opens the view. The log, dialog and
 * view-manager doubles do nothing or answer Yes.
 */
using System;
using System.IO;
using System.Linq;
using commonUtils;
using Domination.VideoOutput;
using vi;
using ВидеоКлиент.UI.TreeOfViews;
using Xunit;

namespace Tests
{
	/// <summary>The views tree of the main form: folders and views kept in the profile, favourites on the views toolbar.</summary>
	public class FormViewsTreeTests : IDisposable
	{
		/// <summary>
		/// A log that drops every event and exception, so that the serializer and the presenter can
		/// be built without a real log system.
		/// </summary>
		class Журнал : ILogSystem
		{
			public void log_добавитьСобытие(Событие событие) { }
			public void logException(Exception e, string actionDescription) { }
		}

		/// <summary>
		/// Each test instance gets its own profile file.
		/// </summary>
		readonly string файл = Path.Combine(Path.GetTempPath(), "form-views-" + Guid.NewGuid().ToString("N") + ".xml");

		public void Dispose()
		{
			File.Delete(файл);
		}

		/// <summary>
		/// Every test view is a 2×2 grid. The flag marks a view as live (true) or archive (false);
		/// the anonymous filter and the toolbar order depend on it.
		/// </summary>
		static ВидType Вид(string имя, bool вРеальномВремени) => new ВидType(GridType.RowsByColumns, имя, вРеальномВремени, 2, 2);

		[Fact]
		public void ДеревоСПапкамиСохраняетсяВПрофильИЧитаетсяСнова()
		{
			var проект = new XMLProject(файл, new Version(1, 0));
			проект.Load("user");
			// Nodes whose data is a string are folders; nodes whose data is a ВидType are views.
			var дерево = new TreeNode<object>("root");
			var папка = дерево.AddChild("Этаж 1");
			папка.AddChild(Вид("Вход", true));
			дерево.AddChild(Вид("Архив входа", false));
			new TreeOfViewsSerializer(проект, new Журнал(), false).Serialize(дерево);
			проект.Save();

			var снова = new XMLProject(файл, new Version(1, 0));
			снова.Load("user");
			// The tree is read through a new project on the same file, so the check covers what
			// was saved to disk.
			var прочитано = new TreeOfViewsSerializer(снова, new Журнал(), false).Deserialize();
			var прочитаннаяПапка = прочитано.Children.Single(n => n.Data as string == "Этаж 1");
			Assert.Equal("Вход", (string)((ВидType)прочитаннаяПапка.Children.Single().Data).имя);
			Assert.Contains(прочитано.Children, n => n.Data is ВидType v && v.имя == "Архив входа" && !v.вРеальномВремени);

			// Anonymous users get the archive views only; the folder stays.
			var анонимно = new TreeOfViewsSerializer(снова, new Журнал(), true).Deserialize();
			// For an anonymous user "Этаж 1" is still there but empty, because its only view is
			// live; the root keeps just the one archive view.
			Assert.Empty(анонимно.Children.Single(n => n.Data as string == "Этаж 1").Children);
			Assert.Single(анонимно.Children.Where(n => n.Data is ВидType));
		}

		[Fact]
		public void ИзбранноеБезСохранённогоСпискаВсеВиды_ССохранённым_ТолькоОно()
		{
			var проект = new XMLProject(файл, new Version(1, 0));
			var первый = Вид("Первый", true);
			var второй = Вид("Второй", true);
			var дерево = new ViewsTree(new TreeNode<ViewsTree.TreeObject>(new ViewsTree.FolderObject("root"),
				new TreeNode<ViewsTree.TreeObject>(new ViewsTree.ViewObject(первый)),
				new TreeNode<ViewsTree.TreeObject>(new ViewsTree.ViewObject(второй))));

			var избранное = new FavoritesViews(дерево, new Журнал());
			// The project was never loaded and has no saved favourites, so Deserialize returns
			// every view of the tree, in tree order.
			избранное.Deserialize(проект);
			Assert.Equal(new[] { "Первый", "Второй" }, избранное.Views.Select(v => (string)v.имя));

			избранное.Remove(первый);
			// Serialize writes the list into the project object only; a new FavoritesViews reading
			// that same object gets just "Второй".
			избранное.Serialize(проект);
			var снова = new FavoritesViews(дерево, new Журнал());
			снова.Deserialize(проект);
			Assert.Equal(new[] { "Второй" }, снова.Views.Select(v => (string)v.имя));
		}

		/// <summary>Answers each question Yes; shows no dialog.</summary>
		class Диалоги : CommonControls.Dialogs.IДиалогManager
		{
			public System.Windows.Forms.DialogResult Question(string message, string caption, System.Windows.Forms.MessageBoxButtons buttons) => System.Windows.Forms.DialogResult.Yes;
			public System.Windows.Forms.DialogResult Question(string message, string caption, System.Windows.Forms.MessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icon) => System.Windows.Forms.DialogResult.Yes;
			/// <summary>
			/// The callback is called at once with Yes, so any confirmation the presenter asks for
			/// goes ahead within the same call.
			/// </summary>
			public void QuestionAsync(string message, string caption, System.Windows.Forms.MessageBoxButtons buttons, Action<System.Windows.Forms.DialogResult> callback) => callback(System.Windows.Forms.DialogResult.Yes);
			public bool показатьДиалогСбоку(CommonControls.Dialogs.IДиалог диалог, Action<CommonControls.Dialogs.IДиалог, CommonControls.Dialogs.IДиалогManager> продолжение) => false;
			public void закрытьДиалогСбоку() { }
			public bool показатьДиалог(CommonControls.Dialogs.ДиалогBase диалог, Action<CommonControls.Dialogs.IДиалог, CommonControls.Dialogs.IДиалогManager> продолжение) => false;
			public void закрытьДиалог() { }
			public int PanelWidth => 0;
			public IntPtr Handle => IntPtr.Zero;
			public System.Drawing.Icon Icon => null;
		}

		[Fact]
		public void УдалениеПапкиСОткрытымВидомОткрываетВидВнеЭтойПапки()
		{
			var проект = new XMLProject(файл, new Version(1, 0));
			проект.Load("user");
			var дерево = new TreeNode<object>("root");
			var этаж1 = дерево.AddChild("Этаж 1");
			этаж1.AddChild(Вид("Вход", true));
			этаж1.AddChild(Вид("Выход", true));
			дерево.AddChild("Этаж 2").AddChild(Вид("Двор", true));
			new TreeOfViewsSerializer(проект, new Журнал(), false).Serialize(дерево);

			// The presenter asks for the current view through a lambda that returns текущий.
			// ViewCommands' first delegate stores in открыт the view the presenter opens.
			ВидType текущий = null, открыт = null;
			var презентер = new TreeOfViewsPresenter(new TreeOfViewsUI(), new System.Windows.Forms.ImageList(), v => 0,
				new ViewCommands(v => открыт = v, v => { }, done => { }), () => текущий, new Журнал(), new Диалоги());
			// Init builds ObjectsTree from the profile written above; текущий can only be chosen
			// after this.
			презентер.Init(new TreeOfViewsSerializer(проект, new Журнал(), false), null);
			текущий = презентер.ObjectsTree.Root.AsEnumerable<ViewsTree.ViewObject>().Single(v => (string)v.View.имя == "Вход").View;

			// The folder of the open view "Вход" is removed: the view opened instead is one that stays.
			var папка = презентер.ObjectsTree.Root.Children.Single(n => n.Data is ViewsTree.FolderObject f && f.Title == "Этаж 1");
			// UIOnRemoveItem is not public, so reflection calls it with the folder's UI object, as
			// the tree's UI would. Both "Вход" and "Выход" go with "Этаж 1", so the view expected
			// to open is "Двор" from "Этаж 2".
			typeof(TreeOfViewsPresenter).GetMethod("UIOnRemoveItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(презентер, new object[] { папка.Data.UI });
			Assert.Equal("Двор", (string)открыт.имя);
		}
	}
}

namespace Tests
{
	using System.Windows.Forms;
	using Domination.Net;
	using packetParser;
	using ВидеоКлиент;
	using ВидеоКлиент.Логика;

	/// <summary>The views toolbar the main form builds at login (TreeOfViewsLogic.OnLogin).</summary>
	public class FormViewsToolbarTests
	{
		/// <summary>
		/// A view manager that does nothing and reports Success; it only lets the timer-switching
		/// mechanism be built.
		/// </summary>
		sealed class Виды : IViewManager
		{
			public ВидType Вид { get; set; }
			public CommonControls.Interfaces.IView CurrentView => null;
			public void сменаВидаНезакрываяДиалоги(string имяВида) { }
			public void открытьВиртуальныйВид() { }
			public void открытьВиртуальныйВид(ВидType вид) { }
			public void закрытьВиртуальныйВид() { }
			public ErrorCodes добавитьКамеруВВиртуальныйВид(string host, int source, OperationResultHandler resultCallback) => ErrorCodes.Success;
			public ErrorCodes добавитьКамеруВВид(string host, int source, Cells.TVideoCell cell, bool connectDisconnected, OperationResultHandler resultCallback) => ErrorCodes.Success;
			public ErrorCodes убратьКамеруИзВида(string host, int source) => ErrorCodes.Success;
			public ErrorCodes добавитьКамеруВВиртуальныйВид(Host host, int номерКамеры, OperationResultHandler результат) => ErrorCodes.Success;
			public ErrorCodes добавитьКамеруВВид(Host host, int номерКамеры) => ErrorCodes.Success;
			public ErrorCodes добавитьКамеруВВид(Host host, int номерКамеры, IVideoCell ячейка, bool подключатьОтключённую, OperationResultHandler результат) => ErrorCodes.Success;
			public ErrorCodes убратьКамеруИзВида(Host host, int номерКамеры) => ErrorCodes.Success;
		}

		class Журнал : ILogSystem
		{
			public void log_добавитьСобытие(Событие событие) { }
			public void logException(Exception e, string actionDescription) { }
		}

		[Fact]
		public void ЖивыеВидыДоРазделителяАрхивныеПослеКнопкаВидаОткрываетЕго()
		{
			// The file is deleted in finally, so a failed assertion still leaves nothing behind.
			var файл = Path.Combine(Path.GetTempPath(), "form-toolbar-" + Guid.NewGuid().ToString("N") + ".xml");
			try
			{
				var проект = new XMLProject(файл, new Version(1, 0));
				проект.Load("user");
				var дерево = new TreeNode<object>("root");
				дерево.AddChild("Этаж 1").AddChild(new ВидType(GridType.RowsByColumns, "Вход", true, 2, 2));
				дерево.AddChild(new ВидType(GridType.RowsByColumns, "Архив входа", false, 1, 1));
				дерево.AddChild(new ВидType(GridType.RowsByColumns, "Двор", true, 1, 1));
				new TreeOfViewsSerializer(проект, new Журнал(), false).Serialize(дерево);

				ВидType открыт = null;
				// LogSystem and Commands are static on TreeOfViewsLogic, so they have to be set
				// before OnLogin and OnButtonClick use them.
				TreeOfViewsLogic.LogSystem = new Журнал();
				TreeOfViewsLogic.Commands = new ViewCommands(v => открыт = v, v => { }, done => { });
				var toolBox = new MyMenu.ScrollableToolBox();
				var таймер = new ToolBarButton();
				var разделитель = new ToolBarButton { Style = ToolBarButtonStyle.Separator };
				var проектДерева = new ViewsTreeProject(null);
				// The mechanism reads its views from проектДерева, which is filled by OnLogin and
				// not before.
				var механизм = new МеханизмПереключенияВидовПоТаймеру(new Таймер(), () => проектДерева.GetViewList(false), () => 0, new Виды(), new Журнал());
				int обновлений = 0;
				// Both callbacks passed here increment обновлений, so the check below only needs
				// them to run at least twice in total.
				TreeOfViewsLogic.OnLogin(проект, проектДерева, false, true, new ContextMenu(), toolBox, () => обновлений++, () => обновлений++, таймер, механизм, разделитель);

				var кнопки = toolBox.Buttons.Cast<ToolBarButton>().ToList();
				Assert.Same(таймер, кнопки[0]);
				// After the timer button come the live views, "Двор" and then "Вход", although
				// "Вход" comes first in the tree. The separator follows, then the archive view.
				// The folder gets no button.
				Assert.Equal(new[] { "Двор", "Вход", null, "Архив входа" }, кнопки.Skip(1).Select(b => b == разделитель ? null : b.Text));
				// The tree project's list holds all three views, the archive one included.
				Assert.Equal(3, проектДерева.GetViewList(false).Count);
				Assert.True(обновлений >= 2);

				// кнопки[1] is the "Двор" button, as the order checked above shows.
				TreeOfViewsLogic.OnButtonClick(кнопки[1]);
				Assert.Equal("Двор", (string)открыт.имя);

				// A view added to the tree is in the profile after it is saved.
				проектДерева.SetView(new ВидType(GridType.RowsByColumns, "Стоянка", true, 1, 1));
				проект.Save();
				var снова = new XMLProject(файл, new Version(1, 0));
				снова.Load("user");
				Assert.Contains(new TreeOfViewsSerializer(снова, new Журнал(), false).Deserialize().AsEnumerable(),
					n => n.Data is ВидType v && v.имя == "Стоянка");
			}
			finally
			{
				File.Delete(файл);
			}
		}
	}
}
