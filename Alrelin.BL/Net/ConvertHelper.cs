/*
 * Binary encoding shared by the packet classes for car descriptions, vehicle owners and remote
 * edit data. Each Read method consumes fields in exactly the order its Write counterpart emits
 * them, so a field added on one side must be added at the same position on the other. Strings use
 * BinaryWriter's length-prefixed format, and null strings are written as empty. Times are written
 * as UTC file-time longs, with 0 standing for DateTime.MinValue. The two car images are written as
 * two Int32 lengths followed by the encoded bytes.
 */
using System;
using System.IO;
using System.Drawing;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;

namespace Alrelin.BL.Net
{
    public sealed class ConvertHelper
    {
        private ConvertHelper()
        {
        }
        /// <summary>
        /// Serializes every SaveBitmapToStream call made from WriteImages across threads.
        /// </summary>
        private static readonly object syncSave = new Object();
        /// <summary>
        /// Writes both image lengths before any image bytes, matching ReadImages. An image that is
        /// null or fails to encode gets length 0 and is left out, so the receiver sees it as
        /// missing instead of reading a broken stream.
        /// </summary>
        public static void WriteImages(CarDescription car, BinaryWriter bw)
        {
            int ct1;
            MemoryStream ms1 = null;
            if (car.carImage != null)
            {
                try
                {
                    lock (syncSave)
                    {
                        ms1 = BD.StoreImagesDispatcher.SaveBitmapToStream(car.carImage, false);
                    }
                    ct1 = (int)ms1.Length;
                }
                catch (Exception ex)
                {
                    // Stops in an attached debugger for inspection; without one, the failure only
                    // becomes a zero length.
                    if (System.Diagnostics.Debugger.IsAttached)
                        System.Diagnostics.Debugger.Break();
                    ct1 = 0;
                }
            }
            else
            {
                ct1 = 0;
            }
            int ct2;
            MemoryStream ms2 = null;
            if (car.carNoImage != null)
            {
                try
                {
                    lock (syncSave)
                    {
                        ms2 = BD.StoreImagesDispatcher.SaveBitmapToStream(car.carNoImage, true);
                    }
                    ct2 = (int)ms2.Length;
                }
                catch (Exception ex)
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                        System.Diagnostics.Debugger.Break();
                    ct2 = 0;
                }
            }
            else
            {
                ct2 = 0;
            }
            bw.Write(ct1);
            bw.Write(ct2);
            if (ct1 != 0)
            {
                // GetBuffer returns the stream's whole backing array, which can be longer than its
                // content, so only ct1 bytes are written. For example, a 1000-byte image in a
                // 1024-byte buffer writes 1000 bytes.
                byte[] buff = ms1.GetBuffer();
                bw.Write(buff, 0, ct1);
            }
            if (ct2 != 0)
            {
                byte[] buff = ms2.GetBuffer();
                bw.Write(buff, 0, ct2);
            }
            if (ms1 != null)
                ms1.Close();
            if (ms2 != null)
                ms2.Close();
        }
        /// <summary>
        /// A zero length skips reading and leaves that image field as it was. The MemoryStream is
        /// not closed because GDI+ needs the source stream for the life of an image loaded with
        /// Image.FromStream. The as cast yields null if the decoded image is not a Bitmap.
        /// </summary>
        public static void ReadImages(CarDescription car, BinaryReader br)
        {
            int count1 = br.ReadInt32();
            int count2 = br.ReadInt32();

            MemoryStream ms;
            if (count1 != 0)
            {
                ms = new MemoryStream(br.ReadBytes(count1));
                car.carImage = Image.FromStream(ms) as Bitmap;
            }

            if (count2 != 0)
            {
                ms = new MemoryStream(br.ReadBytes(count2));
                car.carNoImage = Image.FromStream(ms) as Bitmap;
            }
        }
        /// <summary>
        /// Reads fields in the exact order WriteCar writes them, then reads the two images.
        /// </summary>
        public static CarDescription ReadCar(BinaryReader br)
        {
            CarDescription car = new CarDescription();
            car.access = (Access)br.ReadInt32();
            car.carDirection = br.ReadInt32();
            car.carId = br.ReadUInt64();
            car.carNo = br.ReadString();
            car.channelName = br.ReadString();
            long l;
            l = br.ReadInt64();
            // A file time of 0 is the marker WriteCar uses for DateTime.MinValue; other values
            // come back as UTC DateTimes.
            if (l != 0)
            {
                car.time = DateTime.FromFileTimeUtc(l);
            }
            else
            {
                car.time = DateTime.MinValue;
            }
            l = br.ReadInt64();
            if (l != 0)
            {
                car.timeOnLocalComputer = DateTime.FromFileTimeUtc(l);
            }
            else
            {
                car.timeOnLocalComputer = DateTime.MinValue;
            }
            car.carInfo = br.ReadString();
            car.channelIndex = br.ReadInt32();
            car.recognitionWeight = br.ReadInt32();
            car.speed = br.ReadInt32();
            ReadImages(car, br);
            return car;
        }
        /// <summary>
        /// Null strings are replaced with empty ones because BinaryWriter.Write(string) rejects
        /// null, so ReadCar gives back empty strings rather than null.
        /// </summary>
        public static void WriteCar(ref CarDescription car, BinaryWriter bw)
        {
            bw.Write((int)car.access);
            bw.Write(car.carDirection);
            bw.Write(car.carId);
            if (car.carNo == null)
                bw.Write(string.Empty);
            else
                bw.Write(car.carNo);
            if (car.channelName == null)
                bw.Write(string.Empty);
            else
                bw.Write(car.channelName);
            // MinValue is sent as 0 because ToFileTimeUtc throws for dates before 1601, and
            // DateTime.MinValue is one of them.
            if (car.time != DateTime.MinValue)
            {
                long l1 = car.time.ToFileTimeUtc();
                bw.Write(l1);
            }
            else
            {
                bw.Write((long)0);
            }
            if (car.timeOnLocalComputer != DateTime.MinValue)
            {
                long l1 = car.timeOnLocalComputer.ToFileTimeUtc();
                bw.Write(l1);
            }
            else
            {
                bw.Write((long)0);
            }
            if (car.carInfo == null)
                bw.Write(string.Empty);
            else
                bw.Write(car.carInfo);
            bw.Write(car.channelIndex);
            bw.Write(car.recognitionWeight);
            bw.Write(car.speed);
            WriteImages(car, bw);
        }
        /// <summary>
        /// Reads six strings in WriteOwner's order and returns an owner with id 0, since no id is
        /// on the wire. The image bytes have no length prefix, so everything left in the stream is
        /// taken. Passing the full stream length as the count works because ReadBytes returns fewer
        /// bytes when the stream ends first.
        /// </summary>
        public static AutoOwner ReadOwner(BinaryReader br)
        {
            long ownerId = 0;
            string carNo = br.ReadString();
            string surName = br.ReadString();
            string division = br.ReadString();
            string mark = br.ReadString();
            string model = br.ReadString();
            string color = br.ReadString();
            byte[] imageBytes = br.ReadBytes((int)br.BaseStream.Length);
            // The constructor arguments come in a different order than the strings were read:
            // surname, model, mark, division.
            return new AutoOwner((ulong)ownerId, carNo, surName, model, mark, division, imageBytes, color);
        }
        /// <summary>
        /// Image bytes are written last with no length, because ReadOwner takes all remaining data
        /// as the image.
        /// </summary>
        public static void WriteOwner(AutoOwner owner, BinaryWriter bw)
        {
            bw.Write(owner.CarNo);
            bw.Write(owner.OwnerName);
            bw.Write(owner.Division);
            bw.Write(owner.Mark);
            bw.Write(owner.Model);
            bw.Write(owner.Color);
            bw.Write(owner.ImageBytes);
        }
        /// <summary>
        /// Field order matches WriteEditInfo: user id, event index, direction, car number.
        /// </summary>
        public static CarRemoteEditInfo ReadEditInfo(BinaryReader br)
        {
            return new CarRemoteEditInfo()
            {
                userId = br.ReadInt32(),
                drivewayEventIndex = br.ReadUInt64(),
                carDirection = br.ReadInt32(),
                carNo = br.ReadString()
            };
        }
        public static void WriteEditInfo(CarRemoteEditInfo editInfo, BinaryWriter bw)
        {
            bw.Write(editInfo.userId);
            bw.Write(editInfo.drivewayEventIndex);
            bw.Write(editInfo.carDirection);
            bw.Write(editInfo.carNo);
        }
    }
}
