/*
 * Enumerates digest hash choices for the Dahua SDK, with None as zero.
 */
namespace ВидеоКлиент.Imp.DahuaRegistrator.SDK
{
    internal enum DigestAlgorithm
    {
        None = 0,
        MD5 = 1,
        MD5Sess = 2
    }
}
