/*
 * Lists four read states, visible only inside this assembly.
 */
namespace Connections
{
    internal enum EReadState
    {
        csWaiting,
        csImageHeader,
        csBuffering,
        csKey
    }
}
