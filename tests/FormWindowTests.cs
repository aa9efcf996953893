using System;
using System.Drawing;
using System.IO;
using vi;
using ВидеоКлиент.Логика;
using Xunit;

namespace Tests
{
	/// <summary>The program's window (УправляемаяФорма) keeps its place in the user's settings.</summary>
	public class FormWindowTests
	{
		[Fact]
		public void ОкноБерётМестоИзПрофиляИВозвращаетЕгоПриЗакрытии()
		{
			var файл = Path.Combine(Path.GetTempPath(), "form-window-" + Guid.NewGuid().ToString("N") + ".xml");
			try
			{
				var проект = new XMLProject(файл, new Version(1, 0));
				проект.Load("user");
				var установки = проект.GetПользовательскиеУстановки();
				установки.ПоложениеОкна = new Point(10, 20);
				установки.РазмерОкна = new Size(640, 480);
				установки.Maximized = false;
				проект.SetПользовательскиеУстановки(установки);

				using (var окно = new УправляемаяФорма())
				{
					окно.Проект = проект;
					Assert.Equal(new Size(640, 480), окно.Size);
					окно.Show();
					окно.Size = new Size(800, 600);
					окно.Close();
				}
				Assert.Equal(new Size(800, 600), проект.GetПользовательскиеУстановки().РазмерОкна);
			}
			finally
			{
				File.Delete(файл);
			}
		}
	}
}
