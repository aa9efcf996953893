/*
 * Declares HostDelegate, a void callback taking a HOST from Domination.
 */
using Domination;

namespace Alrelin.BL.BaseControls
{
    public delegate void HostDelegate(HOST host);
}
