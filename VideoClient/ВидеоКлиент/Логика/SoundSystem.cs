/*
 * Plays a named sound asynchronously through sndPlaySound, falling back to DefaultSound when none
 * is given and doing nothing when both are empty. The flags suppress the system default sound and
 * do not interrupt a sound already playing. Any exception from the call is swallowed.
 */
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Логика
{
	public class SoundSystem : ISoundSystem
	{
		private const uint SND_ASYNC = 0x0001;
		private const uint SND_NODEFAULT = 0x0002;
		private const uint SND_NOSTOP = 0x0010;

		public string DefaultSound { get; set; }

		#region ISoundSystem Members

		public SoundSystem()
		{
			DefaultSound = string.Empty;
		}

		public void Play(string sound)
		{
			if (string.IsNullOrEmpty(sound))
			{
				sound = DefaultSound;
			}

			if (string.IsNullOrEmpty(sound))
				return;

			try
			{
				WinApiSound.sndPlaySound(sound, SND_ASYNC | SND_NODEFAULT | SND_NOSTOP);
			}
			catch
			{
			}
		}

		public void PlayDefault()
		{
			Play(DefaultSound);
		}

		#endregion
	}
}
