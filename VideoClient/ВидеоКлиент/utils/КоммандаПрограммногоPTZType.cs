
/*
 * Two PTZ command kinds: pantilt is 0 and zoom is 1.
 */
namespace ВидеоКлиент.utils
{
	public enum КоммандаПрограммногоPTZType
	{
		pantilt,
		zoom		
	}
}
