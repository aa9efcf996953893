using System.Runtime.InteropServices;

namespace ВидеоКлиент.utils {

/// <summary>
/// Flag constants and the Winmm sndPlaySound import for playing system sounds.
/// </summary>
public abstract class WinApiSound
{
	public const uint
		SND_SYNC		= 0x0, // play synchronously (default) 
		SND_ASYNC		= 0x1, // play asynchronously 
		SND_NODEFAULT	= 0x2, // silence (!default) if sound not found 
		SND_MEMORY		= 0x4, // pszSound points to a memory file
		SND_LOOP		= 0x8, // loop the sound until next sndPlaySound 
		SND_NOSTOP		= 0x10; // don't stop any currently playing sound 

	/// <summary>
	/// These flags are declared ulong while sndPlaySound takes uint, so passing one needs an
	/// explicit cast.
	/// </summary>
	public const ulong
		SND_NOWAIT		= 0x2000,	// don't wait if the driver is busy 
		SND_ALIAS		= 0x10000,		// name is a registry alias 
		SND_ALIAS_ID	= 0x110000,		// alias is a predefined ID
		SND_FILENAME	= 0x20000,		// name is file name 
		SND_RESOURCE	= 0x40004;		// name is resource name or atom 

	public const uint SND_PURGE		= 0x40;		// purge non-static events for task 
	public const uint SND_APPLICATION = 0x80;	// look for application specific association 

	/// <summary>
	/// Returns true when the sound was played.
	/// </summary>
	[DllImport("Winmm.dll")]
    public static extern bool sndPlaySound(string sound, uint flags);
}
}
