namespace Alrelin.AutoClient.Controls.ClientListView
{
    /// <summary>
    /// A car's direction as the lists hold it (CarDescription's up/down/unknown); Error marks an event
    /// that has none (no row chosen, a row that could not be read), as DANetEventPacket's unset 100.
    /// </summary>
    public enum DriveWayDirection
    {
        Up = Alrelin.BL.BD.CarDescription.DirectionUp,
        Down = Alrelin.BL.BD.CarDescription.DirectionDown,
        Unknown = Alrelin.BL.BD.CarDescription.DirectionNone,
        Error = 100
    }
}
