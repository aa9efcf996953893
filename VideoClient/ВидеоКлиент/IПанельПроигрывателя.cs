using System;
using CommonControls.Interfaces;

namespace ВидеоКлиент
{
	/// <summary>What the player's logic needs of the player's panel.</summary>
	public interface IПанельПроигрывателя
	{
		IКалендарь Календарь { get; }

		void Init();

		void перешлиНаДругойДень(DateTime дата);

		void stop();

		void очиститьВремя();

		void ПоказатьВремя(DateTime время);
	}
}
