/*
 * Tracks cars on the parking lot by classifying each recognized pass as an entry or an exit, using
 * a direction set per channel. On first access the singleton reads all channels and the saved
 * "id-direction" entries, and keeps the resulting ParkingCar array for its lifetime. That array
 * drives both the SQL fragments that select entering or exiting passes and the classification of
 * each event. Classified events become ParkingRequester calls that add, delete or rename parked
 * cars. Saving directions writes straight to storage and leaves the array of an existing instance
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

using Alrelin.AppFramework;
using Alrelin.BL.BD.Channels;
using Alrelin.BL.BD.Requests;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// класс учета автомобилей на территории парковки
    /// </summary>
    public class ParkingHelper
    {
        /// <summary>
        /// Created lazily by Instance, and its directions are fixed at that moment.
        /// </summary>
        private static ParkingHelper _s_instance;
        /// <summary>
        /// Holds one entry per channel, in the order ChannelsRequester returned the channels.
        /// GetDirection(int, int) indexes it by channel index.
        /// </summary>
        private ParkingCar[] _directions;

        /// <summary>
        /// The entry holds "id-direction" pairs joined by '$', for example "3-1$5-2".
        /// </summary>
        private const string _directionChannelEntryName = "channelDirection";
        private const char _s_delimiter = '$';
        private static object lockObj = new object();
        public static ParkingHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (_s_instance == null)
                {
                    lock (lockObj)
                    {
                        if (_s_instance == null)
                        {
                            _s_instance = new ParkingHelper();
                        }
                    }
                }

                return _s_instance;
            }
        }

        private ParkingHelper()
        {
            // Reads channels and settings once. Changes later made with SetChannelDirection are
            // not seen by this instance.
            this._directions = this.GetChannelDirections();
        }

        public ParkingCar[] GetChannelDirections()
        {
            ChannelDescription[] channels = ChannelsRequester.GetAllChannels();

            List<ParkingCar> toReturn = new List<ParkingCar>();

            #region получаем расположение
            string allSettings = OptionsRequester.GetOption(_directionChannelEntryName);
            // A missing entry gives an empty list, so every channel gets None.
            string[] all = allSettings?.Split(_s_delimiter) ?? new string[0];

            int counter = 0;
            foreach (ChannelDescription channel in channels)
            {
                // The setting is taken by the stored channel id, so entry order does not matter.
                ChannelDirection direction = GetDirection(channels, all, counter);

                ParkingCar channelDirection = new ParkingCar(channel.ch_id, channel.channelIndex, direction, channel.appKey);
                toReturn.Add(channelDirection);

                counter++;
            }
            #endregion

            return toReturn.ToArray();
        }

        /// <summary>
        /// Entries that fail to parse are skipped; no matching entry yields None. The direction is
        /// used only if the stored id is the id of the channel at counter.
        /// </summary>
        private ChannelDirection GetDirection(ChannelDescription[] channels, string[] settings, int counter)
        {
            // The default when no entry's id matches this channel.
            ChannelDirection toReturn = ChannelDirection.None;

            // Every entry is scanned without stopping, so when two entries share an id the later
            // one wins. For ch_id 5 and "5-1$5-2", the result is the cast of 2.
            foreach (string setting in settings)
            {
                try
                {
                    // An entry with no '-' or with non-numeric parts, such as "5" or "x-1", throws
                    // inside the try and is skipped.
                    string[] ch_direction = setting.Split('-');

                    int id = Convert.ToInt32(ch_direction[0]);

                    // Any integer is cast here, with no check that it names a ChannelDirection
                    // member.
                    ChannelDirection direction = (ChannelDirection)Convert.ToInt32(ch_direction[1]);

                    if (channels[counter].ch_id == id)
                    {
                        toReturn = direction;
                    }
                }
                catch (Exception) { }
            }

            return toReturn;
        }

        public void SetChannelDirection(ParkingCar[] cars)
        {
            // Joins each car's ToString with '$' and adds no trailing delimiter. An empty array
            // stores "", which reads back as one unparsable entry and so leaves every channel at
            // None.
            string toInsert = "";
            for (int i = 0; i < cars.Length; i++)
            {
                if (i + 1 == cars.Length)
                {
                    toInsert += cars[i].ToString();
                }
                else
                {
                    toInsert += cars[i].ToString() + _s_delimiter;
                }
            }

            OptionsRequester.AddOption(_directionChannelEntryName, toInsert);
        }

        #region методы объединения групп каналов
        /// <summary>
        /// метод получения строки (union) с условием where для выборки проездов по условию
        /// "въездности" для запроса update (более быстродействующего)
        /// </summary>
        /// <returns></returns>
        public string GetChannelsInReq()
        {
            // For example, an AlwaysEnter channel with Id 1 and a BackDirection channel with Id 4
            // give " and (d.channel_index = 1 OR (d.channel_index = 4 and d.car_direction <>
            // 'down'))". AlwaysExit and None channels add nothing.
            StringBuilder toReturn = new StringBuilder();

            for (int i = 0; i < this._directions.Length; i++)
            {
                switch (this._directions[i].Direction)
                {
                    case ChannelDirection.AlwaysEnter:
                        // " OR " goes only between terms, decided by whether anything has been
                        // appended yet.
                        if (toReturn.Length != 0)
                        {
                            toReturn.Append(" OR ");
                        }
                        toReturn.Append(string.Format("d.channel_index = {0}", _directions[i].Id));

                        break;
                    case ChannelDirection.ForwardDirection:
                        if (toReturn.Length != 0)
                        {
                            toReturn.Append(" OR ");
                        }

                        // Forward channels count as entering every pass whose direction is not
                        // 'up'. GetChannelsOutReq selects the complementary 'up' passes.
                        toReturn.Append(string.Format("(d.channel_index = {0} and d.car_direction <> 'up')", _directions[i].Id));

                        break;
                    case ChannelDirection.BackDirection:
                        if (toReturn.Length != 0)
                        {
                            toReturn.Append(" OR ");
                        }

                        toReturn.Append(string.Format("(d.channel_index = {0} and d.car_direction <> 'down')", _directions[i].Id));

                        break;
                }
            }

            // With no qualifying channel an empty string is returned and the caller's condition is
            // left unrestricted. Otherwise the terms are wrapped as " and (...)" so they can be
            // appended to an existing WHERE.
            if (toReturn.Length != 0)
            {
                toReturn.Insert(0, " and (");
                toReturn.Append(")");
            }

            return toReturn.ToString();
        }
        /// <summary>
        /// метод получения строки (union) с условием where для выборки проездов по условию
        /// "выездности" для запроса update (более быстродействующего)
        /// </summary>
        /// <returns></returns>
        public string GetChannelsOutReq()
        {
            // This mirrors GetChannelsInReq. Here AlwaysEnter and None channels add nothing, and
            // the direction tests use = instead of <>.
            StringBuilder toReturn = new StringBuilder();

            for (int i = 0; i < this._directions.Length; i++)
            {
                switch (this._directions[i].Direction)
                {
                    case ChannelDirection.AlwaysExit:
                        if (toReturn.Length != 0)
                        {
                            toReturn.Append(" OR ");
                        }
                        toReturn.Append(string.Format("d.channel_index = {0}", _directions[i].Id));

                        break;
                    case ChannelDirection.ForwardDirection:
                        if (toReturn.Length != 0)
                        {
                            toReturn.Append(" OR ");
                        }

                        toReturn.Append(string.Format("(d.channel_index = {0} and d.car_direction = 'up')", _directions[i].Id));

                        break;
                    case ChannelDirection.BackDirection:
                        if (toReturn.Length != 0)
                        {
                            toReturn.Append(" OR ");
                        }

                        toReturn.Append(string.Format("(d.channel_index = {0} and d.car_direction = 'down')", _directions[i].Id));

                        break;
                }
            }

            if (toReturn.Length != 0)
            {
                toReturn.Insert(0, " and (");
                toReturn.Append(")");
            }

            return toReturn.ToString();
        }
        #endregion

        #region методы для обработки событий
        /// <summary>
        /// The result of classifying one pass. None makes callers do nothing.
        /// </summary>
        private enum Direction
        {
            None,
            Enter,
            Exit
        }

        private ParkingHelper.Direction GetDirection(int channelIndex, int carDirection)
        {
            // channelIndex is used as a position in _directions.
            switch (this._directions[channelIndex].Direction)
            {
                case ChannelDirection.AlwaysEnter:
                    return Direction.Enter;
                case ChannelDirection.ForwardDirection:
                    // On forward channels only carDirection -1 is an exit, and 1, 0 or any other
                    // value is an entry. Back channels mirror this, with 1 as the exit.
                    if (carDirection != -1)
                    {
                        return Direction.Enter;
                    }
                    return Direction.Exit;
                case ChannelDirection.BackDirection:
                    if (carDirection != 1)
                    {
                        return Direction.Enter;
                    }
                    return Direction.Exit;
                case ChannelDirection.AlwaysExit:
                    return Direction.Exit;
            }
            // Reached for None or for any value outside the four handled members.
            return Direction.None;
        }

        public void OnCarAdded(ref CarDescription car)
        {
            // Unidentified passes never change the parking list.
            if(car.IsUnidentified)
            {
                return;
            }

            switch (GetDirection(car.channelIndex, car.carDirection))
            {
                case Direction.Enter:
                    this.OnCarEnter(car);
                    break;
                case Direction.Exit:
                    this.OnCarExit(car);
                    break;
            }
        }
        private void OnCarEnter(CarDescription car)
        {
            ParkingRequester.AddCar(car);
        }
        private void OnCarExit(CarDescription car)
        {
            // Removes the car by plate number alone.
            ParkingRequester.DeleteCar(car.carNo);
        }

        public void AfterCarRename(ulong carId)
        {
            // Reads the renamed pass from the main table again. If the row is missing, nothing
            // further happens.
            ParkingRequester.CarInfo car = ParkingRequester.GetCarInfoFromMainTable(carId);

            if (car == null) return;

            Direction direction = GetDirection(car.channel, car.direction);
            if (direction == Direction.None) return;

            switch (direction)
            {
                case Direction.Enter:
                    // A non-zero id renames that record with the new number and direction.
                    if (car.id != 0)
                    {
                        ParkingRequester.Rename(car.id, car.carNo, car.direction);
                        return;
                    }
                    // Otherwise the operator decides whether to add the car, stamped with the
                    // current time rather than the pass time.
                    if (System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show("Добавить автомобиль в список \"на стоянке\"?", App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                    {
                        ParkingRequester.AddCar(car, DateTime.Now);
                        return;
                    }
                    break;
                case Direction.Exit:
                    if (car.id != 0)
                    {
                        // An exit with a non-zero id deletes by the new plate number and the pass
                        // time. A zero id needs no action.
                        ParkingRequester.DeleteCar(car.carNo, car.time);
                        return;
                    }
                    break;
            }
        }
        /// <summary>
        /// метод почти полного дублирования AfterCarRename(ulong carId), без запросов на добавление
        /// и с автоматическим добавлением при въезде
        /// </summary>
        public void AfterCarRemoteRename_Silent(ulong carId)
        {
            // Same lookup as AfterCarRename. Only the entry case with a zero id differs.
            ParkingRequester.CarInfo car = ParkingRequester.GetCarInfoFromMainTable(carId);

            if (car == null) return;

            Direction direction = GetDirection(car.channel, car.direction);
            if (direction == Direction.None) return;

            switch (direction)
            {
                case Direction.Enter:
                    if (car.id != 0)
                    {
                        ParkingRequester.Rename(car.id, car.carNo, car.direction);
                        return;
                    }
                    // Adds without asking, stamped with the current time.
                    ParkingRequester.AddCar(car, DateTime.Now);
                    break;
                case Direction.Exit:
                    if (car.id != 0)
                    {
                        ParkingRequester.DeleteCar(car.carNo, car.time);
                        return;
                    }
                    break;
            }
        }
        #endregion
    }
}
