using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Cells;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Пишем изображения в avi-файл.
	/// </summary>
	public class ЗаписьAVI
	{
		// Коды ошибок
		const Int32 NO_IMPLEMENTATION_OBJECT = -1;
		const Int32 NO_ERROR_ = 0;
		const Int32 NOT_ALL_PINS_FOUND = 1;
		const Int32 NO_DATA_ = 2;
		const Int32 TIMEOUT = 3;
		const Int32 INVALIG_CODEC_GUID = 4;
		const Int32 CODEC_FIND_PINS_ERROR = 5;
		const Int32 CODEC_CONNECT_PINS_ERROR = 6;
		const Int32 SET_FILE_NAME_ERROR = 7;
		const Int32 RUN_GRAPH_ERROR = 8;
		const Int32 RUN_GRAPH_ERROR_W_CODEC = 9;

		AviWriteErrorHandler hi;

		string имяФайла;

		IVideoPanel videopanel;
		DominationFilter.FilterManager manager;

		public event AviWriteErrorHandler errorsHandling
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {hi += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {hi -= value;}
		}

		/// <summary>
		/// Сколько миллисекунд должен занимать каждый новый кадр.
		/// По умолчанию: 40.
		/// </summary>
		public uint time_gap = 40;
		ulong time = 0;

		ulong sum_time_gap = 0;  // то, что будет записано в AVI-файл в качестве общего времени
		uint sum_frames = 0;     // то, что будет записано в AVI-файл в качестве количестве кадров

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="videopanel">Панель, которая будет рисовать содержимое Cell-ов. Нужна,
		/// чтобы установить виртуальную поверхность. Также по событию VirtualSurfaceInvalidated
		/// этой панели вызывается метод videopanel_VirtualSurfaceInvalidated, для записи кадра.</param>
		public ЗаписьAVI(IVideoPanel videopanel)
		{
			this.videopanel = videopanel;
		}

		/// <summary>
		/// Обработчик события: ошибки при записи avi.
		/// </summary>
		/// <param name = "message">Описание возникшей ошибки.</param>
		public delegate void AviWriteErrorHandler(string message);

		/// <summary>
		/// Начать запись в файл.
		/// </summary>
		/// <param name = "имяФайла">Путь, где будет сохранён получившийся avi-файл.</param>
		/// <param name = "info">Кодек, который требуется использовать для записи. </param>
		public void начать(string имяФайла, CodecInfo info)
		{
			this.имяФайла = имяФайла;
			time = 0;
			sum_time_gap = 0;
			sum_frames = 0;

			manager = new DominationFilter.FilterManager();

			videopanel.ResetVirtualSurfaceTime();
			int code = manager.start(имяФайла, info.codec);

			if (code != NO_ERROR_)
			{
				string msg = getErrorMessage(code);
				throw new Exception(msg);
			}

			videopanel.createVirtualSurface(false, Size.Empty);
			videopanel.VirtualSurfaceInvalidated += videopanel_VirtualSurfaceInvalidated;
		}

		/// <summary>
		/// Остановить запись в файл.
		/// </summary>
		public void закончить()
		{
			videopanel.VirtualSurfaceInvalidated -= videopanel_VirtualSurfaceInvalidated;
			videopanel.destroyVirtualSurface();

			manager.stop();
			manager.Dispose();

			поправитьЗаголовок();
		}

		/// <summary>
		/// Получает по коду ошибки её описание.
		/// </summary>
		/// <param name = "errorCode"></param>
		/// <returns></returns>
		string getErrorMessage(int errorCode)
		{
			string msg = string.Empty;
			switch (errorCode)
			{
				case NO_ERROR_:
					msg = "Нет ошибки.";
					break;

				case NO_IMPLEMENTATION_OBJECT:
					msg = "Ошибка. Предыдущее обращение к механизму записи в avi-файл закончилось неудачно.";
					break;

				case NOT_ALL_PINS_FOUND:
					msg = "Ошибка в фильтрах DirectShow. Попробуйте переустановить DirectX.";
					break;

				case NO_DATA_:
					msg = "Ошибка записи avi-файла: нет данных для записи.";
					break;

				case TIMEOUT:
					msg = "Ошибка записи avi-файла: очередной кадр не был записан, либо запись происходит очень долго.";
					break;

				case INVALIG_CODEC_GUID:
					msg = "Ошибка создания компрессора. Попробуйте зарегистрировать компрессор снова.";
					break;

				case CODEC_FIND_PINS_ERROR:
					msg = "Выбранный компрессор не подходит: нет поддержки нужного формата данных.";
					break;

				case CODEC_CONNECT_PINS_ERROR:
					msg = "Выбранный компрессор не подходит.";
					if (manager.HResult() != 0)
						msg += ' ' + MyMenu.Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
					break;

				case SET_FILE_NAME_ERROR:
					msg = "Ошибка при открытии avi-файла.";
					if (manager.HResult() != 0)
						msg += ' ' + MyMenu.Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
					break;

				case RUN_GRAPH_ERROR:
					msg = "Ошибка при старте DirectShow.";
					if (manager.HResult() != 0)
						msg += ' ' + MyMenu.Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
					break;

				case RUN_GRAPH_ERROR_W_CODEC:
					msg = "Ошибка при старте DirectShow.";
					if (manager.HResult() != 0)
						msg += ' ' + MyMenu.Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
					msg += " Попробуйте настроить компрессор иначе.";
					break;

				default:
					msg = "Неизвестная ошибка.";
					if (manager.HResult() != 0)
						msg += ' ' + MyMenu.Shell.hresult2string(manager.HResult(), System.Threading.Thread.CurrentThread.CurrentCulture);
					break;
			}
			return msg;
		}

		/// <summary>
		/// Записать заголовок.
		/// </summary>
		void поправитьЗаголовок()
		{
			if (sum_time_gap == 0)
				return;

			// открываем файл
			try
			{
				FileStream file = new FileStream(имяФайла, FileMode.Open, FileAccess.Write);
				BinaryWriter writer = new BinaryWriter(file);

				writer.Seek(128, SeekOrigin.Begin);
				writer.Write((ulong) 1000);

				writer.Seek(132, SeekOrigin.Begin);
				writer.Write(sum_frames*1000000ul/sum_time_gap);

				writer.Close();
				file.Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Добавляет кадр в видеопоток.
		/// </summary>
		void videopanel_VirtualSurfaceInvalidated(IntPtr data, int pitch)
		{
			ulong t = videopanel.VirtualSurfaceTime;
			// определяем gap
			if (time!=0)
                time_gap = (uint)(t - time);
			else
				time_gap = 40;

            // корректируем его
			if (time_gap < 40) time_gap = 40; // 40 мс - 25 кадров в секунду
			else 
				if (time_gap > 1000) time_gap = 1000;

			time = t;

			sum_time_gap += time_gap;
			sum_frames++;

			int code = manager.pushImage(data, pitch, time_gap);
			if ((code != NO_ERROR_) && (hi != null))
				hi(getErrorMessage(code));
		}

		/// <summary>
		/// Записать аудио-данные.
		/// </summary>
		public unsafe void PushWave(void* data, int size, uint time)
		{
			manager.pushWave(new IntPtr(data), size, time);
		}

		/// <summary>
		/// Зарегистрированные в системе компрессоры.
		/// </summary>
		public static ArrayList Filters
		{
			get
			{
				ArrayList list = new ArrayList();
				FilterEnumeration filterEnum = new FilterEnumeration(list);
				DominationFilter.FilterManager.EnumFilters(new EnumFiltersCallbackHandler(filterEnum.EnumFiltersCallback));
				return list;
			}
		}

		/// <summary>
		/// By default, codecs do not have configuration interface, but there can be some most well known codecs wich could also be configured. 
		/// If options are available, you can check it and show a dialog.
		/// </summary>
		/// <param name = "codec">Полученный кодек.</param>
		/// <returns></returns>
		public static bool фильтрНастраивается(IntPtr codec)
		{
			return DominationFilter.FilterManager.filterConfigAvailable(codec);
		}

		/// <summary>
		/// Shows the configure dialog of the filter.
		/// </summary>
		public static void ОтобразитьНастройки(IntPtr codec, IntPtr hwnd)
		{
			DominationFilter.FilterManager.ShowFilterConfigDialog(codec, hwnd);
		}

		class FilterEnumeration
		{
			ArrayList list;
			public FilterEnumeration(ArrayList list)
			{
				this.list = list;
			}
			public void EnumFiltersCallback(string name, IntPtr codec)
			{
				list.Add(new CodecInfo(name, codec));
			}
		}
		delegate void EnumFiltersCallbackHandler(string name, IntPtr codec);

		public delegate long getTimeHandler();
	}

	/// <summary>
	/// Кодек для записи видео в указанный формат.
	/// </summary>
	public struct CodecInfo
	{
		public string name;
		public IntPtr codec;

		public CodecInfo(string name, IntPtr codec)
		{
			this.name = name;
			this.codec = codec;
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Освобождает память, выделенную под указатель Codec.
		/// Вызов после окончания работы с этим кодеком, либо после
		/// остановки приложения.
		/// </summary>
		public void ReleaseCodec()
		{
			if (codec != IntPtr.Zero)
			{
				Marshal.Release(codec);
				codec = IntPtr.Zero;
			}
		}
	}
}
