/*
 * Declares view management: opening and closing a virtual view, adding or removing cameras by host
 * and source, switching views by name, and exposing Вид.
 */
using vi;
using packetParser;
using Cells;

namespace ВидеоКлиент.Логика
{
	public delegate void OperationResultHandler(ErrorCodes result);

	public interface IМенеджерВидов
	{
		void открытьВиртуальныйВид();
		void открытьВиртуальныйВид(ВидType вид);
		/// <summary>
		/// Returns an ErrorCodes and also takes an OperationResultHandler, a callback that receives
		/// an ErrorCodes.
		/// </summary>
		ErrorCodes добавитьКамеруВВиртуальныйВид(string host, int source, OperationResultHandler resultCallback);
		void закрытьВиртуальныйВид();

        ErrorCodes добавитьКамеруВВид(string host, int source, TVideoCell cell, bool connectDisconnected, OperationResultHandler resultCallback);
        ErrorCodes убратьКамеруИзВида(string host, int source);

        void сменаВидаНезакрываяДиалоги(string имяВида);
		ВидType Вид { get; }
	}
}
