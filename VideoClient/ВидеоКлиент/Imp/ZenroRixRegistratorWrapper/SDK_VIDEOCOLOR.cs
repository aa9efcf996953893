/*
 * Video colour setting for the SDK: a time section, target colour parameters and an integer enable
 * flag.
 */
namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    public struct SDK_VIDEOCOLOR
    {
        public SDK_TIMESECTION tsTimeSection;
        public SDK_VIDEOCOLOR_PARAM dstColor;
        public int iEnable;
    }
}
