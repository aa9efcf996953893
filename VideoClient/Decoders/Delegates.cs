/*
 * Declares callbacks that create and destroy IDecoder instances.
 */
namespace Decoders
{
	public delegate IDecoder CreateDecoderHandler();
    public delegate void DestroyDecoderHandler(IDecoder decoder);
}
