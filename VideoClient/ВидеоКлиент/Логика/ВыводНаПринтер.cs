/*
 * Prints one video frame with a caption block giving time, date, camera and server. When called
 * off the panel's UI thread, печать re-posts itself there with a clone of the bitmap. On the UI
 * thread it stores the bitmap in a field, builds a portrait PrintDocument named after the camera
 * and prints it. pd_PrintPage draws the stored bitmap scaled to the page margins and writes the
 * caption below it through StringsPrinter. Success and failure are both reported to the log
 * system, and the bitmap is disposed once printing ends, whether or not it succeeded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using vi;

namespace ВидеоКлиент.Логика
{
    public class ВыводНаПринтер
    {
        private readonly Domination.VideoOutput.IVideoCell ячейка;

        public struct Заголовок
        {
            public DateTime Время;
            public string Камера;
            public string Сервер;
        }

        private readonly Заголовок заголовок;
        private readonly ILogSystem logSystem;
        private readonly Control videoPanel;

        public ВыводНаПринтер(Domination.VideoOutput.IVideoCell ячейка, Заголовок заголовок, Control videoPanel, ILogSystem logSystem)
        {
            this.ячейка = ячейка;
            this.заголовок = заголовок;
            this.logSystem = logSystem;
            this.videoPanel = videoPanel;
        }
        #region bitmap

public void печать(Bitmap bmp)
        {
            if (videoPanel.InvokeRequired)
            {
                // A clone is marshalled, so the UI-thread call works on and later disposes its own
                // copy, while the caller's bitmap is left untouched on this path.
                videoPanel.BeginInvoke(new printHandler(печать), bmp.Clone());
                return;
            }
            // pd_PrintPage reads the frame from this field, so it must be set before Print is
            // called.
            this.bmp = bmp;
            
            try
            {
                var pd = new System.Drawing.Printing.PrintDocument
                {
                    DocumentName = заголовок.Камера,
                    DefaultPageSettings =
                            {
                                Landscape = false
                            }
                };

                pd.PrintPage += pd_PrintPage;

                pd.Print();
                var mess = string.Format("Печать изображения с камеры \"{0}\" с сервера \"{1}\"",
                    заголовок.Камера, заголовок.Сервер);

                logSystem.log_добавитьСобытие(new Событие(mess, ТипСобытияEnum.Отладка));
            }
            catch (Exception ex)
            {
                var mess = String.Format("Ошибка при печати изображения: {0}", ex.Message);

                logSystem.log_добавитьСобытие(new Событие(mess, ТипСобытияEnum.Ошибка));
            }
            finally
            {
                // Disposed whatever the outcome, so печать takes ownership of the bitmap it
                // receives on the UI thread.
                bmp.Dispose();
            }
        }

        /// <summary>
        /// Frame being printed, shared between печать and the PrintPage handler.
        /// </summary>
        Bitmap bmp;
        delegate void printHandler(Bitmap bmp);

        private void pd_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
        {
            var r = Rectangle.Empty;
            if (ev.PageSettings.Landscape)
            {
                // Landscape keeps the full margin height and scales the width by the aspect ratio:
                // a 640x480 bitmap in a 600-high margin gets width 600/480*640 = 800.
                r = new Rectangle(ev.MarginBounds.Left, ev.MarginBounds.Top,
                    (int)(ev.MarginBounds.Height/(double) bmp.Height*bmp.Width), ev.MarginBounds.Height);
            }
            else
            {
                // Portrait keeps the full margin width and scales the height: a 640x480 bitmap in
                // a 650-wide margin gets height 650/640*480 = 487.5, truncated to 487.
                r = new Rectangle(ev.MarginBounds.Left, ev.MarginBounds.Top,
                    ev.MarginBounds.Width, (int)(ev.MarginBounds.Width/(double) bmp.Width*bmp.Height));
            }
            ev.Graphics.DrawImage(bmp, r);

            // Captions start at the image's bottom edge; the column width is measured once from a
            // label-sized sample string, so the values in column 2 line up past the labels.
            var stringsPrinter = new StringsPrinter(ev.Graphics, new Font("Arial", 12), r.Bottom, ev.MarginBounds.Left, "Сервер:__");

            stringsPrinter.newLine();
            stringsPrinter.print("Время:");

            // DateTime.MinValue marks an unknown time: the label is still printed, but its value
            // is left blank.
            if (заголовок.Время != DateTime.MinValue)
                stringsPrinter.printColumn(2, заголовок.Время.ToLongTimeString());

            stringsPrinter.newLine();
            stringsPrinter.print("Дата:");

            if (заголовок.Время != DateTime.MinValue)
                stringsPrinter.printColumn(2, заголовок.Время.Date.ToLongDateString());

            stringsPrinter.newLine();
            stringsPrinter.printLine("Камера:", заголовок.Камера);
            stringsPrinter.printLine("Сервер:", заголовок.Сервер);

            // The frame and caption fit on one page, so the job ends after this page.
            ev.HasMorePages = false;
            bmp.Dispose();
        }

        #endregion

        /// <summary>
        /// Writes rows of text on a Graphics, moving a vertical cursor down from the given top
        /// offset; columns are a fixed width apart.
        /// </summary>
        private class StringsPrinter
        {
            float отступСверху;
            float отступСлева;
            float отступСледующейКолонки;

            readonly Graphics g;
            readonly Font printFont;
            
            public StringsPrinter(Graphics g, Font printFont, int отступСверху, int отступСлева, string строкаКолонки)
            {
                this.g = g;
                this.printFont = printFont;
                this.отступСверху = отступСверху;
                this.отступСлева = отступСлева;
                this.отступСледующейКолонки = g.MeasureString(строкаКолонки, printFont).Width;
            }
            
            /// <summary>
            /// Draws the strings in successive columns, then advances one line; a null or empty
            /// entry leaves its column blank but still shifts the next one.
            /// </summary>
            public void printLine(params string[] strings)
            {
                var отступ = отступСлева;
                foreach (var s in strings)
                {
                    if (!string.IsNullOrEmpty(s))
                        g.DrawString(s, printFont, Brushes.Black, отступ, отступСверху);

                    отступ += отступСледующейКолонки;
                }
                
                отступСверху += printFont.GetHeight(g);
            }

            /// <summary>
            /// Draws in the first column without advancing, so printColumn can add to the same row
            /// before newLine is called.
            /// </summary>
            public void print(string s)
            {
                if (!string.IsNullOrEmpty(s))
                    g.DrawString(s, printFont, Brushes.Black, отступСлева, отступСверху);
            }

            /// <summary>
            /// Columns are 1-based: column 1 sits at the left offset, and column 2 sits one column
            /// width to the right.
            /// </summary>
            public void printColumn(int column, string s)
            {
                if (!string.IsNullOrEmpty(s))
                    g.DrawString(s, printFont, Brushes.Black, отступСлева + (column - 1) * отступСледующейКолонки, отступСверху);
            }

            /// <summary>
            /// Перейти к печати на следующей строке. Используется, если в предыдущей строке начали печатать по колонкам.
            /// </summary>
            public void newLine()
            {
                отступСверху += printFont.GetHeight(g);
            }
        }
    }
}
