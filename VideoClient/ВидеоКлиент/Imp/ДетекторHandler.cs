/*
 * Declares the detector callback used by IВидеовход, which passes the camera and a packet event
 * type.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void ДетекторHandler(Видеовход камера, packetParser.EEventType eventType);
}
