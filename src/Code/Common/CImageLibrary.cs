using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 图片处理：尺寸、JPEG压缩、缩略图、Base64
    /// </summary>
    public static class CImageLibrary
    {
        /// <summary>
        /// 图片的尺寸，读取失败时为 Size.Empty
        /// </summary>
        public static Size GetImageSize(string file)
        {
            try
            {
                using (Image img = Image.FromFile(file))
                {
                    return img.Size;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetImageSize error:" + ex.ToString());
                return Size.Empty;
            }
        }

        /// <summary>
        /// 按JPEG质量(0-100)压缩图片，返回JPEG数据
        /// </summary>
        public static byte[] CompressToBytes(string file, long quality)
        {
            using (Image img = Image.FromFile(file))
            using (MemoryStream ms = new MemoryStream())
            {
                SaveJpeg(img, ms, quality);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 缩略图：等比缩小到不超过 maxWidth x maxHeight(不放大)，返回JPEG数据
        /// </summary>
        public static byte[] GetThumbnail(string file, int maxWidth, int maxHeight)
        {
            using (Image img = Image.FromFile(file))
            using (Image thumb = Resize(img, maxWidth, maxHeight))
            using (MemoryStream ms = new MemoryStream())
            {
                SaveJpeg(thumb, ms, 90L);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 图片另存为JPEG文件，失败时返回false
        /// </summary>
        public static bool SaveBmpToJpg(string file, string toFile)
        {
            try
            {
                using (Image img = Image.FromFile(file))
                using (FileStream fs = new FileStream(toFile, FileMode.Create, FileAccess.Write))
                {
                    SaveJpeg(img, fs, 90L);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveBmpToJpg error:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 图片转为Base64(PNG)
        /// </summary>
        public static string ToBase64(Image img)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                img.Save(ms, ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Base64(可带 data:image/...;base64, 前缀)转为图片
        /// </summary>
        public static Image FromBase64(string base64)
        {
            int index = base64.IndexOf(',');
            if (index != -1)
            {
                base64 = base64.Substring(index + 1);
            }
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64)))
            {
                return new Bitmap(ms);
            }
        }

        /// <summary>
        /// 图片文件转为JPEG图片
        /// </summary>
        public static Image ToJPG(string file)
        {
            using (Image img = Image.FromFile(file))
            using (MemoryStream ms = new MemoryStream())
            {
                SaveJpeg(img, ms, 90L);
                return Image.FromStream(new MemoryStream(ms.ToArray()));
            }
        }

        /// <summary>
        /// 图片保存为JPEG文件
        /// </summary>
        public static void SaveFile(string toFile, Image img)
        {
            using (FileStream fs = new FileStream(toFile, FileMode.Create, FileAccess.Write))
            {
                SaveJpeg(img, fs, 90L);
            }
        }

        /// <summary>
        /// 缩小到宽高都不超过 size 的图片(等比，不放大)
        /// </summary>
        public static Image GetOutputSizeImage(Image img, int size)
        {
            return Resize(img, size, size);
        }

        private static Image Resize(Image img, int maxWidth, int maxHeight)
        {
            double scale = Math.Min(1.0, Math.Min((double)maxWidth / img.Width, (double)maxHeight / img.Height));
            int width = Math.Max(1, (int)(img.Width * scale));
            int height = Math.Max(1, (int)(img.Height * scale));
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(img, 0, 0, width, height);
            }
            return bmp;
        }

        private static void SaveJpeg(Image img, Stream stream, long quality)
        {
            ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                img.Save(stream, codec, parameters);
            }
        }
    }
}
