using System;
using System.Collections.Generic;
using System.Threading;
using Alrelin.BL.BD.Requests;
using Alrelin.Extentions.Loging;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// Takes the passages a recognizer finds on its channel and writes them to the database.
    /// Recognised cars wait BufferizationTime seconds: sightings of the same number are merged and
    /// the best-weighted one is saved with the time it was first seen; with 0 they are saved at
    /// once. Unknown cars are saved at once. Before a save AlertDispather applies the operator's
    /// realtime correction and sets the alert flag; after it the images go to StoreImagesDispatcher,
    /// AlertDispather handles the passage, and NewCarAdded / CarDescriptionAdded tell the server.
    /// </summary>
    public class DBCarDispatcher
    {
        public delegate void NewCarAddedHandler(UInt64 carId);
        public delegate void CarDescriptionAddedHandler(ref CarDescription description);

        public static event NewCarAddedHandler NewCarAdded;
        public static event CarDescriptionAddedHandler CarDescriptionAdded;

        /// <summary>Seconds a recognised car stays in the buffer; 0 turns buffering off.</summary>
        public static int BufferizationTime = DCRServerOptions.DefaultBufferizationTimeSec;
        /// <summary>Seconds around an unknown car in which no other unknown car is written.</summary>
        public static int SilensTime = DCRServerOptions.DefaultSilensTimeSec;

        public static void UpdateTimes()
        {
            SilensTime = DCRServerOptions.SilensTime;
            BufferizationTime = DCRServerOptions.NeedBufferization ? DCRServerOptions.BufferizationTime : 0;
        }

        private class Pending
        {
            public CarDescription car;
            public DateTime firstTime;
            public DateTime lastSeen;
        }

        private readonly List<Pending> _buffer = new List<Pending>();
        private readonly object _sync = new object();
        private readonly Dictionary<string, DateTime> _saved = new Dictionary<string, DateTime>();
        private Thread _thread;
        private volatile bool _stop;

        public void Start()
        {
            _stop = false;
            _thread = new Thread(Run) { IsBackground = true, Name = "DBCarDispatcher" };
            _thread.Start();
        }

        public void Stop()
        {
            _stop = true;
            if (_thread != null)
                _thread.Join(5000);
            _thread = null;
            Flush();
        }

        /// <summary>Saves every buffered car now.</summary>
        public void Flush()
        {
            SaveDue(DateTime.MaxValue);
        }

        /// <summary>
        /// Whether the recognizer should hand this number in: yes while it waits in the buffer (the
        /// sightings are merged) or when it was not written during the last BufferizationTime seconds.
        /// </summary>
        public bool IsThisCarnoNeededToBufferize(string carNo)
        {
            lock (_sync)
            {
                foreach (Pending p in _buffer)
                    if (p.car.carNo == carNo)
                        return true;
                DateTime saved;
                return !_saved.TryGetValue(carNo, out saved) || (DateTime.Now - saved).TotalSeconds >= BufferizationTime;
            }
        }

        /// <summary>A recognised car; the caller keeps its own reference.</summary>
        public void AddCorrectionCar(ref CarDescription car)
        {
            if (BufferizationTime == 0)
            {
                Save(car, car.time, false);
                return;
            }
            lock (_sync)
            {
                foreach (Pending p in _buffer)
                {
                    if (p.car.channelIndex == car.channelIndex && p.car.carNo == car.carNo)
                    {
                        p.lastSeen = DateTime.Now;
                        if (car.recognitionWeight > p.car.recognitionWeight)
                        {
                            car.AddRef();
                            p.car.Release();
                            p.car = car;
                        }
                        return;
                    }
                }
                car.AddRef();
                _buffer.Add(new Pending { car = car, firstTime = car.time, lastSeen = DateTime.Now });
            }
        }

        /// <summary>An unknown car: written at once.</summary>
        public void AddLostCar1(CarDescription car)
        {
            Save(car, car.time, false);
        }

        /// <summary>When nothing is written to the database the passage only goes to the listeners.</summary>
        public void RaiseEvent(CarDescription car)
        {
            CarDescriptionAdded?.Invoke(ref car);
        }

        private void Run()
        {
            while (!_stop)
            {
                Thread.Sleep(200);
                SaveDue(DateTime.Now.AddSeconds(-BufferizationTime));
            }
        }

        private void SaveDue(DateTime lastSeenBefore)
        {
            List<Pending> due = new List<Pending>();
            lock (_sync)
            {
                for (int i = _buffer.Count - 1; i >= 0; i--)
                    if (_buffer[i].lastSeen <= lastSeenBefore)
                    {
                        due.Insert(0, _buffer[i]);
                        _saved[_buffer[i].car.carNo] = DateTime.Now;
                        _buffer.RemoveAt(i);
                    }
            }
            foreach (Pending p in due)
            {
                Save(p.car, p.firstTime, true);
                p.car.Release();
            }
        }

        private static void Save(CarDescription car, DateTime firstTime, bool buffered)
        {
            try
            {
                car.carId = 0;
                AlertDispather.Instance.OnInternalCarLost(ref car);
                AlertDispather.Instance.BeforeSaveLostCar(ref car);
                DriveEventsRequester.SaveToDatabaseEx(ref car, firstTime);
                if (car.carId == 0)
                    return;
                StoreImagesDispatcher.SaveImages(ref car);
                if (buffered)
                    AlertDispather.Instance.OnNewCarDetected(ref car);
                AlertDispather.Instance.AfterSaveLostCar(ref car);
                // the passage first, then its stored row: the operator client replaces the passage's row by the stored one
                CarDescriptionAdded?.Invoke(ref car);
                NewCarAdded?.Invoke(car.carId);
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
        }
    }
}
