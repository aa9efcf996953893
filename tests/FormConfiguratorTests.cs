/*
 * Checks two ways a profile is read: a ConfiguratorProject gives back a single one-cell view
 * whatever was set, and an XMLProject saves a user's presets into its file and reads them back
 * under that user's name. Each test works on its own temporary file, which Dispose deletes
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Domination.VideoOutput;
using vi;
using ВидеоКлиент.Imp;
using Xunit;

namespace Tests
{
	/// <summary>The configurator's one-view project (ConfiguratorProject).</summary>
	public class FormConfiguratorTests : IDisposable
	{
		/// <summary>
		/// The "N" Guid gives each test instance a file of its own, because xUnit builds a new
		/// instance per test and the profiles must not mix.
		/// </summary>
		readonly string файл = Path.Combine(Path.GetTempPath(), "form-configurator-" + Guid.NewGuid().ToString("N") + ".xml");

		public void Dispose()
		{
			File.Delete(файл);
		}

		[Fact]
		public void ПроектКонфигуратораВсегдаОдинВидОднаЯчейка()
		{
			var проект = new ConfiguratorProject(файл, new Version(1, 0), new XMLProject.Defaults());
			// Loading a file that does not exist yet is what makes this an empty project.
			проект.Load("configurator");

			// An empty project still offers one view, the single cell "View", and opens it.
			var виды = проект.GetViewList(false);
			Assert.Equal("View", (string)Assert.Single(виды).имя);
			Assert.Equal("View", проект.Settings.LastActiveView);

			проект.SetView(new ВидType(GridType.RowsByColumns, "Первый", true, 3, 3));
			проект.SetView(new ВидType(GridType.RowsByColumns, "Второй", true, 2, 2));
			// A second SetView still leaves one entry, and it is the first view set ("Первый"),
			// not the latest one.
			Assert.Equal("Первый", (string)Assert.Single(проект.GetViewList(false)).имя);

			// Whatever grid was saved, the view comes back as one panel of one cell.
			var первый = проект.GetViewAttributes("Первый");
			var панель = Assert.Single(первый.Panels);
			Assert.Equal(1, панель.Rows);
			Assert.Equal(1, панель.Columns);
			// The configurator's user presets come back with ExtendedStatistic on, even though the
			// test never set it.
			Assert.True(проект.GetПользовательскиеУстановки().ExtendedStatistic);
		}

		[Fact]
		public void ПредустановкиПользователяСохраняютсяВПрофиле()
		{
			var проект = new XMLProject(файл, new Version(1, 0));
			проект.Load("оператор");
			var установки = проект.GetПользовательскиеУстановки();
			установки.АвтопоискСерверов = false;
			установки.ПутьДляСнимков = "/tmp/снимки";
			установки.ЦветТитров = System.Drawing.Color.Red;
			установки.ГрафУскорение = SurfacesAllocation.SystemMemory;
			проект.SetПользовательскиеУстановки(установки);
			проект.Save();

			// A second XMLProject on the same file shows that the values came from disk and not
			// from memory.
			var снова = new XMLProject(файл, new Version(1, 0));
			снова.Load("оператор");
			var прочитано = снова.GetПользовательскиеУстановки();
			Assert.False(прочитано.АвтопоискСерверов);
			Assert.Equal("/tmp/снимки", прочитано.ПутьДляСнимков);
			Assert.Equal(System.Drawing.Color.Red.ToArgb(), прочитано.ЦветТитров.ToArgb());

			// Another user of the same profile file has their own presets.
			снова.Load("гость");
			// Loading "гость" from the same file gives that user's defaults: no snapshot path, and
			// server auto-search on.
			Assert.Null(снова.GetПользовательскиеУстановки().ПутьДляСнимков);
			Assert.True(снова.GetПользовательскиеУстановки().АвтопоискСерверов);
		}
	}
}
