namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// The arm/disarm commands of a ВЭРС panel's context menu (their place in the menu).
	/// </summary>
	public enum ПостановкаEnum
	{
		ПоставитьГруппуНаДежурство = 0,
		СнятьГруппуСДежурства = 1,
		ПоставитьШлейфНаДежурство = 2,
		СнятьШлейфСДежурства = 3
	}
}
