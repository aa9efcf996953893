/*
 * A base class that stores only a channel index, set once by the constructor and exposed
 * read-only.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

using Alrelin.Common.Video;
using Alrelin.Common.Video.DirectX;

namespace Alrelin.Common.Core
{
	/// <summary>
	/// Summary description for RecogResultBase.
	/// </summary>
	public class RecogResultBase
	{
    int _channelIndex;

    public int ChannelIndex
    {
      get { return _channelIndex; }
    }
    public RecogResultBase(int channelIndex)
		{
			_channelIndex = channelIndex;
		}

	}
}
