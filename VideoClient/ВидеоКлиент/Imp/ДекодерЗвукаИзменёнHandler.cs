/*
 * Declares the IАудиоустройство codec callback, which passes the sender and an audio codec type.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void ДекодерЗвукаИзменёнHandler(IАудиоустройство sender, Decoders.AudioCodecType codecType);
}
