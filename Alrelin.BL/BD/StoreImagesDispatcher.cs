using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Alrelin.BL.BD.Requests;
using Alrelin.Extentions.Loging;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// Keeps the frames of the passages on disk, under the image folder (OptionsRequester.ImagePath):
    /// the frame and the plate image of passage id are "{id}.jpg" and "{id}_no.jpg". Frames are
    /// JPEG at QualityCar; the small plate images are kept as PNG, lossless.
    /// </summary>
    public abstract class StoreImagesDispatcher
    {
        private const string _qualityEntryName = "imageQualityCar";
        private const int DefaultQualityCar = 40;

        /// <summary>Folder sizes (bytes) at which the server warns and at which it stops.</summary>
        public static ulong WarningImageFolderSize = 2UL * 1024 * 1024 * 1024;
        public static ulong CriticalImageFolderSize = 4UL * 1024 * 1024 * 1024;

        private static int _qualityCar = DefaultQualityCar;
        private static readonly object _sync = new object();

        public static int QualityCar
        {
            get { return _qualityCar; }
            set
            {
                _qualityCar = value;
                ParamCarEncoder = CreateEncoder(value);
            }
        }

        public static readonly ImageCodecInfo ParamCarCodec = FindCodec(ImageFormat.Jpeg);
        public static EncoderParameters ParamCarEncoder = CreateEncoder(DefaultQualityCar);

        private static ImageCodecInfo FindCodec(ImageFormat format)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
                if (codec.FormatID == format.Guid)
                    return codec;
            return null;
        }

        private static EncoderParameters CreateEncoder(int quality)
        {
            EncoderParameters prms = new EncoderParameters(1);
            prms.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
            return prms;
        }

        public static void LoadQuality()
        {
            int q;
            string s = OptionsRequester.GetOption(_qualityEntryName);
            QualityCar = s != null && int.TryParse(s, out q) ? q : DefaultQualityCar;
        }

        public static void SaveQuality()
        {
            OptionsRequester.AddOption(_qualityEntryName, _qualityCar);
        }

        /// <summary>The image packed as the file and network form keep it: JPEG frame, PNG plate.</summary>
        public static MemoryStream SaveBitmapToStream(Bitmap bmp, bool isCarNoImage)
        {
            MemoryStream ms = new MemoryStream();
            lock (_sync)
            {
                if (isCarNoImage)
                    bmp.Save(ms, ImageFormat.Png);
                else
                    bmp.Save(ms, ParamCarCodec, ParamCarEncoder);
            }
            ms.Position = 0;
            return ms;
        }

        private static string CarFile(ulong id)
        {
            return Path.Combine(OptionsRequester.ImagePath, id + ".jpg");
        }

        private static string CarNoFile(ulong id)
        {
            return Path.Combine(OptionsRequester.ImagePath, id + "_no.png");
        }

        /// <summary>Writes the images the passage holds (either may be null) under its id.</summary>
        public static void SaveImages(ref CarDescription dsc)
        {
            Directory.CreateDirectory(OptionsRequester.ImagePath);
            Write(CarFile(dsc.carId), dsc.carImage, false);
            Write(CarNoFile(dsc.carId), dsc.carNoImage, true);
        }

        private static void Write(string file, Bitmap bmp, bool isCarNoImage)
        {
            if (bmp == null)
                return;
            using (MemoryStream ms = SaveBitmapToStream(bmp, isCarNoImage))
                File.WriteAllBytes(file, ms.ToArray());
        }

        /// <summary>Loads the images of a passage; a missing file leaves its bitmap null.</summary>
        public static void GetImages(ulong id, ref Bitmap carImage, ref Bitmap carNoImage)
        {
            carImage = Read(CarFile(id));
            carNoImage = Read(CarNoFile(id));
        }

        private static Bitmap Read(string file)
        {
            try
            {
                if (!File.Exists(file))
                    return null;
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(file)))
                using (Bitmap b = new Bitmap(ms))
                    return new Bitmap(b);
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
                return null;
            }
        }

        public static void DeleteImages(ulong id)
        {
            try
            {
                File.Delete(CarFile(id));
                File.Delete(CarNoFile(id));
            }
            catch (Exception ex)
            {
                Log.AddLog(ex);
            }
        }
    }
}
