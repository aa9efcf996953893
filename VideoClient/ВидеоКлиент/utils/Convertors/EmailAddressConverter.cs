/*
 * Cleans a typed list of e-mail addresses into one semicolon-separated string, dropping entries
 * that MailAddress rejects and logging each rejection when the context supplies a log service.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Net.Mail;

namespace ВидеоКлиент.utils.Convertors
{
    public class EmailAddressConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var log = context != null ? (vi.ILogSystem)context.GetService(typeof(vi.ILogSystem)) : null;
            if (value != null)
            {
                var result = string.Empty;
                foreach (var address in value.ToString().Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    try
                    {
                        // The constructed address is discarded; the constructor serves only as a
                        // format check that throws on bad input.
                        new MailAddress(address);
                        result += address + ";";
                    }
                    catch (Exception) 
                    {
                        if (log != null)
                            log.log_добавитьСобытие(new vi.Событие(String.Format("Адрес \"{0}\" задан неверно.", address), vi.ТипСобытияEnum.Ошибка, null, null));
                    }
                return result.TrimEnd(';');
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
