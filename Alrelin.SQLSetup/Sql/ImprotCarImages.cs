/*
 * Moves each car's two stored images from folders on disk into the database through the shared
 * Requester, then removes the folders. Start walks every car id with a progress form. For each
 * car, MoveImages derives both file paths from the car's time and id, loads and re-encodes the
 * bitmaps at quality 40, expands each byte into two, stores the pair and deletes the files.
 * Failures are logged and clear the shared _allImagesMoved flag, and the car and carno folders are
 * deleted only when the flag is still set after the whole pass.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Alrelin.Extentions.Loging;
using Alrelin.SQLSetup.Controls;

namespace Alrelin.SQLSetup.Sql
{
	internal class ImprotCarImages
	{
        private Requester requester;

        private string _carImgPath;
        private string _carNoImgPath;

        private string _rootPath;

        private int _defaultQuality = 40;

        /// <summary>
        /// Reset to true at the start of each Start call; any car whose images exist but could not
        /// be moved clears it, which keeps the folders on disk.
        /// </summary>
        private bool _allImagesMoved = true;

        private byte _codeOffset = 48;

		public ImprotCarImages(bool demoMode)
		{
            requester = Requester.Instance(demoMode);
            // after DBCreator's commands the connection is on the mysql database, where no options are
            requester.SetDatabase();
            string imgPath = requester.GetImagePath();
            // With an image path P, the folders become P\img\car and P\img\carno, and a car's two
            // files share the same inner path under both.
            _rootPath = string.Format("{0}\\img", imgPath);
            _carImgPath = string.Format("{0}\\car", _rootPath);
            _carNoImgPath = string.Format("{0}\\carno", _rootPath);		 
		}

        public void Start(bool demoMode)
        {
            requester.SetDatabase();


            var carIds = requester.GetAllCarsId();

            InstallLog.AddLog("Перемещение изображений из файловой системы в БД начато");

            Controls.ProgressBar progressBarForm = new Controls.ProgressBar();
            progressBarForm.Show();
            System.Windows.Forms.ProgressBar progressBar = progressBarForm.progressBar1;
		 
            progressBar.Visible = true;
            progressBar.Maximum = carIds.Count;
            progressBar.Value = 0;
            progressBar.Step = 1;
		 
            _allImagesMoved = true;
            foreach (var id in carIds)
            {
                TryMoveImages(id,demoMode);
                
                progressBar.PerformStep();
            }
            if (_allImagesMoved)
                DeleteDirectories();
            progressBarForm.Hide();
            InstallLog.AddLog("Перемещение изображений закончено");
            MessageBox.Show("Перенос данных успешно завершен");
        }

        private void TryMoveImages(ulong id,bool demoMode)
        {
            try
            {
                MoveImages(id,demoMode);
            } catch (Exception ex)
            {
                // On a first failure the requester is disposed, the thread waits five seconds, a
                // collection is forced, and a fresh requester is set to its database before the
                // car is tried once more; a second failure only clears the flag, so the loop goes
                // on to the next car.
                try
                {
                    Log.AddString("=========================================== Освобождаем память ===================================");
                    Log.AddLog(ex);
                    requester.Dispose();
                    Thread.Sleep(5000);
                    GC.Collect(2, GCCollectionMode.Optimized);
                    requester = Requester.Instance(demoMode);
                    requester.SetDatabase();               
                    MoveImages(id,demoMode);
                } catch (Exception retryEx)
                {
                    Log.AddString("=========================================== Не удалось освободить память ==============================");
                    InstallLog.AddLog(retryEx);
                    _allImagesMoved = false;
                }
	        }
        }

        private void DeleteDirectories()
        {
            try
            {
                // Both deletes are recursive; if the car folder cannot be removed, the carno
                // folder is not tried.
                Directory.Delete(_carImgPath, true);
                InstallLog.AddLog("Удалена дирректория: " + _carImgPath);
                Directory.Delete(_carNoImgPath, true);
                InstallLog.AddLog("Удалена дирректория: " + _carNoImgPath);
            } catch (Exception ex)
            {
                InstallLog.AddLog("Не удалось удалить дирректорию");
                InstallLog.AddLog(ex);
            }
        }

        private void MoveImages(ulong id,bool demoMode)
        {
            DateTime lostTime = requester.GetLostTime(id);
            // the car's time was not read: its images' folder is not known
            if (lostTime == DateTime.MinValue)
            {
                _allImagesMoved = false;
                return;
            }

            string carImgFileName = GetCarImageFileName(id, lostTime);
            string carNoImgFileName = GetCarNoImageFileName(id, lostTime);
            // Neither file present means there is nothing to move and leaves the flag as it is;
            // only one of the pair present counts as unmoved, since the code stores images only as
            // a pair.
            if (!File.Exists(carImgFileName) || !File.Exists(carNoImgFileName))
            {
                if (File.Exists(carImgFileName) || File.Exists(carNoImgFileName))
                    _allImagesMoved = false;
                return;
            }

            Bitmap carImgBmp = GetCarImg(carImgFileName);
            Bitmap carNoImgBmp = GetCarImg(carNoImgFileName);

            if (carImgBmp == null || carNoImgBmp == null)
            {
                _allImagesMoved = false;
                return;
            }

            
            byte[] carImgBytes = GetBytes(carImgBmp);
            byte[] carNoImgBytes = GetBytes(carNoImgBmp);

            // The id is narrowed to int here, and the time is passed as text in yyyy-MM-dd
            // HH:mm:ss form.
            requester.AddCarImages((int) id, carImgBytes, carNoImgBytes, lostTime.ToString("yyyy-MM-dd HH:mm:ss"), demoMode);

            carImgBmp.Dispose();
            carNoImgBmp.Dispose();

            // The files are deleted only after AddCarImages returns without throwing, so a failed
            // insert leaves them on disk for the retry.
            DeleteImagesByInnerPath(CreateInternalPath(lostTime, id));
        }

        private string GetCarImageFileName(ulong id, DateTime lostTime)
        {
            string innerPath = CreateInternalPath(lostTime, id);
            return string.Format("{0}\\{1}", _carImgPath, innerPath);
        }

        private string GetCarNoImageFileName(ulong id, DateTime lostTime)
        {
            string innerPath = CreateInternalPath(lostTime, id);
            return string.Format("{0}\\{1}", _carNoImgPath, innerPath);
        }

        private string CreateInternalPath(DateTime lostTime, ulong carId)
        {
            // The folder name is the culture's short date with dots turned into underscores: for a
            // dd.MM.yyyy format and car 17, the inner path is dd_MM_yyyy\17.jpg.
            string diceiredDate = lostTime.ToShortDateString().Replace('.', '_'); 
            return string.Format("{0}\\{1}.jpg", diceiredDate, carId);
        }

        private Bitmap GetCarImg(string path)
        {
            try
            {
                // the image library takes the path as it is: no MONO_IOMAP there
                return new Bitmap(path.Replace('\\', Path.DirectorySeparatorChar));
            } catch (Exception ex)
            {
                InstallLog.AddLog("GetCarImg");
                InstallLog.AddLog(ex);
            }
            return null;
        }

        private byte[] GetBytes(Bitmap bmp)
        {
            if (bmp == null)
                return new byte[0];
            byte[] result = new byte[0];
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // Uses the codec at index 1 of the decoder list, with one quality parameter
                    // set to _defaultQuality.
                    ImageCodecInfo jpegInfo = ImageCodecInfo.GetImageDecoders()[1];
                    EncoderParameter qualityParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long) _defaultQuality);
                    EncoderParameters encoderParameters = new EncoderParameters(1);
                    encoderParameters.Param[0] = qualityParam;

                    bmp.Save(stream, jpegInfo, encoderParameters);

                    var length = (int) stream.Length;

                    stream.Position = 0;
                    result = new byte[length];

                    stream.Read(result, 0, length);
                    stream.Close();
                    
                }
            } catch (Exception ex)
            {
                Log.AddString("GetBytes");
                InstallLog.AddLog(ex);
                // Rethrows so the failure reaches TryMoveImages, which starts the retry.
                throw;
            }
            return ConvertBytes(result);
        }

        /// <summary>
        /// Spreads each byte over two output bytes holding its quotient and remainder by 127, each
        /// shifted up by _codeOffset, so the result is twice as long. For 200, 200/127 = 1 and
        /// 200%127 = 73 give 49 and 121; for 254 the pair is 50 and 48. The original byte is (first
        /// - 48) * 127 + (second - 48).
        /// </summary>
        private byte[] ConvertBytes(byte[] bytes)
        {
            int length = bytes.Length*2;
            byte[] result = new byte[length];
            try
            {
                for (int i = 0; i < length; i += 2)
                {
                    result[i] = (byte) (bytes[i/2]/127 + _codeOffset);
                    result[i + 1] = (byte) (bytes[i/2]%127 + _codeOffset);
                }
            } catch (Exception ex)
            {
                Log.AddString("ConvertBytes");
                InstallLog.AddLog(ex);
            }
            return result;
        }

        /// <summary>
        /// Each file is removed on its own; a failed delete is logged but does not clear
        /// _allImagesMoved, so the folder deletion at the end still runs.
        /// </summary>
        private void DeleteImagesByInnerPath(string innerPath)
        {
            string carImgPath = string.Format("{0}\\{1}", _carImgPath, innerPath);
            if (File.Exists(carImgPath))
            {
                try
                {
                    File.Delete(carImgPath);
                } catch (Exception ex)
                {
                    InstallLog.AddLog(string.Format("Не удалось удалить изображение {0}", carImgPath));
                    InstallLog.AddLog(ex);
                }
            }

            string carNoImgPath = string.Format("{0}\\{1}", _carNoImgPath, innerPath);

            if (File.Exists(carNoImgPath))
            {
                try
                {
                    File.Delete(carNoImgPath);
                } catch (Exception ex)
                {
                    InstallLog.AddLog(string.Format("Не удалось удалить изображение {0}", carNoImgPath));
                    InstallLog.AddLog(ex);
                }
            }
        }
	}
}
