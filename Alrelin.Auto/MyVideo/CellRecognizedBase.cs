/*
 * Connects a display cell to a recognizer and to the image dispatcher that feeds it frames.
 * RecStart builds the recognizer through the overridable CreateRecognizer, hooks its result and
 * bitmap events, subscribes to dispatcher frames and, for a correct channel, asks the subscriber
 * for the camera stream. RecStop undoes these steps, and RecRestart swaps in a fresh recognizer
 * with the same settings. Frames that match the subscribed host and camera go to the recognizer,
 * and a car queued by AddCarToDatabase with waiting enabled is completed from the next such frame
 * under _waitedCarLock. Results are stored before subclass hooks run, so drawing code reads them
 * through RecogResult.
 */
using Domination;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.DominationUtils;
using Alrelin.Auto;
using Alrelin.Auto.Core;
using static Alrelin.Auto.Core.Library;
using Alrelin.AppFramework;
using Alrelin.Common.Video;
using Alrelin.DominationWrapper;
using System.Drawing;
using Alrelin.Common.Core;
using System;

namespace Alrelin.Auto.MyVideo
{
	//*******************************************************
	public abstract partial class CellRecognizedBase : CellBase
	{
		//---------------------------------------------------------------------
		public event BitmapHandler BitmapCallback;
		//--------------------------------------------------
		public virtual bool IsEmpty
		{
			// An absent or disabled recognizer counts as empty, and an empty cell is not
			// focusable.
			get { return (_recognizer == null) || !_recognizer.Enabled; }
		}

		public bool IsRun
		{
			get
			{
				if (_recognizer == null)
					return false;
				return _recognizer.IsRun;
			}
		}

		protected RecogResultBase RecogResult { get { return _recogResult; } }
		//--------------------------------------------------
		void CheckCallback()
		{
			// Called whenever focus or working mode changes, so the callback flag follows both;
			// with no recognizer there is nothing to switch.
			if (_recognizer == null)
				return;

			if (Focus && !IsWorkingMode) // имеет фокус и активирован режим конфигурации
				_recognizer.CallbackNeeded = true;
			else
				_recognizer.CallbackNeeded = false;
		}
		//--------------------------------------------------
		public override bool Focusable
		{
			get { return !IsEmpty; }
		}
		//--------------------------------------------------
		protected override void OnFocusChanged()
		{
			CheckCallback();
		}
		//--------------------------------------------------
		public override int ChannelIndex
		{
			// -1 signals that no recognizer is attached yet.
			get { return _recognizer == null ? -1 : _recognizer.RecognitionParams.channelIndex; }
		}
		//--------------------------------------------------
		protected override void SaveScreenshotInternal(ref ImageInfo2 image)
		{
			string folder = DCRServerOptions.ScreenshotFolder;
			var dt = DateTime.Now;
			// Builds "<folder>\<channel> <date> H_M_S.jpg", with slashes in the short date turned
			// into dots and the time parts not zero-padded; for example, 9:05:07 gives "9_5_7".
			var file = String.Format("{0}\\{1} {2} {3}_{4}_{5}.jpg", folder, _recognizer.ChannelName, dt.ToShortDateString().Replace('/', '.'), dt.Hour, dt.Minute, dt.Second);
			using (Bitmap bmp = BitmapCreator.CreateBitmapUncompressed(ref image))
			{
				// Исправление бага #001449, старый QueryEx 2.01 обрабатывает через 1 строку
				if (bmp.Width == 704 || bmp.Width == 768)
				{
					if (bmp.Height == 288)
					{
						// Such frames are stretched to twice their height and saved instead of the
						// original, so 704x288 becomes 704x576; the return skips the plain save
						// below.
						using (Bitmap bmp2 = new Bitmap(bmp, new Size(bmp.Width, bmp.Height * 2)))
						{
							bmp2.Save(file);
							return;
						}
					}
				}

				bmp.Save(file);
			}
		}
		//--------------------------------------------------
		public override void SetNewUserRectangle(Rectangle rect)
		{
			// The new visible zone is applied to the recognizer first, and its updated parameters
			// are then written through OptionsRequester.
			_recognizer.SetNewZoneVisio(rect);
			OptionsRequester.SetRecParams(_recognizer.RecognitionParams);
		}
		//--------------------------------------------------
		public override bool IsWorkingMode
		{
			get
			{
				if (_recognizer == null)
					return false;

				return _recognizer.IsWorkingMode;
			}
			set
			{
				if (_recognizer == null)
					return;

				_recognizer.IsWorkingMode = value;

				// The callback flag is recomputed because it depends on working mode as well as
				// focus.
				CheckCallback();
			}
		}
		//--------------------------------------------------
		public void FlushDatabase()
		{
			if (_recognizer != null)
				_recognizer.Flush();
		}
		//--------------------------------------------------
		public void RecStart(IImageDispatcher6 imageDispather, ChannelDescription channel, ISubscriber subscr)
		{
			// The host, camera index and subscriber are stored so that RecStop and the FPS setter
			// address the same camera, and so that incoming frames can be filtered.
			_subscrHost.ip = channel.ip;
			_subscrHost.port = channel.port;
			_subscrCamIndex = channel.camIndex;
			_subscr = subscr;
			_imageDisp = imageDispather;
			_correctSubscribe = channel.Correct;

			//-------------------------
			RecParams param = OptionsRequester.GetRecParams(_config, channel.channelIndex);
			param.channelIndex = channel.channelIndex;
			param.ch_id = channel.ch_id;

			// A subclass must supply the recognizer, because the base CreateRecognizer returns
			// null.
			_recognizer = CreateRecognizer(param);
			_recognizer.ResultCame += new ImageAndResultDelegate(recognizer_ResultCame);
			_recognizer.BitmapCallback += new BitmapHandler(recognizer_BitmapCallback);

			//-------------------
			_imageDisp.ImageRecieved2 += new ImageRecievedHandler2(disp_ImageRecieved);

			Reset();

			if (_correctSubscribe)
			{
				int fps = param.fps;
				// The camera is requested at the frame rate stored in the parameters; a channel
				// not marked correct is neither added here nor refused in RecStop.
				_subscr.AddCam(_subscrHost, _subscrCamIndex, fps);
			}
		}

