/*
 * A single reusable viewer window that shows one image at a time. The image can come from an
 * inline base64 string, from a local file, or from a URL that is downloaded into a disk cache on a
 * thread-pool thread. ShowPicture and ShowLocalPicture set img, and InitImage puts it into
 * pictureBox. It either centers the image or fits it to the window, and resizing the window refits
 * or recenters it. The mouse wheel zooms around the cursor: dragPic records the cursor's relative
 * position and the aspect ratio, then imgLargen resizes and moves the box. Left-dragging moves the
 * box, and the context menu saves img or rotates it left.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using WCClient.Code;
using WCClient.Code.Common;
namespace WCClient.Forms
{
    public class frmPictureViewer : Form
    {
        /// <summary>
        /// Backing field for Instance. It survives a close because FormClosing cancels the close
        /// while the form is visible.
        /// </summary>
        private static frmPictureViewer instance;
        /// <summary>
        /// The current image, shared by InitImage, the save and rotate handlers, and the wheel
        /// checks. The download path sets it only inside a UI-thread BeginInvoke.
        /// </summary>
        Image img = null;
        /// <summary>
        /// The left-rotate handler calls IncRotate(-1) and then apply(img) on this object.
        /// </summary>
        ImageRotate rotate = new ImageRotate();
        private Rectangle picboundrec = Rectangle.Empty;
        private Point startPoint = Point.Empty;
        /// <summary>
        /// Set in pictureBox_MouseDown in pictureBox coordinates, as MouseEventArgs reports them.
        /// </summary>
        private Point endPoint = Point.Empty;//鼠标按下时的点
        /// <summary>
        /// Computed as press point minus current point, so a positive value means the cursor moved
        /// left.
        /// </summary>
        int dirx = 0;//拖拽的方向，左右方向
        int diry = 0;//拖拽的方向，上下方向
        /// <summary>
        /// Stored as a fraction of pictureBox width. For example, a cursor 250 px into a 500 px box
        /// gives 0.5.
        /// </summary>
        double offsetX = 0; //鼠标拖动的时候水平偏移量
        double offsety = 0;//鼠标拖动的时候垂直偏移量
        double aspectRatio = 0;//图片拉伸的比率，在鼠标滚动中用
        /// <summary>
        /// Distinct from startPoint and endPoint by letter case. StartPoint is also reused in
        /// MouseMove as the new box location, and EndPoint is the zoom anchor read by imgLargen.
        /// </summary>
        private Point StartPoint = Point.Empty;
        private Point EndPoint = Point.Empty;
        private System.ComponentModel.IContainer components = null;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem 保存ToolStripMenuItem1;
        private ToolStripMenuItem 向左旋转90度ToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem 向右旋转90度ToolStripMenuItem;
        private PictureBox pictureBox;
        public static frmPictureViewer Instance//使窗体成为单键窗体
        {
            get
            {
                // Created on the first get, and the same form is returned on every later get.
                if (instance == null)
                    instance = new frmPictureViewer();
                return instance;
            }

        }
        public frmPictureViewer()
        {
            InitializeComponent();
            this.Icon = AppInfo.GetIcon();
            this.pictureBox.Hide();
            // A wheel event goes to the control with focus, which pictureBox_MouseEnter gives to
            // pictureBox.
            this.pictureBox.MouseWheel += new MouseEventHandler(this.imgPicturesMouseWheel);//定义鼠标的滚轮和图片的大小变换
        }
        /// <summary>
        /// 显示网络图片
        /// </summary>
        /// <param name="src"></param>
        public void ShowPicture(string src)
        {
            // Failures in the synchronous part, such as decoding, path building or a cache read,
            // set the title to ViewerFail and are logged. The background download has its own
            // handler.
            try
            {

                this.Text =  Resources.ViewerTip;
                this.Visible = true;
                this.BringToFront();

                //base64图片直接显示
                if (src.StartsWith(Resources.IMGTag))
                {
                    // An inline base64 image is shown directly and never written to the cache.
                    img = CImageLibrary.FromBase64(src);
                    this.InitImage();
                    return;
                }

                var filename = string.Empty;
                filename = src.Substring(src.LastIndexOf('/') + 1);
                // Drops the query string, so "a.png?x=1" is checked as "a.png".
                if (filename.Contains("?") && filename.Split('?').Length != 0)
                {
                    filename = filename.Split('?')[0];
                }
                // When the name is not an image name or contains invalid file-name characters, the
                // cache file gets a .jpg extension. Because the MD5 covers the whole src,
                // including any query string, URLs that differ only in the query are cached
                // separately.
                if (!CheckData.IsImage(filename) || !IsPlainFileName(filename))
                {
                    filename = Encryption.GetMD5(src) + ".jpg";
                }
                else
                {
                    // Image names keep their extension; the name itself becomes the MD5 of src.
                    filename = Encryption.GetMD5(src) + Path.GetExtension(filename);
                }
                this.Text = Resources.ViewerTip;

                //检查目录是否存在
                if (!Directory.Exists(Config.CacheImageDir))
                    Directory.CreateDirectory(Config.CacheImageDir);

                string imgfile = (Path.Combine(Config.CacheImageDir, filename));

                //检测本地缓存是否存在
                if (File.Exists(imgfile))
                {
                    // A cache hit is loaded synchronously. Image.FromFile keeps the file open for
                    // as long as the Image lives.
                    img = Image.FromFile(imgfile);
                    this.InitImage();
                    return;
                }

                this.Text = Resources.Downloading;
                // Runs on a thread-pool thread. Every control update is posted back to the UI
                // thread with this.BeginInvoke, because WinForms controls may only be touched from
                // the thread that owns them.
                Action loadImage = delegate ()
                {
                    try
                    {
                        //下载图片
                        if (DownLoadFile.DownloadImage(src, imgfile))
                        {
                            this.BeginInvoke(new Action(() =>
                            {
                                this.Text = Resources.ViewerTip;
                                img = Image.FromFile(imgfile);
                                this.InitImage();
                            }));
                        }
                        else
                        {
                            this.BeginInvoke(new Action(() =>
                            {
                                this.Text = Resources.DownLoadFail;
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the download, or from posting to the UI thread, are
                        // logged here and the title shows DownLoadFail.
                        LogHelper.Log(Resources.Error + ex.ToString());
                        this.BeginInvoke(new Action(() =>
                        {
                            this.Text = Resources.DownLoadFail;
                        }));
                    }
                };
                // The call returns at once, and ShowPicture finishes while the download is still
                // running.
                loadImage.BeginInvoke(null, null); //异步方法
            }
            catch (Exception ex)
            {
                this.Text = Resources.ViewerFail;
                LogHelper.Log( Resources.Error + ex.ToString());
            }


        }
        /// <summary>
        /// 判断是否为不含目录部分的单一文件名
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static bool IsPlainFileName(string filename)
        {
            // Rejects null, empty, and names made only of dots such as "." or "..", because
            // Trim('.') reduces those to empty.
            if (string.IsNullOrEmpty(filename) || filename.Trim('.').Length == 0)
            {
                return false;
            }
            // GetInvalidFileNameChars includes the directory separators, so any name with a path
            // part fails this check.
            return filename.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
        /// <summary>
        /// 显示本地图片
        /// </summary>
        /// <param name="imgfile"></param>
        public void ShowLocalPicture(string imgfile)
        {
            try
            {
                this.Text = (Resources.ViewerTip);
                this.Visible = true;
                this.BringToFront();
                // When the file does not exist, nothing is loaded and the earlier img and
                // pictureBox contents stay.
                if (File.Exists(imgfile))
                {
                    this.img = Image.FromFile(imgfile);
                    InitImage();
                }
            }
            catch (Exception ex)
            {
                this.Text = Resources.ViewerFail;
                LogHelper.Log(Resources.Error + ex.ToString());

            }

        }

        #region 图片事件处理
        /// <summary>
        /// 图片初始化
        /// </summary>
        private void InitImage()
        {
            if (img == null)
            {
                return;
            }
            // Compares against the form's outer Width and Height, not its ClientSize. For example,
            // a 300x200 image in a 600x500 form goes at (150,150).
            if (img.Width <= this.Width && img.Height <= this.Height)//图片小于界面时，居中显示
            {
                Point p = new Point();//创建图片的位置
                p.X = this.Width / 2 - img.Width / 2;
                p.Y = this.Height / 2 - img.Height / 2;
                this.pictureBox.Image = img;
                this.pictureBox.Bounds = new Rectangle(p, pictureBox.Image.Size);
            }
            else
            {
                // The box is sized before the image is assigned, so SizeMode Zoom draws it
                // straight into the fitted bounds.
                zoomToFit(img);//图片过大时，等比缩放到界面中
                this.pictureBox.Image = img;
            }
        }
        /// <summary>
        /// 旋转角度之后做的操作
        /// </summary>
        private void rotateAfter()
        {
            if (pictureBox.Image != null)
            {
                zoomToFit(pictureBox.Image);
            }
        }
        /// <summary>
        /// 图片等比缩放，保证图片完全显示在面板中
        /// </summary>
        /// <param name="image"></param>
        private void zoomToFit(Image image)
        {
            // The larger of the two ratios decides which side touches the form's edge. For
            // example, a 1200x600 image in a 600x500 form gives Wf=2 and Hf=1.2, so the box
            // becomes 600x300 at top 100.
            int iwidth = 0, iheight = 0;
            double Wf;
            double Hf;
            Wf = image.Width / (1.0 * this.Width);
            Hf = image.Height / (1.0 * this.Height);
            if (Wf > Hf)
            {
                iwidth = this.Width;//拉伸宽度为窗体宽度
                iheight = (int)(image.Height / Wf);//高度等比缩放
                pictureBox.Location = new Point(0, (this.Height - iheight) / 2);
            }
            else
            {
                iheight = this.Height;//拉伸高度为窗体高度
                iwidth = (int)(image.Width / Hf);//宽度等比缩放
                pictureBox.Location = new Point((this.Width - iwidth) / 2, 0);
            }
            pictureBox.Size = new Size(iwidth, iheight);
        }
        /// <summary>
        /// 改变bound的值
        /// </summary>
        /// <param name="str"></param>
        private Rectangle Str2bound(string str)
        {
            // Parses "x,y,w,h", so "10,20,300,200" gives Rectangle(10,20,300,200). Parts after the
            // fourth are ignored. Fewer than four parts throw IndexOutOfRangeException, and a
            // non-numeric part throws FormatException from Convert.ToInt32.
            string[] sp;
            int[] num;
            int i = 0;
            Rectangle bound;
            sp = str.Split(',');
            num = new int[sp.Length];
            for (i = 0; i < num.Length; i++)
            {
                num[i] = Convert.ToInt32(sp[i]);
            }
            bound = new Rectangle(num[0], num[1], num[2], num[3]);//拼接出一个矩阵，这个矩阵是目前图片需要变化成的矩阵
            return bound;
        }

        private void frmPictureViewer_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// While visible, a close only hides the window and cancels, so the Instance form is
        /// reused. Once hidden, or at application exit or shutdown, a close goes through.
        /// </summary>
        private void frmPictureViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!this.Visible || e.CloseReason == CloseReason.ApplicationExitCall
                || e.CloseReason == CloseReason.WindowsShutDown || e.CloseReason == CloseReason.TaskManagerClosing)
            {
                return;
            }
            // img is kept, and the next ShowPicture or ShowLocalPicture call replaces it.
            pictureBox.Image = null;
            this.Visible = false; //隐藏form
            e.Cancel = true;
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            if (img == null)
            {
                // Cancelling hides the Save and rotate items while there is nothing to act on.
                e.Cancel = true;
            }
        }

        private void 保存ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                if (img != null)
                {

                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                    saveFileDialog1.Filter = "jpeg|*.jpg|bmp|*.bmp|gif|*.gif|png|*.png";
                    saveFileDialog1.Title = Resources.SaveImage;
                    // FileName is reset first, so an empty FileName after ShowDialog means the
                    // dialog was cancelled.
                    saveFileDialog1.FileName = "";
                    int pFlag;//文件选中的Index，获取文件的后缀
                    saveFileDialog1.ShowDialog();
                    if (saveFileDialog1.FileName != "")//判断是否给出了保存的路径
                    {
                        // SaveFileDialog.OpenFile creates the chosen file, or overwrites it if it
                        // exists.
                        FileStream saveFile = (FileStream)saveFileDialog1.OpenFile();
                        // FilterIndex is 1-based and follows the order of the four filter pairs: 1
                        // for jpeg through 4 for png.
                        pFlag = saveFileDialog1.FilterIndex;
                        switch (pFlag)
                        {
                            case 1:
                                img.Save(saveFile, System.Drawing.Imaging.ImageFormat.Jpeg);
                                break;
                            case 2:
                                img.Save(saveFile, System.Drawing.Imaging.ImageFormat.Bmp);
                                break;
                            case 3:
                                img.Save(saveFile, System.Drawing.Imaging.ImageFormat.Gif);
                                break;
                            case 4:
                                img.Save(saveFile, System.Drawing.Imaging.ImageFormat.Png);
                                break;
                            default:
                                break;
                        }

                        saveFile.Close();

                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Resources.SaveImageFail + ex.ToString());
            }
        }
        /// <summary>
        /// 向左旋转90度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 向左旋转90度ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {

                if (img == null)
                {
                    return;
                }
                // Steps the rotate object by -1 and applies it to img, then assigns img back to
                // the box.
                rotate.IncRotate(-1);
                rotate.apply(img);
                pictureBox.Image = img;
            }
            catch (System.Exception ex)
            {
                LogHelper.Log(Resources.RotateImageFail + ex.ToString());
            }
        }

        private void pictureBox_MouseEnter(object sender, EventArgs e)
        {
            // Gives pictureBox focus so that it receives MouseWheel events.
            pictureBox.Focus();
        }
        /// <summary>
        /// 鼠标滚轮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgPicturesMouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                if (img == null)
                {
                    return;
                }
                // Order matters: dragPic records the cursor's fraction inside the box and the
                // aspectRatio that imgLargen reads. While aspectRatio is still 0, imgLargen would
                // divide by zero for h.
                dragPic();
                imgLargen(e.Delta);
            }
            catch (Exception ex)
            {
                LogHelper.Log(Resources.Error + ex.ToString());
            }
        }
        /// <summary>
        /// 获取鼠标相对于窗体的坐标
        /// </summary>
        /// <returns></returns>
        private Point getSpace()
        {
            // Converts screen coordinates by subtracting this.Left - startPoint.X. With startPoint
            // at (0,0), a cursor at (500,400) over a form at (100,50) gives (400,350).
            Point point = Cursor.Position;
            point.X -= this.Left - startPoint.X;
            point.Y -= this.Top - startPoint.Y;
            return point;
        }
        /// <summary>
        /// 获取鼠标的坐标
        /// </summary>
        /// <returns></returns>
        private System.Drawing.Point getCursorInPicture()
        {
            Point point1 = new Point();

            // Screen position minus the form's Left/Top and the box's Left/Top. For example,
            // cursor (500,400), form (100,50) and box (150,100) give (250,250).
            point1.X = Cursor.Position.X - pictureBox.Left - this.Left;
            point1.Y = Cursor.Position.Y - pictureBox.Top - this.Top;

            return point1;
        }
        private void dragPic()
        {
            dragPicAt(getCursorInPicture());
        }
        /// <summary>
        /// 图片拖拽处理，对offsetX重新赋值
        /// </summary>
        /// <param name="p"></param>
        private void dragPicAt(Point p)
        {

            // Both points get the cursor's form-relative position. imgLargen places the box so
            // this point stays under the cursor.
            StartPoint = getSpace();

            EndPoint = StartPoint;

            // These are double divisions, so a zero-width box yields Infinity or NaN rather than
            // an exception.
            offsetX = p.X / (pictureBox.Width * 1.0);

            //处理图片左右的偏移量

            offsety = p.Y / (pictureBox.Height * 1.0);

            try
            {
                // aspectRatio is width/height, e.g. 800x600 gives 1.333. When the box has no image the
                // exception is swallowed and the old aspectRatio stays.
                aspectRatio = pictureBox.Image.Width / (1.0 * pictureBox.Image.Height);
            }
            catch
            {
            }
        }
        /// <summary>
        /// 图片的等比例缩放，根据鼠标滚轮的值，决定图片缩放的比例。
        /// </summary>
        private void imgLargen(double delta)
        {
            //l-left,t-Top,w-width,h-height; 缩放后图像控件左上角顶点坐标及宽高
            double l;
            double t;
            double w;
            double h;
            double temp;
            // Scales the box by 1 + 0.005*delta. For example, a 400 px box with delta 120 becomes
            // 640, and with delta -120 (divided to -75) becomes 250.
            if (delta < 0)
            {
                delta = delta / 1.6;//缩小时减缓缩放的速度
            }
            temp = pictureBox.Width;//用来保存图片的原始宽
            w = Math.Max(25, temp + temp * 0.005 * delta);//25确保不要让滚轮过度缩小
            // With aspectRatio 1.333, a width of 640 gives a height of about 480.
            h = w / aspectRatio;//w与h的比值不变，实现等比例缩放
            // Places the box so the recorded fraction lands on EndPoint. For example, with offsetX
            // 0.5 and w 640, the left edge is EndPoint.X - 320.
            l = -(w * offsetX) + EndPoint.X;
            t = -(h * offsety) + EndPoint.Y;
            // This check comes before any assignment, so at or above this area the box keeps its
            // size and position.
            if (w * h >= 104857600)//图片过大时不再放大
            {
                return;
            }
            pictureBox.Width = (int)w;
            pictureBox.Height = (int)h;
            // Negative positions are clamped to 0, so an enlarged box grows only to the right and
            // down from the form's top-left corner.
            if ((int)t < 0)
            {
                pictureBox.Top = 0;
            }
            else
            {
                pictureBox.Top = (int)t;
            }
            if ((int)l < 0)
            {
                pictureBox.Left = 0;
            }
            else
            {
                pictureBox.Left = (int)l;
            }
            // Processes pending messages so the resized box repaints before the next wheel event
            // is handled.
            Application.DoEvents();
        }

        private void frmPictureViewer_SizeChanged(object sender, EventArgs e)
        {
        }

        private void frmPictureViewer_RegionChanged(object sender, EventArgs e)
        {
        }

        private void frmPictureViewer_ResizeEnd(object sender, EventArgs e)
        {
            // Refits the image after a drag-resize ends, which discards any zoom or drag.
            InitImage();
        }

        private void pictureBox_Click(object sender, EventArgs e)
        {
        }

        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Remembers the press point inside the box and shows the move cursor.
            endPoint = e.Location;
            this.Cursor = Cursors.SizeAll;
        }

        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The box moves by the cursor's movement, so the press point stays under the
                // cursor and endPoint needs no update. For example, pressing at (50,40) and moving
                // to (60,45) shifts the box by 10 right and 5 down.
                dirx = endPoint.X - e.Location.X;
                diry = endPoint.Y - e.Location.Y;
                StartPoint.X = pictureBox.Location.X - dirx;
                StartPoint.Y = pictureBox.Location.Y - diry;
                pictureBox.Location = StartPoint;
            }
            else
            {
                // Moving without the left button held restores the normal cursor.
                this.Cursor = Cursors.Default;
            }
        }

        private void frmPictureViewer_Resize(object sender, EventArgs e)
        {
            // Resize fires many times during a resize. Each time, a pool thread waits 300 ms and
            // then recenters the image.
            new Action(centerPictureAsync).BeginInvoke(null, null);
        }

        private void pictureBox_LoadCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }

        /// <summary>
        /// 窗体大小改变后，延时居中图片
        /// </summary>
        private void centerPictureAsync()
        {
            try
            {
                // The wait blocks a pool thread, not the UI thread.
                Thread.Sleep(300);
                // If the form is disposed between this check and BeginInvoke, the exception is
                // caught and logged.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }
                this.BeginInvoke(new Action(centerPicture));
            }
            catch (Exception ex)
            {
                LogHelper.Log(Resources.Error + ex.ToString());
            }
        }

        /// <summary>
        /// 图片小于界面时，居中显示
        /// </summary>
        private void centerPicture()
        {
            // A box larger than the form, for example after zooming, is left where it is.
            if (pictureBox.Width <= this.Width && pictureBox.Height <= this.Height)
            {
                Point p = new Point();
                p.X = this.Width / 2 - pictureBox.Width / 2;
                p.Y = this.Height / 2 - pictureBox.Height / 2;
                pictureBox.Location = p;
                Application.DoEvents();
            }
        }

        #endregion
        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components owns contextMenuStrip1, which was created with it, and base.Dispose
            // disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu and pictureBox and attaches the designer events. The wheel
        /// handler is attached in the constructor instead. SizeMode Zoom scales the image inside
        /// whatever Bounds the code sets, keeping its aspect ratio. The right-rotate item and the
        /// separator are created hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.保存ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.向左旋转90度ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.向右旋转90度ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.保存ToolStripMenuItem1,
            this.向左旋转90度ToolStripMenuItem,
            this.toolStripSeparator1,
            this.向右旋转90度ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(101, 76);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // 保存ToolStripMenuItem1
            // 
            this.保存ToolStripMenuItem1.Name = "保存ToolStripMenuItem1";
            this.保存ToolStripMenuItem1.Size = new System.Drawing.Size(100, 22);
            this.保存ToolStripMenuItem1.Text = "保存";
            this.保存ToolStripMenuItem1.Click += new System.EventHandler(this.保存ToolStripMenuItem1_Click);
            // 
            // 向左旋转90度ToolStripMenuItem
            // 
            this.向左旋转90度ToolStripMenuItem.Name = "向左旋转90度ToolStripMenuItem";
            this.向左旋转90度ToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.向左旋转90度ToolStripMenuItem.Text = "向左旋转90度";
            this.向左旋转90度ToolStripMenuItem.Click += new System.EventHandler(this.向左旋转90度ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(97, 6);
            this.toolStripSeparator1.Visible = false;
            // 
            // 向右旋转90度ToolStripMenuItem
            // 
            this.向右旋转90度ToolStripMenuItem.Name = "向右旋转90度ToolStripMenuItem";
            this.向右旋转90度ToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.向右旋转90度ToolStripMenuItem.Text = "向右旋转90度";
            this.向右旋转90度ToolStripMenuItem.Visible = false;
            // 
            // pictureBox
            // 
            this.pictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pictureBox.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox.ContextMenuStrip = this.contextMenuStrip1;
            this.pictureBox.Location = new System.Drawing.Point(105, 105);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(361, 305);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 1;
            this.pictureBox.TabStop = false;
            this.pictureBox.LoadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(this.pictureBox_LoadCompleted);
            this.pictureBox.Click += new System.EventHandler(this.pictureBox_Click);
            this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
            this.pictureBox.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseMove);
            // 
            // frmPictureViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(594, 557);
            this.Controls.Add(this.pictureBox);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(20, 39);
            this.Name = "frmPictureViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmPictureViewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPictureViewer_FormClosing);
            this.Load += new System.EventHandler(this.frmPictureViewer_Load);
            this.ResizeEnd += new System.EventHandler(this.frmPictureViewer_ResizeEnd);
            this.RegionChanged += new System.EventHandler(this.frmPictureViewer_RegionChanged);
            this.SizeChanged += new System.EventHandler(this.frmPictureViewer_SizeChanged);
            this.Resize += new System.EventHandler(this.frmPictureViewer_Resize);
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
