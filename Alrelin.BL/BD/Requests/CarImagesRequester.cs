/*
 * Stores and reads per-car image pairs in the car_images MySQL table. CarImages turns a recognised
 * car into byte arrays for the car picture and the number picture plus a time string.
 * CarImagesRequester inserts such a record, reads it back by car ID, and deletes rows by car ID or
 * by age, counting and logging the old rows before deleting them.
 */
using System;
using System.Drawing;
using Alrelin.Extentions.Loging;
using Devart.Data.MySql;

namespace Alrelin.BL.BD.Requests
{
    public class CarImages
    {
        public CarImages() { }

        /// <summary>
        /// Images of width 768 or 704 and height 288 are stretched to double height before
        /// encoding, so 704x288 becomes 704x576; any other size is copied unchanged. The
        /// intermediate bitmap is disposed right after conversion, while the number image is
        /// converted directly and stays null when the car has none.
        /// </summary>
        public CarImages(CarDescription car)
        {
            Bitmap carBmp;
            if (CheckImageSize(car) == true)
            {
                carBmp = new Bitmap(car.carImage, new Size(car.carImage.Width, car.carImage.Height*2));
            }
            else
            {
                carBmp = new Bitmap(car.carImage);
            }
            CarId = Convert.ToInt32(car.carId);
            using (carBmp)
                CarBytes = ImageConverter.GetBytes(carBmp);
            if (car.carNoImage != null)
                CarNumberBytes = ImageConverter.GetBytes(car.carNoImage);
            else CarNumberBytes = null;
            LostTime = DBRequester.CreateTimeStr(car.time);
        }

        /// <summary>
        /// Used by GetImages to rebuild a record from column values as read.
        /// </summary>
        public CarImages(int carId, byte[] carBytes, byte[] carNumberBytes, string lostTime)
        {
            CarId = carId;
            CarBytes = carBytes;
            CarNumberBytes = carNumberBytes;
            LostTime = lostTime;
        }

        public int CarId { get; set; }

        public byte[] CarBytes { get; set; }

        public byte[] CarNumberBytes { get; set; }

        public string LostTime { get; set; }
        
        private bool CheckImageSize(CarDescription car)
        {
            if ((car.carImage.Width == 768 || car.carImage.Width == 704) && car.carImage.Height == 288)
                return true;
            else
                return false;
        }
    }
    
    public class CarImagesRequester : DBRequester
    {
        private static string TableName = "car_images";
        /// <summary>
        /// Binds all four columns as parameters, with LostTime passed as a string to the DateTime
        /// parameter and CarNumberBytes possibly null; the parameters are cleared before the
        /// command is disposed.
        /// </summary>
        public static void AddCarImages(CarImages car)
        {
            MySqlConnection conn = new MySqlConnection(m_connStr);
            string queryStr = string.Format("INSERT INTO {0} SET date = @date, car_id = @carId, " +
                "car_image = @carImage, number_image = @numberImage", TableName);
            using (MySqlCommand cmd = new MySqlCommand(queryStr, conn))
            {
                try
                {
                    cmd.Parameters.Add("@date", MySqlType.DateTime).Value = car.LostTime;
                    cmd.Parameters.Add("@carId", MySqlType.Int).Value = car.CarId;
                    cmd.Parameters.Add("@carImage", MySqlType.Blob).Value = car.CarBytes;
                    cmd.Parameters.Add("@numberImage", MySqlType.Blob).Value = car.CarNumberBytes;
                    ExecuteNonQueryCommand(cmd);
                }
                finally
                {
                    cmd.Parameters.Clear();
                }
            }
        }

        public static void DeleteCar(int carId)
        {
            string sqlCommand = string.Format("DELETE FROM {0} WHERE car_id = {1}",
                TableName, carId);
            ExecuteNonQueryCommand(sqlCommand);
        }

        /// <summary>
        /// Formats the cutoff once and uses it for both the count and the delete. The delete runs
        /// only when the count is positive; because CountOldCar logs errors and returns what it
        /// counted so far, a failed count can skip the delete.
        /// </summary>
        public static void DeleteOldCar(DateTime controlDate)
        {
            string time = CreateTimeStrForDb(controlDate);
            int countDeleting = CountOldCar(time);
            Log.AddString(string.Format("Попытка удаления старых изображений в таблице. Время {0}", time));
            Log.AddString(string.Format("Будет удалено {0} изображений", countDeleting));
            if (countDeleting > 0)
            {
                string sqlCommand = string.Format("DELETE FROM {0} WHERE date < {1}",
                    TableName, time);
                ExecuteNonQueryCommand(sqlCommand);
            }
        }

        /// <summary>
        /// Counts matching rows by reading every returned id one by one; the connection from
        /// GetSqlCommand is closed in the finally block whether or not the query succeeds.
        /// </summary>
        private static int CountOldCar(string time)
        {
            int count = 0;
            try
            {
                MySqlCommand cmd = GetSqlCommand();
                try
                {
                    cmd.CommandText = string.Format("SELECT id FROM {0} WHERE date < {1}",
                        TableName, time);
                    var reader = cmd.ExecuteReader();
                    try
                    {
                        while (reader.Read())
                        {
                            count++;
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
                catch (Exception ex)
                {
                    Log.AddLog(ex);
                }
                finally
                {
                    cmd.Connection.Close();
                }
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
            return count;
        }

        /// <summary>
        /// Reads only the first row for the car ID and turns null blob columns into empty arrays.
        /// When no row matches, the getters after Read throw, so the catch logs the error and
        /// returns an empty CarImages with CarId 0 and null fields; the connection is closed in
        /// every case.
        /// </summary>
        public static CarImages GetImages(int id)
        {
            MySqlCommand cmd = GetSqlCommand();
            cmd.CommandText = string.Format("SELECT car_id, car_image, number_image, date " +
                "FROM {0} WHERE car_id = {1}", TableName, id);
            CarImages carImages;
            try
            {
                var reader = cmd.ExecuteReader();
                reader.Read();
                var carId = reader.GetInt32(0);
                var carBytes = reader.GetValue(1) as byte[];
                var carNumberBytes = reader.GetValue(2) as byte[];
                var lostTime = reader.GetString(3);

                carImages = new CarImages(carId, carBytes ?? new byte[0], carNumberBytes ?? new byte[0], lostTime);
                reader.Close();
            }
            catch (Exception ex)
            {
                carImages = new CarImages();
                Log.AddLog(ex);
            }
            finally
            {
                cmd.Connection.Close();
            }
            return carImages;
        }
    }
}