		protected virtual Recognizer CreateRecognizer(RecParams param)
		{
			return null;
		}
		//--------------------------------------------------
		public void RecRestart()
		{
			if (_recognizer == null)
				return;

			// Any car still waiting for an image is released before the recognizer is replaced.
			if (_waitedImageCarDsc != null)
			{
				lock (_waitedCarLock)
				{
					ReleaseWaitedCar();
				}
			}

			OnRecStop();

			// The parameters, callback flag and working mode are captured from the old recognizer
			// and applied to the new one, so a restart keeps the cell's settings.
			RecParams oldParam = _recognizer.RecognitionParams;
			bool callback = _recognizer.CallbackNeeded;
			bool inWorkMode = _recognizer.IsWorkingMode;
			// Removing a newly created delegate works because delegates compare by target and
			// method. The frame handler is detached before the swap and reattached only after the
			// new recognizer is wired.
			_imageDisp.ImageRecieved2 -= new ImageRecievedHandler2(disp_ImageRecieved);
			if (_recognizer.IsRun)
				_recognizer.Stop();
			_recognizer.ResultCame -= new ImageAndResultDelegate(recognizer_ResultCame);
			_recognizer.BitmapCallback -= new BitmapHandler(recognizer_BitmapCallback);
			_recognizer = null;
			_recognizer = CreateRecognizer(oldParam);
			_recognizer.IsWorkingMode = inWorkMode;
			_recognizer.CallbackNeeded = callback;

			_recognizer.ResultCame += new ImageAndResultDelegate(recognizer_ResultCame);
			_recognizer.BitmapCallback += new BitmapHandler(recognizer_BitmapCallback);
			_imageDisp.ImageRecieved2 += new ImageRecievedHandler2(disp_ImageRecieved);
		}
		//--------------------------------------------------
		public void RecStop()
		{
			// Teardown order: stop incoming frames, refuse the camera stream, clear the stored
			// result and focus, release any waiting car, let the subclass clean up, then detach
			// and stop the recognizer before the cell is reset.
			_imageDisp.ImageRecieved2 -= new ImageRecievedHandler2(disp_ImageRecieved);

			if (_correctSubscribe)
				_subscr.RefuseCam(_subscrHost, _subscrCamIndex);

			_recogResult = null;
			Focus = false;

			if (_waitedImageCarDsc != null)
			{
				lock (_waitedCarLock)
				{
					ReleaseWaitedCar();
				}
			}

			OnRecStop();

			_recognizer.ResultCame -= new ImageAndResultDelegate(recognizer_ResultCame);
			_recognizer.BitmapCallback -= new BitmapHandler(recognizer_BitmapCallback);
			_recognizer.Stop();
			_recognizer = null;

			Reset();
			// Marks the cell for initialization, so it can later be started again with RecStart.
			SetCellInitializationNeeded();
		}

