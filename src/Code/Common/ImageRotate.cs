/*
 * Holds a quarter-turn rotation plus brightness, contrast and gamma settings, and applies them to
 * an image in place. The setters and IncRotate raise a shared changed flag only when a stored
 * value really moves. HasChanged reads and clears that flag, so a caller can poll it to decide
 * when to call apply again. apply rotates first, then redraws the image through a color matrix and
 * gamma only when a setting differs from its default.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Drawing.Text;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 图片旋转及亮度、对比度、伽马调整
    /// </summary>
    public class ImageRotate
    {
        /// <summary>
        /// Number of 90-degree clockwise turns, kept in 0..3.
        /// </summary>
        private int angle = 0;
        private bool changed = false;
        private float _brigh = 0;
        private float _contr = 1;
        private float _gamma = 1;

        public const float DEFAULT_BRIGH = 0;
        public const float DEFAULT_CONTR = 1;
        public const float DEFAULT_GAMMA = 1;
        public ImageRotate()
        {
            _brigh = DEFAULT_BRIGH;
            _contr = DEFAULT_CONTR;
            _gamma = DEFAULT_GAMMA;
               
        }

        public bool HasChanged()
        {
            // Read-and-clear: a second call returns false until some setting changes again.
            bool ret = changed;
            changed = false;
            return ret;
        }
        public void IncRotate(int i)
        {
            int oldangle = angle;
            angle += i;
            // Wraps a single step: 3 plus 1 gives 4, reset to 0, and 0 minus 1 gives -1, reset to
            // 3.
            if (angle < 0) angle = 3;
            if (angle > 3) angle = 0;
            if (!(oldangle == angle)) changed = true;
        }

        /// <summary>
        /// The passed image itself is rotated and redrawn, so the caller's object is modified, and
        /// the return value is that same object.
        /// </summary>
        public Image apply(Image img)
        {
            Image res_img = img;
            if (angle == 1)
            {
                img.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }
            else
            {
                if (angle == 2)
                {
                    img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }
                else if (angle == 3)
                {
                    img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
            }

            if ((brigh != 0)||(contr != 1)||(gamma != 1))
            { 
                float br = _brigh, cont = _contr;
                Graphics g = null;
                try
                {
                    g = Graphics.FromImage(img);
                    ImageAttributes ia = new ImageAttributes();
                    // Contrast scales R, G and B, and the last row adds brightness to each while
                    // alpha is untouched: with contrast 1.5 and brightness 0.1, a channel of 0.4
                    // becomes 0.4*1.5+0.1 = 0.7.
                    ia.SetColorMatrix(new ColorMatrix(new float[][]
                                                      {
                              new float[] { cont, 0, 0, 0, 0 }, 
                              new float[] { 0, cont, 0, 0, 0 },                             
                              new float[] { 0, 0, cont, 0, 0 },
                              new float[] { 0, 0, 0, 1, 0 }, 
                              new float[] { br, br, br, 0, 1 }
                             }));
                    ia.SetGamma((float)gamma);
                    g.DrawImage(img, new Rectangle(Point.Empty, img.Size), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, ia);
                }
                finally
                {
                    if (g != null) g.Dispose();
                }
                res_img = img;

            }

            return res_img;
        }

        public double brigh
        {
            get { return _brigh; }
            set
            {
                float _old = _brigh;
                // The value 9001 resets to the default, and other values are clamped, so 1.5
                // stores 0.99.
                if (value == 9001) { _brigh = DEFAULT_BRIGH; }
                else _brigh = (float)Math.Min(Math.Max(value,-0.99),0.99);
                // Comparing the clamped value means that repeated out-of-range sets, such as 2
                // after 2, do not raise the flag.
                if (!(_old == _brigh)) changed = true;
            }
        }
        public double contr { 
            get { return _contr; }
            set
            {
                float _old = _contr;
                // The same reset value applies, and contrast is clamped to 0.01..10, so 0 stores
                // 0.01.
                if (value == 9001) { _contr = DEFAULT_CONTR; }
                else _contr = (float)Math.Min(Math.Max(value, 0.01), 10);
                if (!(_old == _contr)) changed = true;

            }
        }
        public double gamma { 
            get { return _gamma; }
            set
            {
                float _old = _gamma;
                // Gamma uses the same reset value and the same 0.01..10 range as contrast.
                if (value == 9001) { _gamma = DEFAULT_GAMMA; }
                else _gamma = (float)Math.Min(Math.Max(value, 0.01), 10);
                if (!(_old == _gamma)) changed = true;
            }
        }
    }
}
