// Stand-in for the HASP SRM dongle and its vendor API (login to a feature, read its memory,
// logout). This machine has no dongle: every login answers "key not found", so the client's own
// demo path runs and the licence checks stay in force.
namespace vi
{
    internal enum HaspStatus
    {
        StatusOk = 0,
        HaspNotFound = 7,
        InvalidHandle = 9,
    }

    internal static class HaspDevice
    {
        public static HaspStatus Login(uint feature, out int handle)
        {
            handle = 0;
            return HaspStatus.HaspNotFound;
        }

        public static HaspStatus Read(int handle, int offset, byte[] data)
        {
            return HaspStatus.InvalidHandle;
        }

        public static HaspStatus Logout(int handle)
        {
            return HaspStatus.InvalidHandle;
        }
    }
}
