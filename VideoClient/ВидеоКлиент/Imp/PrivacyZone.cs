/*
 * Reads and writes a camera's single rectangular privacy mask, stored as four integer settings: X,
 * Y, width and height. A negative value in any of them means there is no mask, and Clear produces
 * that state by writing -1 to all four. On servers whose version supports DahuaNew, the stored X
 * is 8 higher than the X callers see.
 */
using System.Drawing;

namespace ВидеоКлиент.Imp
{
    // скрытие камеры
    public class PrivacyZone
    {
        Видеовход камера;
        /// <summary>
        /// Read once from the server version when the zone is constructed.
        /// </summary>
        bool dahuaNew;

        public Видеовход Камера
        {
            get { return камера; }
        }

        const string privmaskX = "privmaskX";
        const string privmaskY = "privmaskY";
        const string privmaskH = "privmaskH";
        const string privmaskW = "privmaskW";

        public PrivacyZone(Видеовход камера)
        {
            this.камера = камера;
            dahuaNew = камера.Сервер.Версия.Поддерживаем_DahuaNew;
        }

        public Rectangle PrivacyRectangle
        {
            get
            {
                int x = камера.получитьНастройкуInt(privmaskX);
                int y = камера.получитьНастройкуInt(privmaskY);
                int w = камера.получитьНастройкуInt(privmaskW);
                int h = камера.получитьНастройкуInt(privmaskH);
                // Any negative part gives Rectangle.Empty, as after Clear. The check uses stored
                // values, before the DahuaNew shift. For example, stored X 108 reads as 100.
                if (x < 0 || y < 0 || w < 0 || h < 0)
                    return Rectangle.Empty;
                if (dahuaNew)
                    x -= 8;
                return new Rectangle(x, y, w, h);
            }
            set
            {
                // For servers that support DahuaNew, X is stored 8 higher than given, and the
                // getter removes those 8 again, so a read after a write shows the same X.
                if (dahuaNew)
                    value.X += 8;

                // Each part is written only when it differs from the stored value, so assigning an
                // unchanged rectangle changes no settings.
                if (value.X != камера.получитьНастройкуInt(privmaskX))
                    камера.изменитьНастройку(privmaskX, value.X);

                if (value.Y != камера.получитьНастройкуInt(privmaskY))
                    камера.изменитьНастройку(privmaskY, value.Y);

                if (value.Width != камера.получитьНастройкуInt(privmaskW))
                    камера.изменитьНастройку(privmaskW, value.Width);

                if (value.Height != камера.получитьНастройкуInt(privmaskH))
                    камера.изменитьНастройку(privmaskH, value.Height);
            }
        }

        /// <summary>
        /// Writes -1 to all four parts unconditionally, without the DahuaNew shift, so the getter
        /// then returns Rectangle.Empty.
        /// </summary>
        public void Clear()
        {
            камера.изменитьНастройку(privmaskX, -1);
            камера.изменитьНастройку(privmaskY, -1);
            камера.изменитьНастройку(privmaskW, -1);
            камера.изменитьНастройку(privmaskH, -1);
        }
    }
}