		protected virtual void OnRecStop()
		{ }
		//--------------------------------------------------		
		void recognizer_ResultCame(ref ImageInfo2 imageInfo, RecogResultBase result)
		{
			// The result is stored before OnResultCame runs, so overrides and drawing code see it
			// through RecogResult; the frame is added to the cell afterwards.
			_recogResult = result;
			OnResultCame(ref imageInfo, ref result);
			AddImage(ref imageInfo);
		}

		//--------------------------------------------------
		protected virtual void OnResultCame(ref ImageInfo2 imageInfo, ref RecogResultBase result)
		{

		}
		//--------------------------------------------------
		public RecParams RecognitionParams { get { return _recognizer.RecognitionParams; } }

		public void SetRecParams(TNumInitParam param)
		{
			_recognizer.SetNewRecParamsWithoutZoneVizio(param);
		}

		public int FPS
		{
			set
			{
				// Values are clamped to 1..25, so 0 becomes 1 and 30 becomes 25. The result goes
				// to the recognizer and, for a correct channel, to the dispatcher as the camera
				// speed.
				if (value < 1)
					value = 1;
				else if (value > 25)
					value = 25;

				// Запоминаем новый FPS и устанавливаем в рекогнайзере
				_recognizer.RememberFps(value);

				if (_correctSubscribe)
					_imageDisp.setSpeed(_subscrHost, _subscrCamIndex, value);
			}
		}

		public int RecInterval
		{
			set
			{
				// Values are clamped to 0..25, so a negative interval becomes 0.
				if (value < 0)
					value = 0;
				else if (value > 25)
					value = 25;

				_recognizer.SetRecInterval(value);
			}
		}
		//--------------------------------------------------
		protected virtual bool NeedAddImageToRecognizer()
		{
			return true;
		}
		//-------
		void disp_ImageRecieved(ref ImageInfo2 imageInfo)
		{
			// Only the host IP and camera index are compared; the port is not part of the match.
			if ((imageInfo.camHost.ip == _subscrHost.ip) && (imageInfo.camIndex == _subscrCamIndex) && NeedAddImageToRecognizer())
			{
				_recognizer.AddImage(ref imageInfo);

				// The unlocked check avoids taking the lock on every frame. The second check
				// inside the lock handles a car that another thread released in between.
				if (_waitedImageCarDsc != null)
				{
					lock (_waitedCarLock)
					{
						if (_waitedImageCarDsc != null)
						{
							// The frame is turned into JPEG images of the car and of the plate
							// rectangle reported by the recognizer; the car is then written to the
							// database and its reference is dropped.
							AddImageToCar(_waitedImageCarDsc, ref imageInfo);
							_recognizer.AddCarToDatabase(_waitedImageCarDsc);
							ReleaseWaitedCar();
						}
					}
				}
			}
		}
		//--------------------------------------------------
		private void ReleaseWaitedCar()
		{
			// Release balances the AddRef taken in AddCarToDatabase, and clearing the field
			// prevents a second release.
			if (_waitedImageCarDsc != null)
			{
				_waitedImageCarDsc.Release();
				_waitedImageCarDsc = null;
			}
		}
		//--------------------------------------------------
		private void AddImageToCar(CarDescription car, ref ImageInfo2 imageInfo)
		{
			Rectangle rect = _recognizer.GetRectangleCarNoSize();

			BitmapCreator.CreateJpegBitmap(ref imageInfo, rect, ref car.carImage, ref car.carNoImage);
		}
		//-------
		void recognizer_BitmapCallback(byte[] binBitmap, int angle, int height)
		{
			// Forwards recognizer bitmaps to the cell's own subscribers; nothing happens if none
			// are attached.
			if (BitmapCallback != null)
				BitmapCallback(binBitmap, angle, height);
		}
		//--------------------------------------------------
		public void AddCarToDatabase(CarDescription car, bool needWaitCarImage)
		{
			// With waiting, the car gets an extra reference and is held until the next matching
			// frame. A car that is already waiting is released and replaced, so only one waits at
			// a time. Without waiting, the car is written at once.
			if (needWaitCarImage)
			{
				lock (_waitedCarLock)
				{
					ReleaseWaitedCar();
					car.AddRef();
					_waitedImageCarDsc = car;
				}
			}
			else
				_recognizer.AddCarToDatabase(car);
		}
		//--------------------------------------------------
	}
}
