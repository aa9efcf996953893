using System;

namespace Alrelin.BL.Net.SDK
{
	/// <summary>
	/// Класс аргумента события генерации пакета
	/// для интерфейса SDK
	/// </summary>
	public class EventArgIfaceSDK : EventArgs
	{
		public int ChannelIndex;
		public string CarNo;
		public string Ip;
		public int Direction;
		public string CarImage;
		public string CarNoImage;
		public bool MayDBConnect;
		public string ChannelName;
		public int CamIndex;
		public const int CamIndexNone = -1;
		public EventArgIfaceSDK() : base()
		{
			// CamIndexNone (-1) marks an event with no known camera. SetCar keeps that value when
			// no channel description is found.
			CamIndex = CamIndexNone;
		}
	}
}
