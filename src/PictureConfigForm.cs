/*
 * Loads the image at filePath, scales it by the mode chosen in the combo box, and shows a 1280x480
 * window of the result that the scroll bars move. On load, the form creates the fixed-size output
 * bitmap and a matching byte buffer, then selects mode 0, which triggers the first load. Each load
 * copies the scaled pixels into cloneImage once. Each scroll copies the visible rows from
 * cloneImage into frameBuffer and then into returnPicture, which the caller reads after Confirm
 * returns OK.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

using System.IO;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using FFmpeg.NET;

namespace VFD_Setup
	{
    public partial class PictureConfigForm : Form
        {
        /// <summary>
        /// Full-size copy of the file's image; replaced on each load.
        /// </summary>
        private Bitmap oBitmap;
        /// <summary>
        /// Whole output image at 3 bytes per pixel, 1280*480*3 = 1843200 bytes.
        /// </summary>
        private byte[] frameBuffer;
        /// <summary>
        /// Raw 24bpp rows of the scaled image, row padding included.
        /// </summary>
        private byte[] cloneImage;
        private int WBitmap;
        private int HBitmap;
        private int showX;
        private int showY;
        /// <summary>
        /// Padding bytes at the end of each cloneImage row.
        /// </summary>
        private int skipstride;


        public Bitmap returnPicture { get; set; }
        public String filePath { get; set; }
        public String fileName { get; set; }

        public PictureConfigForm (String Path, String Name, Point startP)
            {
            InitializeComponent ();
            filePath = Path;
            fileName = Name;
            this.Location = startP;
            WBitmap = 0;
            HBitmap = 0;
            showX = 0;
            showY = 0;
            oBitmap = null;
            }

        private void PictureConfigForm_init(object sender, EventArgs e)
            {
            // The output is always 1280x480, so its rows are 3840 bytes, a multiple of 4; the
            // locked stride therefore has no padding and matches frameBuffer exactly.
            returnPicture = new Bitmap (1280, 480);
            frameBuffer = new byte[1843200];
            // Moving the index from none to 0 raises SelectedIndexChanged, which runs Loadimage
            // for the first display.
            convertType_Cb.SelectedIndex = 0;
            }
        private void pictureConfigClose(object sender, FormClosingEventArgs e)
            {
            oBitmap.Dispose ();                  // 手动释放原始图片资源
            GC.Collect ();
            }


        private void Loadimage()
            {
            Bitmap tempImg = new Bitmap (filePath);
            if (tempImg != null)
                {
                // The bitmap of the previous load is released before it is replaced.
                if (oBitmap != null)
                    oBitmap.Dispose ();
                // Copying and then disposing the bitmap opened from the path releases the file,
                // which GDI+ keeps locked while that bitmap lives.
                oBitmap = new Bitmap (tempImg);
                tempImg.Dispose ();                 // 手动释放原始图片资源
                }

            writesize_Lb.Text = oBitmap.Width.ToString () + "X" + oBitmap.Height.ToString () + " " + "px";

            if (oBitmap != null)
                {
                Size size = new Size ();
                size.Height = oBitmap.Height;
                size.Width = oBitmap.Width;

                if (convertType_Cb.SelectedIndex == 1)
                    {
                    size.Height = 480;                                          //壓縮放大
                    size.Width = 1280;
                    }
                else if (convertType_Cb.SelectedIndex == 2)
                    {
                    // Scales to width 1280 and keeps the aspect ratio, e.g. 640x240 gives 240 /
                    // 0.5 = 480 high.
                    size.Height = (int) (oBitmap.Height / ((double) oBitmap.Width / 1280));    //寬為基準 >放大
                    size.Width = 1280;
                    }
                else if (convertType_Cb.SelectedIndex == 3)
                    {
                    size.Height = 480;
                    // Scales to height 480 and keeps the aspect ratio, e.g. 2560x960 gives 2560 /
                    // 2 = 1280 wide.
                    size.Width = (int) (oBitmap.Width / ((double) oBitmap.Height / 480));    //高為基準 <縮小
                    }
                else //(convertType_Cb.SelectedIndex == 0 或意外)                    //原圖
                    {
                    size.Height = oBitmap.Height;
                    size.Width = oBitmap.Width;
                    }
                Bitmap oBitmap2 = new Bitmap (oBitmap, size);

                //得到图片數據
                BitmapData umbitmapdata = oBitmap2.LockBits (new Rectangle (0, 0, oBitmap2.Width, oBitmap2.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                WBitmap = oBitmap2.Width;
                HBitmap = oBitmap2.Height;
                int stride = umbitmapdata.Stride;                   //Stride 向下移动一行所需的字节数
                cloneImage = new byte[stride * HBitmap];
                // For example, width 5 gives 15 bytes of pixels, the stride rounds up to 16, so
                // skipstride is 1.
                skipstride = stride - WBitmap * 3;
                System.Runtime.InteropServices.Marshal.Copy (umbitmapdata.Scan0, cloneImage, 0, cloneImage.Length);
                oBitmap2.UnlockBits (umbitmapdata);

                hScrollBar1.Value = vScrollBar1.Value = 0;
                // Scroll range is the overflow beyond the window, e.g. width 2000 gives 720;
                // LargeChange 1 lets Value reach Maximum.
                hScrollBar1.Maximum = oBitmap2.Width > 1280 ? oBitmap2.Width - 1280 : 0;
                vScrollBar1.Maximum = oBitmap2.Height > 480 ? oBitmap2.Height - 480 : 0;
                oBitmap2.Dispose ();
                // Draws the first view at offset 0,0.
                ScrollBar_Scroll (null, null);
                }
            }

        private void conv_Bt_Click(object sender, EventArgs e)
            {
            // OK tells the caller to take returnPicture.
            DialogResult = DialogResult.OK;
            Close ();
            }
        private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
            {
            showX = hScrollBar1.Value;
            showY = vScrollBar1.Value;
            BitmapData umbitmapdata2 = returnPicture.LockBits (new Rectangle (0, 0, returnPicture.Width, returnPicture.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            int copyw, copyh, locAdj;

            // Clearing first leaves any uncovered area black.
            for (int y = 0; y < frameBuffer.Length; y++)
                frameBuffer[y] = 0;
            copyw = WBitmap < 1280 ? WBitmap : 1280;
            copyh = HBitmap < 480 ? HBitmap : 480;
            // A narrower image is centred horizontally, e.g. width 1000 gives a 140-pixel margin;
            // shorter images are not centred vertically and sit at the top.
            locAdj = copyw != 1280 ? (1280 - WBitmap) / 2 : 0;

            for (int y = 0; y < copyh; y++)
                {
                // Source offset is stride bytes times row y+showY plus 3*showX; destination rows
                // are 3840 bytes apart.
                System.Buffer.BlockCopy (cloneImage, (WBitmap * 3 + skipstride) * (y + showY) + 3 * showX, frameBuffer, locAdj * 3 + 3840 * y, copyw * 3);
                }

            System.Runtime.InteropServices.Marshal.Copy (frameBuffer, 0, umbitmapdata2.Scan0, frameBuffer.Length);
            returnPicture.UnlockBits (umbitmapdata2);

            PB_Graphic.Image = returnPicture;
            GC.Collect ();
            }

        private void selectConvertType_Change(object sender, EventArgs e)
            {
            Loadimage ();
            }


        private IContainer components = null;
        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                {
                components.Dispose ();
                }

            base.Dispose (disposing);
            }
        private Label gsize_Lb;
        private Label convert_Lb;
        private ComboBox convertType_Cb;
        private Button conv_Bt;

        private PictureBox PB_Graphic;
        private Label writesize_Lb;
        private VScrollBar vScrollBar1;
        private HScrollBar hScrollBar1;
        private Label note_Lb;

        private void InitializeComponent()
            {
            gsize_Lb = new Label ();
            convert_Lb = new Label ();
            convertType_Cb = new ComboBox ();
            conv_Bt = new Button ();
            PB_Graphic = new PictureBox ();
            writesize_Lb = new Label ();
            vScrollBar1 = new VScrollBar ();
            hScrollBar1 = new HScrollBar ();
            note_Lb = new Label ();
            ((System.ComponentModel.ISupportInitialize) PB_Graphic).BeginInit ();
            SuspendLayout ();
            // 
            // gsize_Lb
            // 
            gsize_Lb.AutoSize = true;
            gsize_Lb.Location = new Point (9, 11);
            gsize_Lb.Name = "gsize_Lb";
            gsize_Lb.Size = new Size (73, 12);
            gsize_Lb.TabIndex = 3;
            gsize_Lb.Text = "Original Size :";
            // 
            // convert_Lb
            // 
            convert_Lb.AutoSize = true;
            convert_Lb.Font = new Font ("微軟正黑體", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 136);
            convert_Lb.Location = new Point (2, 196);
            convert_Lb.Name = "convert_Lb";
            convert_Lb.Size = new Size (125, 21);
            convert_Lb.TabIndex = 10;
            convert_Lb.Text = "Size Conversion :";
            // 
            // convertType_Cb
            // 
            convertType_Cb.DropDownStyle = ComboBoxStyle.DropDownList;
            convertType_Cb.FormattingEnabled = true;
            convertType_Cb.Items.AddRange (new object[] { "Original", "Max Picture (▲ x ◀ )", "Width => 1280", "Height => 480" });
            convertType_Cb.Location = new Point (133, 199);
            convertType_Cb.Name = "convertType_Cb";
            convertType_Cb.Size = new Size (112, 20);
            convertType_Cb.TabIndex = 9;
            convertType_Cb.SelectedIndexChanged += new EventHandler (selectConvertType_Change);
            // 
            // conv_Bt
            // 
            conv_Bt.Location = new Point (463, 186);
            conv_Bt.Name = "conv_Bt";
            conv_Bt.Size = new Size (105, 44);
            conv_Bt.TabIndex = 11;
            conv_Bt.Text = "Confirm";
            conv_Bt.UseVisualStyleBackColor = true;
            conv_Bt.Click += new EventHandler (conv_Bt_Click);
            // 
            // PB_Graphic
            // 
            PB_Graphic.BackColor = Color.White;
            PB_Graphic.BackgroundImageLayout = ImageLayout.None;
            PB_Graphic.Location = new Point (6, 26);
            PB_Graphic.Name = "PB_Graphic";
            PB_Graphic.Size = new Size (542, 133);
            PB_Graphic.SizeMode = PictureBoxSizeMode.StretchImage;
            PB_Graphic.TabIndex = 2;
            PB_Graphic.TabStop = false;
            // 
            // writesize_Lb
            // 
            writesize_Lb.AutoSize = true;
            writesize_Lb.Location = new Point (79, 11);
            writesize_Lb.Name = "writesize_Lb";
            writesize_Lb.Size = new Size (0, 12);
            writesize_Lb.TabIndex = 14;
            // 
            // vScrollBar1
            // 
            vScrollBar1.LargeChange = 1;
            vScrollBar1.Location = new Point (551, 26);
            vScrollBar1.Maximum = 0;
            vScrollBar1.Name = "vScrollBar1";
            vScrollBar1.Size = new Size (17, 132);
            vScrollBar1.TabIndex = 16;
            vScrollBar1.Scroll += new ScrollEventHandler (ScrollBar_Scroll);
            // 
            // hScrollBar1
            // 
            hScrollBar1.LargeChange = 1;
            hScrollBar1.Location = new Point (6, 162);
            hScrollBar1.Maximum = 0;
            hScrollBar1.Name = "hScrollBar1";
            hScrollBar1.Size = new Size (542, 22);
            hScrollBar1.TabIndex = 17;
            hScrollBar1.Scroll += new ScrollEventHandler (ScrollBar_Scroll);
            // 
            // note_Lb
            // 
            note_Lb.AutoSize = true;
            note_Lb.Font = new Font ("微軟正黑體", 12F, FontStyle.Regular, GraphicsUnit.Point, 136);
            note_Lb.Location = new Point (251, 201);
            note_Lb.Name = "note_Lb";
            note_Lb.Size = new Size (207, 16);
            note_Lb.TabIndex = 18;
            note_Lb.Text = "Note: Maximum size 1280x480 !";
            // 
            // PictureConfigForm
            // 
            AutoScaleDimensions = new SizeF (6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size (583, 239);
            Controls.Add (note_Lb);
            Controls.Add (vScrollBar1);
            Controls.Add (hScrollBar1);
            Controls.Add (writesize_Lb);
            Controls.Add (PB_Graphic);
            Controls.Add (conv_Bt);
            Controls.Add (convert_Lb);
            Controls.Add (convertType_Cb);
            Controls.Add (gsize_Lb);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "PictureConfigForm";
            Text = "圖片轉換設定 (v1.2.8.4)";
            FormClosing += new FormClosingEventHandler (pictureConfigClose);
            Load += new EventHandler (PictureConfigForm_init);
            ((System.ComponentModel.ISupportInitialize) PB_Graphic).EndInit ();
            ResumeLayout (false);
            PerformLayout ();
            }
        }
    }
