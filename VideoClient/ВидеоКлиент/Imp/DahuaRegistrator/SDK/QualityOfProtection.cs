/*
 * Enumerates quality-of-protection modes for the Dahua SDK, with None as zero.
 */
namespace ВидеоКлиент.Imp.DahuaRegistrator.SDK
{
    internal enum QualityOfProtection
    {
        None = 0,
        Auth = 1,
        AuthInt = 2,
        Token = 3
    }
}
