using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.VideoOutput;
using vi;
using Xunit;
using ВидеоКлиент;
using static Tests.ClientStartTests;

namespace Tests
{
	/// <summary>A view dropped on the views toolbar while the views tree is open.</summary>
	[Collection("packetConsts")]
	public class ViewsToolbarDropTests
	{
		static object Поле(object o, string имя) => typeof(главнаяФорма).GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

		/// <summary>A toolbar button dragged past the last button moves there, and is on the toolbar once.</summary>
		[Fact]
		public void AButtonDraggedPastTheLastMovesToTheEndOnce()
		{
			using (var полоса = new MyMenu.ScrollableToolBox())
			{
				var кнопки = new[] { new ToolBarButton("1"), new ToolBarButton("2"), new ToolBarButton("3") };
				полоса.Buttons.AddRange(кнопки);
				typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(полоса.ToolBar,
					new object[] { new DragEventArgs(new DataObject(кнопки[0]), 0, 1000, 0, DragDropEffects.Move, DragDropEffects.Move) });
				Assert.Equal(new[] { кнопки[1], кнопки[2], кнопки[0] }, полоса.Buttons.Cast<ToolBarButton>());
			}
		}

		/// <summary>The view dragged from the open tree keeps its button when the tree's toolbar button closes the tree, and after a restart.</summary>
		[Fact]
		public void AViewDroppedWhileTheTreeIsOpenKeepsItsButtonAfterTheTreeClosesAndARestart()
		{
			var имя = "Двор " + Guid.NewGuid().ToString("N");
			Func<КлиентскаяФорма, bool> естьКнопка = ф => ((MyMenu.ScrollableToolBox)Поле(ф, "тулБарВидов")).Buttons.Cast<ToolBarButton>().Any(b => (b.Tag as ВидType)?.имя == имя);
			СФормой(форма =>
			{
				// the profile's favourites hold another view (with no list saved, every view would be one)
				var другой = new ВидType(GridType.RowsByColumns, "Вход " + имя, true, 1, 1);
				форма.рабочийПроект.SetView(другой);
				ВидеоКлиент.UI.TreeOfViews.TreeOfViewsLogic.AddFavorite(другой);
				форма.рабочийПроект.SetView(new ВидType(GridType.RowsByColumns, имя, true, 1, 1));
				форма.УправляемаяФорма.Show();
				Action деревоВидов = () => typeof(главнаяФорма).GetMethod("toolBar_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(форма, new object[] { null, new ToolBarButtonClickEventArgs((ToolBarButton)Поле(форма, "toolBarButton_ViewsTree")) });
				деревоВидов();
				var узел = Все(форма.УправляемаяФорма).OfType<ВидеоКлиент.UI.TreeOfViews.TreeOfViewsUI>().Single().Controls.OfType<TreeView>().Single()
					.Nodes.Cast<TreeNode>().Single(у => у.Text == имя);
				var тулбар = ((MyMenu.ScrollableToolBox)Поле(форма, "тулБарВидов")).ToolBar;
				typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(тулбар,
					new object[] { new DragEventArgs(new DataObject(узел), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });
				Assert.True(естьКнопка(форма), "the dropped view has no button");
				деревоВидов();
				Assert.True(естьКнопка(форма), "the button is gone when the tree closes");
			});
			СФормой(форма =>
			{
				try { Assert.True(естьКнопка(форма), "the button is gone after a restart"); }
				finally
				{
					форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
					форма.рабочийПроект.RemoveView("Вход " + имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
				}
			});
		}
	}
}
