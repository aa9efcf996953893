/*
 * Declares the software PTZ callback used by the Программный_PTZ event of IВидеовход.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void PTZHandler(IВидеовход sender, КоммандаПрограммногоPTZ комманда);
}
