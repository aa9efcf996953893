/*
 * Declares a callback that receives a ВидеоВПлеере sender.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void ВидеоВПлеереHandler(ВидеоВПлеере sender);
}
