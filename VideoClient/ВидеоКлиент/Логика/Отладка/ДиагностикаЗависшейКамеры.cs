/*
 * Opens a diagnostic dialog for a video input picked in the object tree. Start takes the first
 * selected object, resolves it to its real object and passes it to Process. Process does nothing
 * unless that object is a Видеовход.
 */
using System.Collections.Generic;
using System.Linq;

using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using vi;
using Clients;
using CommonControls.Dialogs;
using Decoders;

namespace ВидеоКлиент.Логика.Отладка
{    
    class ДиагностикаЗависшейКамеры
    {

        public static void Start(ICollection<IОбъектВДереве> objects, DecodersManager decodersManager, ILogSystem logSystem,
                                    IДиалогManager диалогManager)
        {
            IОбъектВДереве item = objects.FirstOrDefault();
            if (item == null)
                return;

            item = item.ОбъектВРеале;
            Process(item as Видеовход, decodersManager, диалогManager, logSystem);            
        }
        
        /// <summary>
        /// Finds the camera's video client on its server by ordinal number and logs a warning if
        /// there is none. It then picks a decoder for the client's current packet type and image
        /// source. The client, its three buffers and that decoder are bound to a ДиагностикаКамеры
        /// dialog, which closes on any result.
        /// </summary>
        public static void Process(Видеовход камера, DecodersManager decodersManager, IДиалогManager диалогManager,
                                    ILogSystem logSystem)
        {
            if (камера == null)
                return;
                        
            TVideoClient client = камера.Сервер.найтиВидеоКлиента(камера.ПорядковыйНомер);
            if (client == null)
            {
                logSystem.log_добавитьСобытие(new Событие("найтиВидеоКлиента(" + камера + ") == null", ТипСобытияEnum.ПРЕДУПРЕЖДЕНИЕ, камера.Маркер));
                return;
            }
            
            IDecoder decoder = decodersManager.ChoiseDecoder(client, null,
                client.OutBuffer.PacketType, (int)client.OutBuffer.ImageHeader.source);
            
            var diagnosticObjects = new List<IDiagnosticObject>();
            diagnosticObjects.Add(client);
            diagnosticObjects.Add(client.OutBuffer);
            diagnosticObjects.Add(client.OutDecodedBuffer);
            diagnosticObjects.Add(client.InDecodedBuffer);
            diagnosticObjects.Add(decoder);
            
            ДиагностикаКамеры диагностикаКамеры = new ДиагностикаКамеры(диалогManager);
            диагностикаКамеры.привязаться(diagnosticObjects);
            диалогManager.показатьДиалог(диагностикаКамеры, (s, m) => { m.закрытьДиалог(); });
        }
    }
}
