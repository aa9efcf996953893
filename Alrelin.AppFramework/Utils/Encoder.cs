using System.Text;

namespace Alrelin.AppFramework.Utils
{
    /// <summary>
    /// Енкодер
    /// </summary>
    public abstract class Encoder
    {
      private static Encoding _encoder;

      /// <summary>
      /// Системный кодировщик
      /// </summary>
      public static Encoding Enc
      {
        get { return _encoder; }
      }
      static Encoder()
      {//Инициализация системного кодировщика
        // Every user of Enc shares this one UTF-7 encoding, so both ends of any exchange that uses
        // it must decode with UTF-7 as well.
        _encoder = new UTF7Encoding();
      }
    }
}
