/*
 * Callback for a lost camera, given its host, index and remainder.
 */
namespace Alrelin.DominationWrapper
{
    public delegate bool CamDisconnectedHandler(Domination.HOST host, int camIndex, int remainder);
}
