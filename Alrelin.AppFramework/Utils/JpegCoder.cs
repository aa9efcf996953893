using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Alrelin.AppFramework.Utils
{
  ///<summary>
  /// Кодировщик изображений в JPEG
  ///</summary>
  public class JpegCoder
  {
    /// <summary>
    /// Качеситво компреси по умолчанию
    /// </summary>
    const int DefaultQuality = 40;

    /// <summary>
    /// Для синхронизации
    /// </summary>
    static object _instanceSync = new object();

    ///<summary>
    /// Returns singleton instance of <see cref="JpegCoder"/>
    /// <example>
    /// 	<code lang="CS">
    /// 		JpegCoder.Instance.SaveBitmapToStream(bitmap);
    /// 	</code>
    /// </example> 
    ///</summary>
    public static JpegCoder Instance
    {
      get
      {
        // This is double-checked locking: the volatile field lets the first check run without the
        // lock, and the second check inside the lock stops two threads from each building an
        // instance.
        if (_instance == null)
        {
          lock (_instanceSync)
          {
            if (_instance == null)
            {
              _instance = new JpegCoder();
            }
          }
        }

        return _instance;
      }
    }
    private static volatile JpegCoder _instance;

    private JpegCoder()
    {
      ImageCodecInfo[] encoders = ImageCodecInfo.GetImageDecoders();
      // The codec is picked by its position in the array returned by GDI+, not by its MIME type,
      // so this depends on that array's order.
      _jpegCodecInfo = encoders[1];

      // This goes through the setter so that _codecParams is built before any save can run.
      Quality = DefaultQuality;
    }

    ///<summary>
    /// Степень компрессии изображения (от 1 до 100)
    ///</summary>
    public int Quality
    {
      get { return _quality; }

      set
      {
        if (value < 1 || value > 100)
        {
          throw new ArgumentOutOfRangeException("Quality", "Качество сжатия должно быть от 1 до 100");
        }

        _quality = value;
        // GDI+ expects the quality parameter as a long, so the int is widened here; for example
        // Quality = 40 gives one parameter with the value 40L.
        EncoderParameter qParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)_quality);
        // Создание экземпляра класса EncoderParameters, массив из QualityParam
        _codecParams = new EncoderParameters(1);
        _codecParams.Param[0] = qParam;
      }
    }
    private int _quality;

    private EncoderParameters _codecParams;
    private ImageCodecInfo _jpegCodecInfo;

    /// <summary>
    /// Сохраняет битмап в поток
    /// </summary>
    public MemoryStream SaveBitmapToStream(Bitmap btm)
    {
      MemoryStream str = new MemoryStream();

      // The JPEG is written from a copy, so the caller's bitmap is never saved directly and stays
      // under the caller's control.
      using (Bitmap tmpBmp = new Bitmap(btm))
      {
        tmpBmp.Save(str, _jpegCodecInfo, _codecParams);
      }

      //Сбрасываем позицуиб
      str.Position = 0;

      // The caller owns the returned stream and must dispose it; its position is already at 0, so
      // it can be read right away.
      return str;
    }

    /// <summary>
    /// Сохраняет битмап в поток
    /// </summary>
    public void SaveBitmapToStream(Bitmap btm, Stream stream)
    {
      // Unlike the other overload, this one writes at the stream's current position and leaves the
      // position where the write ended.
      try
      {
        using (Bitmap tmpBmp = new Bitmap(btm))
          tmpBmp.Save(stream, _jpegCodecInfo, _codecParams);
      }
      catch (InvalidOperationException)//Гдено что баг .NET, лечиться пересозданием картинки
      {
        // The retry clones the bitmap first and then copies it, so the failing original is never
        // drawn from directly a second time.
        using (Bitmap tmpBmp1 = (Bitmap)btm.Clone())
          using (Bitmap tmpBmp2 = new Bitmap(tmpBmp1))
            tmpBmp2.Save(stream, _jpegCodecInfo, _codecParams);
      }
    }
  }
}
