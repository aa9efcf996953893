using Alrelin.BL.BD.Channels;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// How one channel counts for the parking: its row id, its channel index (Id, the
    /// channel_index the parking queries match) and its direction. ToString gives the
    /// "id-direction" entry that ParkingHelper stores and parses.
    /// </summary>
    public class ParkingCar
    {
        public ParkingCar(int chId, int channelIndex, ChannelDirection direction, string appKey)
        {
            ChId = chId;
            Id = channelIndex;
            Direction = direction;
            AppKey = appKey;
        }

        public int ChId { get; private set; }
        public int Id { get; private set; }
        public ChannelDirection Direction { get; set; }
        public string AppKey { get; private set; }

        public override string ToString()
        {
            return ChId + "-" + (int)Direction;
        }
    }
}
