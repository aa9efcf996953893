/*
 * Reads and saves a module configuration as a read-only list of string and bool pairs; the same
 * shape goes in and comes out.
 */
using System;
using System.Collections.ObjectModel;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
	public interface IModulesConfigurator
	{
		ReadOnlyCollection<Tuple<string, bool>> ReadConfiguration();

		void SaveConfiguration(ReadOnlyCollection<Tuple<string, bool>> config);
	}
}
