/*
 * Event message that the server broadcasts to real-time clients, plus the UserConnect message a
 * client sends when connecting. The packet type decides which fields ReadData and WriteData carry:
 * a full car, a car id, an id with a new number and direction, or user credentials. The packet
 * holds one reference on its car. That reference is added by the Car setter or comes from
 * ConvertHelper.ReadCar, and Dispose releases it.
 */
using System;
using Alrelin.AppFramework.Net;
using System.IO;
using Alrelin.AppFramework;
using Alrelin.BL.BD;

namespace Alrelin.BL.Net
{
    public class DANetEventPacket : NetPacketDisposable
    {
        private ulong _carId = 0;
        private string _carNo;
        /// <summary>
        /// Default direction value; DARTClient reports deletions with the same 100.
        /// </summary>
        private int _carDirection = 100;
        private CarDescription _car = null;
        private User _user;
        private bool _firstConnect;
        
        public ulong CarId
        {
            get { return _carId; }
            set
            {
                _carId = value;
            }
        }
        public string CarNo
        {
            get { return _carNo; }
            set { _carNo = value; }
        }
        public int CarDirection
        {
            get { return _carDirection; }
            set { _carDirection = value; }
        }
        /// <summary>
        /// The setter adds a reference that Dispose later releases, so callers keep and release
        /// their own reference separately.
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
        public User UserNP1
        {
            get { return _user; }
            set { _user = value; }
        }
        public bool FirstConnect
        {
            get { return _firstConnect; }
            set { _firstConnect = value; }
        }
        public NetEventPacketType Type
        {
            get
            {
                return (NetEventPacketType)TypeInt;
            }
        }
        public DANetEventPacket(NetEventPacketType type)
            : base((uint)type)
        {
        }
        public DANetEventPacket(BinaryReader br):base(br)
        {
        }
        protected override void ReadData(BinaryReader br)
        {
            // Types not listed here carry no body.
            switch (Type)
            {
                case NetEventPacketType.Car:
                    this._car = ConvertHelper.ReadCar(br);
                    break;
                case NetEventPacketType.NewCar:
                case NetEventPacketType.DeleteCar:
                    this._carId = br.ReadUInt64();
                    break;
                case NetEventPacketType.RenameCar:
                    this._carId = br.ReadUInt64();
                    this._carNo = br.ReadString();
                    this._carDirection = br.ReadInt32();
                    // WriteData sends a null number as an empty string, so empty is turned back
                    // into null here.
                    if (_carNo == string.Empty)
                        _carNo = null;
                    break;
                case NetEventPacketType.UserConnect:
                    this._user.name = br.ReadString();
                    this._user.password = br.ReadString();
                    this._firstConnect = br.ReadBoolean();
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
        /// Convenience overload that writes with options 0.
        /// </summary>
        protected void WriteData(BinaryWriter bw)
        {
            WriteData(bw, 0);
        }
        protected override void WriteData(BinaryWriter bw, int options)
        {
            switch (Type)
            {
                case NetEventPacketType.Car:
                    ConvertHelper.WriteCar(ref _car, bw);
                    break;
                case NetEventPacketType.NewCar:
                case NetEventPacketType.DeleteCar:
                    bw.Write(this._carId);
                    break;
                case NetEventPacketType.RenameCar:
                    bw.Write(this._carId);
                    if (_carNo == null)
                        bw.Write(string.Empty);
                    else
                        bw.Write(_carNo);
                    bw.Write(this._carDirection);
                    break;
                case NetEventPacketType.UserConnect:
                    bw.Write(this._user.name);
                    bw.Write(this._user.password);
                    bw.Write(this._firstConnect);
                    break;
            }
        }
        /// <summary>
        /// Reports the highest event type value to the base class.
        /// </summary>
        protected override uint GetMaxTypeVal()
        {
            return ((uint)NetEventPacketType.MaxVal);
        }
    }
}
