/*
 * Checks the client's debug command line, the PTZ calculation's error messages and the object
 * inspector's root-node add by driving each class directly with hand-built input. A local helper
 * wraps a command string in a context, hands it to the dispatcher and reads back the result the
 * dispatcher left there. The assertions show that a known command's result is the command echoed,
 * a tab, then the outcome. The inspector's private tree and add method are reached by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils;
using Xunit;

namespace Tests
{
	/// <summary>The client's debug command line (CLIDispatcher) and the PTZ calibration's error messages.</summary>
	public class ClientLogicTests
	{
		/// <summary>
		/// Runs one command as the command box would. An unknown command's result is only the
		/// message with no echo, as the reboot case below shows.
		/// </summary>
		static string Выполнить(CLIDispatcher диспетчер, string команда)
		{
			var контекст = new CommandLineTextBox.CommandContext(команда);
			диспетчер.OnCommand(контекст);
			return контекст.Result;
		}

		[Fact]
		public void ПодсистемаПишетВЖурналТолькоПослеВключенияКоманднойСтрокой()
		{
			var журнал = new List<string>();
			// The log's Add is the dispatcher's output. AddLogger gives a writer for the named
			// subsystem, and its lines pass on only while that subsystem is enabled.
			var диспетчер = new CLIDispatcher(журнал.Add, () => null);
			var джойстик = диспетчер.AddLogger("joystick");

			джойстик("до включения");
			Assert.Equal("log joystick\tВыполнено", Выполнить(диспетчер, "log joystick"));
			джойстик("после включения");
			Assert.Equal("log joystick disable\tВыполнено", Выполнить(диспетчер, "log joystick disable"));
			джойстик("после выключения");

			// Only the line written between enable and disable reaches the log. A subsystem name
			// that was never added gets a not-found result.
			Assert.Equal(new[] { "после включения" }, журнал);
			Assert.Equal("log pad on\tПодсистема не найдена", Выполнить(диспетчер, "log pad on"));
		}

		[Fact]
		public void ЗаметкаКамереПроверяетНомерИТекстДоПоискаСервера()
		{
			var диспетчер = new CLIDispatcher(s => { }, () => null);

			// Camera number 300 is refused, and so is an empty text. The second constructor
			// delegate returns null, so these answers cannot depend on a server being found.
			Assert.Equal("camnote srv 300 привет\tНеправильный номер камеры", Выполнить(диспетчер, "camnote srv 300 привет"));
			Assert.Equal("camnote srv 2\tСообщение не может быть пустым", Выполнить(диспетчер, "camnote srv 2"));
			Assert.Equal("Неизвестная команда", Выполнить(диспетчер, "reboot"));
		}

		[Fact]
		public void ОшибкаРасчётаPTZВставляетсяВОписаниеОперации()
		{
			// A prefix without a placeholder gets the code's message appended to it. With {0}, the
			// message goes in the placeholder's place. With no prefix, the OK code gives the
			// unknown-error text.
			Assert.Equal("Расчёт зума: Недостаточно точек для расчёта.",
				new PtzCalcException("Расчёт зума: ", MinSquareImport.ErrorCodes.TOO_LITTLE_POINTS).Message);
			Assert.Equal("Не удалось (Неверный указатель)",
				new PtzCalcException("Не удалось ({0})", MinSquareImport.ErrorCodes.NULL_POINTER).Message);
			Assert.Equal("Неизвестная ошибка", new PtzCalcException(MinSquareImport.ErrorCodes.OK_CODE).Message);
		}

		[Fact]
		public void УзелУжеВДеревеНеДобавляетсяВКореньВторойРаз()
		{
			// The root add is queued, so a handed-over server node can arrive twice; Mono's
			// TreeView would link it twice and loop on the next add.
			using (var инспектор = new ВидеоКлиент.ИнспекторОбъектов())
			{
				var дерево = (TreeView)typeof(ВидеоКлиент.ИнспекторОбъектов)
					.GetField("деревоОбъектов", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(инспектор);
				var добавить = typeof(ВидеоКлиент.ИнспекторОбъектов).GetMethod("добавитьВRoot", BindingFlags.NonPublic | BindingFlags.Instance);
				var сервер = new TreeNode("сервер");
				var камера = new TreeNode("камера");
				сервер.Nodes.Add(камера);

				// The same server node goes in twice, then its own child camera, then a new node.
				// Only the new node may become a second root, so the result is two roots with the
				// camera still under the server.
				добавить.Invoke(инспектор, new object[] { сервер });
				добавить.Invoke(инспектор, new object[] { сервер });
				добавить.Invoke(инспектор, new object[] { камера });
				добавить.Invoke(инспектор, new object[] { new TreeNode("второй") });

				Assert.Equal(new[] { "сервер", "второй" }, new[] { дерево.Nodes[0].Text, дерево.Nodes[1].Text });
				Assert.Equal(2, дерево.Nodes.Count);
				Assert.Same(сервер, камера.Parent);
			}
		}
	}
}
