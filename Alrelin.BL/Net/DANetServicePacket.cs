/*
 * Request and answer messages exchanged outside the event stream: a car request by id and its car
 * answer, the real-time port answer, and the remote owner registration and edit messages. ReadData
 * and WriteData handle the same five types with the same layouts. Any other type, such as
 * RTPortRequest or ServerLinkAck, has no body. Only the car is reference counted. The Car setter
 * adds a reference and Dispose releases it, while Owner and EditInfo are plain references.
 */
using System;
using Alrelin.AppFramework.Net;
using System.IO;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.AppFramework;

namespace Alrelin.BL.Net
{
    public class DANetServicePacket : NetPacketDisposable
    {
        private CarDescription _car = null;
        private ushort _realtimePortNo = 0;
        private ulong _carId = 0;
        private AutoOwner _owner = null;
        private CarRemoteEditInfo _carRemoteEditInfo = null;

        /// <summary>
        /// The AddRef on set pairs with the Release in Dispose.
        /// </summary>
        public CarDescription Car
        {
            get { return _car; }
            set
            {
                _car = value;
                _car.AddRef();
            }
        }
        public AutoOwner Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public CarRemoteEditInfo EditInfo
        {
            get { return _carRemoteEditInfo; }
            set { _carRemoteEditInfo = value; }
        }
        public ushort PortNo
        {
            get { return _realtimePortNo; }
            set { _realtimePortNo = value; }
        }
        public ulong CarId
        {
            get { return _carId; }
            set { _carId = value; }
        }
        public NetServicePacketType Type
        {
            get
            {
                return (NetServicePacketType)TypeInt;
            }
        }
        public DANetServicePacket(NetServicePacketType type)
            : base((uint)type)
        {
        }
        public DANetServicePacket(BinaryReader br)
            : base(br)
        {
        }
        /// <summary>
        /// The CarAnswer car created by ReadCar is owned by this packet and released in Dispose,
        /// with no extra AddRef.
        /// </summary>
        protected override void ReadData(BinaryReader br)
        {
            switch (Type)
            {
                case NetServicePacketType.CarRequest:
                    this._carId = br.ReadUInt64();
                    break;
                case NetServicePacketType.CarAnswer:
                    this._car = ConvertHelper.ReadCar(br);
                    break;
                case NetServicePacketType.RTPortAnswer:
                    this._realtimePortNo = br.ReadUInt16();
                    break;
                case NetServicePacketType.RemoteCarRegistry:
                    this._owner = ConvertHelper.ReadOwner(br);
                    break;
                case NetServicePacketType.RemoteCarEdit:
                    this._carRemoteEditInfo = ConvertHelper.ReadEditInfo(br);
                    break;
            }
        }
        protected void WriteData(BinaryWriter bw)
        {
            WriteData(bw, 0);
        }
        /// <summary>
        /// No branch uses options; the one-argument overload passes 0.
        /// </summary>
        protected override void WriteData(BinaryWriter bw, int options)
        {
            switch (Type)
            {
                case NetServicePacketType.CarRequest:
                    bw.Write(this._carId);
                    break;
                case NetServicePacketType.CarAnswer:
                    ConvertHelper.WriteCar(ref _car, bw);
                    break;
                case NetServicePacketType.RTPortAnswer:
                    bw.Write(this._realtimePortNo);
                    break;
                case NetServicePacketType.RemoteCarRegistry:
                    ConvertHelper.WriteOwner(this._owner, bw);
                    break;
                case NetServicePacketType.RemoteCarEdit:
                    ConvertHelper.WriteEditInfo(this._carRemoteEditInfo, bw);
                    break;
            }
        }
        public override void Dispose()
        {
            if (_car != null)
                _car.Release();
            base.Dispose();
        }
        /// <summary>
        /// Reports RemoteCarEdit to the base class as the highest service type value.
        /// </summary>
        protected override uint GetMaxTypeVal()
        {
            return ((uint)NetServicePacketType.RemoteCarEdit);
        }
    }
}
