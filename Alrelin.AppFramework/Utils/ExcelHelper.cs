/*
 * Writes the rows of a ListView to a file as an HTML table with a UTF-8 meta header. The header
 * row is written first, and it records which column is titled "Время". Each body row then turns
 * column 0's image index into a Russian access label, reformats the time column and copies the
 * other subitems as they are. The whole text is built in memory and written in one go. A file
 * error is shown in a message box instead of being thrown.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace Alrelin.AppFramework.Utils
{
    public class ExcelHelper
    {
        public static void SaveXLS(ListView view, string filename)
        {
            StringBuilder sb = new StringBuilder();

            #region create Header
            sb.Append("<META HTTP-EQUIV=\"Content-Type\" CONTENT=\"text/html; charset=UTF-8\">\n");
            sb.Append("<table cellspacing=\"0\" rules=\"all\" border=\"1\" id=\"");
            sb.Append("C_e_r_b_e_r_Export\" style=\"border-collapse:collapse;\">\n");
            //сделаем заголовок таблицы
            sb.Append("<tr>");
            // This stays -1 when no header reads "Время", so no body cell gets the time
            // formatting.
            int num = -1;
            for (int i = 0; i < view.Columns.Count; i++)
            {
                sb.Append("<td>");
                sb.Append("<B>");
                if (view.Columns[i].Text == "Время")
                {
                    //запомним номер колонки для вывода времени
                    num = i;
                }
                // Column 0 always gets the fixed header "Доступ", whatever its own text, because
                // its cells hold the access label built from the image index.
                if (i == 0)
                {
                    sb.Append("Доступ");
                }
                else
                {
                    sb.Append(view.Columns[i].Text);
                }
                sb.Append("</B>\n");
                sb.Append("</td>");
            } 
            sb.Append("</tr>\n");
            #endregion

            #region create table body
            // Each item gives one row and reads SubItems by column index, so every item needs at
            // least as many subitems as the list has columns.
            for (int k = 0; k < view.Items.Count; k++)
            {
                sb.Append("<tr>");
                for (int e = 0; e < view.Columns.Count; e++ )
                {
                    sb.Append("<td>");
                    // This branch is tested first, so if the time column were column 0, the access
                    // label would win over the time formatting.
                    if( e == 0) 
                    {
                        //колонка с доступом, выведем текстом
                        int imgInd = view.Items[k].ImageIndex;
                        string imgText;
                        // Image indexes 0, 1 and 2 map to three access states. Any other value,
                        // including -1 for an item without an image, falls back to the unknown
                        // label.
                        switch (imgInd)
                        {
                            case 0:
                                imgText = "разрешен";
                                break;
                            case 1:
                                imgText = "запрещен";
                                break;
                            case 2:
                                imgText = "игнорировать";
                                break;
                            default:
                                imgText = "неизвестно";
                            break;
                        }
                        sb.Append(imgText);
                    }
                    else
                        if( e == num )
                        {
                            //колонка со временем, отформатируем по русски
                            DateTime dt = DateTime.Parse(view.Items[k].SubItems[e].Text);
                            // DateTime.Parse uses the current culture and throws on text it cannot
                            // read. The output has no zero padding, so day 5, month 3, hour 9 and
                            // minute 7 become "5.3.<year> 9:7".
                            sb.Append(string.Format("{0}.{1}.{2} {3}:{4}", dt.Day, dt.Month, dt.Year, dt.Hour, dt.Minute));
                        }
                        else
                        {
                            //в остальных случаях все по простому
                            sb.Append(view.Items[k].SubItems[e].Text);
                        }
                    sb.Append("</td>\n");
                }
                sb.Append("</tr>\n");
            }
            
            #endregion
            sb.Append("</TABLE>\n");

            // Only IOException is caught and shown to the user, after which the method returns
            // without a file; other exceptions pass to the caller.
            try
            {
                //попробуем создать файл
                StreamWriter sw = new StreamWriter(filename);
                sw.Write(sb.ToString());
                sw.Close();
            }
            catch(IOException exc)
            {
                MessageBox.Show(string.Format("Файл отчета не создан\r\n{0}", exc.Message), "Ошибка при создании файла отчета");
            }
        }
    }
}
