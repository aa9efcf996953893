/*
 * Exposes one read-only flag telling whether NVRBuffersFeaturesEnabled is on.
 */
namespace ВидеоКлиент.Imp
{
	public interface IHaspProtection
	{
		bool NVRBuffersFeaturesEnabled { get; }
    }
}
