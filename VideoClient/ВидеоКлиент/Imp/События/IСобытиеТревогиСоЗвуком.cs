/*
 * Write-only injection points for a log system and a sound system.
 */
using vi;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.Imp.События
{
	public interface IСобытиеТревогиСоЗвуком
	{
		ILogSystem LogSystem {set;}
		ISoundSystem SoundSystem {set;}
	}
}
