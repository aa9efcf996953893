/*
 * Specializes the recognized cell for plate recognition results. It creates a threaded recognizer
 * in the server application and a simple one everywhere else, and it holds back frames while
 * RecognizerControlBase.OnRestart1 is set. Each result raises Message, sets the border colour from
 * the first correction zone, records recent plate numbers, and draws the search zone, found zones,
 * car markers and correction zones in distinct colours.
 */
using System.Drawing;
using Domination;
using Alrelin.Common.Core;
using Alrelin.Common.Video;
using Alrelin.AppFramework;
using Alrelin.DominationWrapper;
using Alrelin.BL.BD;
using Alrelin.BL.DominationUtils;
using Alrelin.BL.BD.Requests;
using Alrelin.Auto.Core;
using Alrelin.Auto.Controls;

namespace Alrelin.Auto.MyVideo
{
	public partial class MyCell : CellRecognizedBase
	{
		//---------------------------------------------------------------------
		public event MessageHandler Message;
		//-------------------------------------------------
		protected override void ProcessRecogResult()
		{
		}
		//-------------------------------------------------
		protected override bool IsNeedDrawDrawRecogResult()
		{
			// Drawing is needed if the result has a search zone, found zones, car markers or
			// correction zones; a missing result draws nothing.
			if (RecogResult == null)
				return false;

			RecogResult r = (RecogResult)RecogResult;

			// пришел результат с прямоугольником в котором искать (они могут быть \0)...
			if (!r.recZone.IsEmpty)
				return true;
			// найден регион
			if (r.findZones != null && r.findZones.Length > 0)
				return true;
			// маркер машины
			if (r.carMarker != null && r.carMarker.Length > 0)
				return true;
			if (r.correctionsZones != null && r.correctionsZones.Length > 0)
				return true;

			return false;
		}
		//-------------------------------------------------
		protected override void DrawRecogResult1()
		{
			RecogResult r = RecogResult as RecogResult;
			if (r == null)
				return;

			if (!r.recZone.IsEmpty)
				base.DrawRectangle(r.recZone, Color.Firebrick, BorderSizeRecogResult);
			// Found zones are drawn in black, car markers as orange crosses and correction zones
			// in their group colour.
			if (r.findZones != null)
			{
				for (int i = 0; i < r.findZones.Length; i++)
					base.DrawRectangle(r.findZones[i], Color.Black, BorderSizeRecogResult);
			}
			if (r.carMarker != null)
			{
				for (int i = 0; i < r.carMarker.Length; i++)
					base.DrawCross(r.carMarker[i].X, r.carMarker[i].Y, MaxLastCars, Color.Orange, 2);
			}
			if (r.correctionsZones != null)
			{
				for (int i = 0; i < r.correctionsZones.Length; i++)
					base.DrawRectangle(r.correctionsZones[i].carNoZone, r.correctionsZones[i].info.GroupСolor, BorderSizeRecogResult);
			}
		}
		//-------------------------------------------------
		//--- Вызывается перед OnResultCame! ------- 
		//-------------------------------------------------
		protected override void OnResultCame(ref ImageInfo2 imageInfo, ref RecogResultBase res)
		{
			// Message subscribers receive the result by reference before the border and the stored
			// numbers are updated.
			RecogResult result = (RecogResult)res;
			Message?.Invoke(ref result);

			//------- Рамка ---------
			if (!result.undefCar && result.correctionsZones != null && result.correctionsZones.Length > 0)
			{
				// Only the first zone sets the border colour. Up to MaxLastCars zones store their
				// plate numbers in _lastCar by position, so with three zones and a limit of two,
				// the third number is not kept.
				for (int i = 0; i < result.correctionsZones.Length; i++)
				{
					if (i == 0)
						BorderColor = result.correctionsZones[i].info.GroupСolor;

					if (i < MaxLastCars)
					{
						//------- запоминаем номер ---------
						if (_lastCar[i] != result.correctionsZones[i].carNo)
							_lastCar[i] = result.correctionsZones[i].carNo;
					}
				}
			}
			else if (result.undefCar)
				BorderColor = CellBase._s_undefCarColor;
			else
				BorderColor = Color.Empty;

			// A result with a non-empty search zone clears the temporary user rectangle.
			if (!result.recZone.IsEmpty)
			{
				if (!TempUserRect.IsEmpty)
					TempUserRect = Rectangle.Empty;
			}
		}
		//-------------------------------------------------------------------------
		protected override Recognizer CreateRecognizer(RecParams param)
		{
			// The server application uses the threaded recognizer, and all other application types
			// use the simple one.
			if (App.ApplicationType == ApplicationType.Server)
				return new RecognizerThreading(param);
			else
				return new RecognizerSimple(param);
		}
		//-------------------------------------------------------------------------
		protected override bool NeedAddImageToRecognizer()
		{
			// Frames are not passed to the recognizer while OnRestart1 is set.
			return !RecognizerControlBase.OnRestart1;
		}
	}
}
