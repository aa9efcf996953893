/*
 * Declares server callbacks: a plain one, one for replacement with the old host, and a cancelable
 * IP change request through CancelEventArgs. Two more cover monitor changes with an archive flag
 * and access errors with the resource and its marker.
 */
using System.ComponentModel;
using Domination.Net;
using vi;

namespace ВидеоКлиент.Imp
{
    public delegate void СерверHandler(Сервер сервер);
    public delegate void ЗаменитьСервервПроектеHandler(Сервер сервер, Host oldHost);
    public delegate void ЗапросНаИзменениеIPHandler(Сервер сервер, CancelEventArgs e);
    public delegate void ИзменениеМонитораHandler(Сервер сервер, bool архив);
    public delegate void ОшибкаДоступаHandler(Сервер сервер, IИсточникСигнала ресурс, МаркерИсточника маркерИсточника);
}
