/*
 * Exposes a non-generic IDictionary through the read-only СписокГорячихКлавиш property.
 */
using System.Collections;

namespace ВидеоКлиент.utils.Editors.События
{
	public interface IСписокГорячихКлавиш
	{
		IDictionary СписокГорячихКлавиш { get;}
	}
}
