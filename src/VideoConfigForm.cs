/*
 * Reads a video's frame size with the ffmpeg executable in the application folder, lets the user
 * choose a conversion type and crop rectangle, and converts the file to H.264 MP4. The load
 * handler stores width and height from the metadata, and result_check later clamps the crop size
 * to them. The Convert button reads the text boxes, disables the form and starts StartConverting.
 * Engine events then redraw a bitmap progress bar through performStep, and OnComplete or OnError
 * enable the form again. OnComplete sets DialogResult from whether returnOutputName was filled,
 * then closes the form, so a caller reads returnOutputName and returnOutputLength only after an OK
 * result.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.IO.Ports;
using System.Windows.Forms;
using FFmpeg.NET;
using FFmpeg.NET.Events;
using System.Drawing;
using System.Threading.Tasks;

namespace VFD_Setup
{
    public class VideoConfigForm : Form
    {
        /// <summary>
        /// Backing image of the progress bar and the Graphics that draws into it; ProgressBar_init
        /// creates both and performStep replaces the Graphics on each update.
        /// </summary>
        private Bitmap bmp;
        private Graphics g;

        /// <summary>
        /// Pixels per percent of the bar: the 545-pixel picture box gives 5.45, so 40% fills 218
        /// pixels.
        /// </summary>
        private double pbUnit;
        private int pbWIDTH;
        private int pbHEIGHT;
        private int pbComplete;

        /// <summary>
        /// Set by convertType_select from the frame size; a 1920-wide video with Full Screen gives
        /// 1920 / 1280 = 1.5, and Overlay Crop sets 0.
        /// </summary>
        private float scaleRate;

        private System.ComponentModel.IContainer components = null;
        private Button conv_Bt;
        private Label fName_Lb;
        private Label name_Lb;
        private Label videoWidth_Lb;
        private Label videoHeight_Lb;
        private Label videoW_Lb;
        private Label videoH_Lb;
        private ComboBox convertType_Cb;
        private Label convert_Lb;
        private GroupBox cropArea_Gb;
        private TextBox rectPY_Tb;
        private Label label2;
        private TextBox rectPX_Tb;
        private Label label4;
        private TextBox cropRH_Tb;
        private Label crh_Lb;
        private TextBox cropRW_Tb;
        private Label crw_Lb;
        private PictureBox pB_progressbar;

        private string _inputfilePath;
        public string inputfilePath
        {
            get { return _inputfilePath; }
            set { _inputfilePath = value; }
        }

        private string _outputfilePath;
        public string outputfilePath
        {
            get { return _outputfilePath; }
            set { _outputfilePath = value; }
        }

        private string _fileName;
        public string fileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Zero until the load handler reads the metadata; result_check clamps the crop width box
        /// to this value.
        /// </summary>
        private int _videoWidth;
        private int videoWidth
        {
            get { return _videoWidth; }
            set { _videoWidth = value; }
        }

        private int _videoHeight;
        private int videoHeight
        {
            get { return _videoHeight; }
            set { _videoHeight = value; }
        }

        /// <summary>
        /// Whole seconds of the total duration as text, taken as the part before '.', so 95.48
        /// becomes "95"; rewritten on every progress event.
        /// </summary>
        private string _returnTotalDuration;
        public string returnTotalDuration
        {
            get { return _returnTotalDuration; }
            set { _returnTotalDuration = value; }
        }

        /// <summary>
        /// Filled only by OnComplete, and only when the output stays within the size limit.
        /// </summary>
        private string _returnOutputName;
        public string returnOutputName
        {
            get { return _returnOutputName; }
            set { _returnOutputName = value; }
        }

        private string _returnOutputLength;
        public string returnOutputLength
        {
            get { return _returnOutputLength; }
            set { _returnOutputLength = value; }
        }

        /// <summary>
        /// ProgressBar_init must follow InitializeComponent because it reads the picture box size.
        /// </summary>
        public VideoConfigForm(string Path, string Name, string outPath, Point startP)
        {
            InitializeComponent();

            inputfilePath = Path;
            fileName = Name;
            outputfilePath = outPath;
            this.Location = startP;

            videoWidth = 0;
            videoHeight = 0;

            ProgressBar_init();
        }

        /// <summary>
        /// The boxes normally hold digits only, because area_filter drops other keys and
        /// result_check writes "0" into an empty box. The form stays disabled until OnComplete,
        /// OnError or the missing-file branch of StartConverting enables it again.
        /// </summary>
        private void set_Click(object sender, EventArgs e)
        {
            int conv = convertType_Cb.SelectedIndex;
            int width = Convert.ToInt32(cropRW_Tb.Text);
            int height = Convert.ToInt32(cropRH_Tb.Text);
            int X = Convert.ToInt32(rectPX_Tb.Text);
            int Y = Convert.ToInt32(rectPY_Tb.Text);

            this.Enabled = false;

            Task t = StartConverting(inputfilePath, outputfilePath, conv, width, height, X, Y);
        }

        /// <summary>
        /// Draws the bar at 0% with its label at x = 545 / 2 - 120 = 152.
        /// </summary>
        private void ProgressBar_init()
        {
            pbWIDTH = pB_progressbar.Width;
            pbHEIGHT = pB_progressbar.Height;
            pbUnit = pbWIDTH / 100d;
            pbComplete = 0;

            bmp = new Bitmap(pbWIDTH, pbHEIGHT);
            g = Graphics.FromImage(bmp);
            g.Clear(Color.LightSeaGreen);
            g.FillRectangle(Brushes.DarkSeaGreen, new Rectangle(0, 0, (int)(pbComplete * pbUnit), pbHEIGHT));

            string str = " %";

            g.DrawString("진행률 : " + pbComplete + str, new Font("돋움", 16), Brushes.Black, new PointF(pbWIDTH / 2 - 120, 3));
            pB_progressbar.Image = bmp;
        }

        /// <summary>
        /// The percent comes from OnProgress; 25 fills (int)(25 * 5.45) = 136 pixels.
        /// </summary>
        private void performStep(int percent)
        {
            pbComplete = percent;
            // Redraws the whole bar into the same bitmap on each progress update, with a new
            // Graphics in place of the previous one, which is released.
            g.Dispose();
            g = Graphics.FromImage(bmp);
            g.Clear(Color.LightSeaGreen);
            g.FillRectangle(Brushes.DarkSeaGreen, new Rectangle(0, 0, (int)(pbComplete * pbUnit), pbHEIGHT));

            string str = " %";
            using (Font font = new Font("돋움", 16))
                g.DrawString("최대 진행률 : " + pbComplete + str, font, Brushes.Black, new PointF(pbWIDTH / 2 - 120, 3));
            pB_progressbar.Image = bmp;

            // The Graphics object is also disposed at once when the value passes 100.
            if (pbComplete > 100)
            {
                g.Dispose();
            }
        }
        /// <summary>
        /// Setting SelectedIndex to 0 raises convertType_select with Overlay Crop before the frame
        /// size is known, which suits that case because it does not use the size.
        /// </summary>
        private async void videoConfingForminit_load(object sender, EventArgs e)
        {
            name_Lb.Text = fileName;

            string path = Application.StartupPath + "\\ffmpeg.exe";
            var ffmpeg = new FFmpeg.NET.Engine(path);

            var inputFile = new InputFile(inputfilePath);

            MetaData metaInfo = await ffmpeg.GetMetaDataAsync(inputFile);

            convertType_Cb.SelectedIndex = 0;

            // FrameSize such as "1280x720" splits into width 1280 and height 720.
            string[] rw_value = metaInfo.VideoData.FrameSize.Split('x');
            if (rw_value != null)
            {
                videoWidth = System.Convert.ToInt32(rw_value[0]);
                videoHeight = System.Convert.ToInt32(rw_value[1]);
            }
            videoW_Lb.Text = videoWidth.ToString();
            videoH_Lb.Text = videoHeight.ToString();
        }

        /// <summary>
        /// Indices follow the combo box item order set in InitializeComponent; only Full Screen
        /// disables the crop group.
        /// </summary>
        private void convertType_select(object sender, EventArgs e)
        {
            ComboBox findType = (ComboBox)sender;

            switch (findType.SelectedIndex)
            {
                case 0:
                    scaleRate = 0;
                    cropArea_Gb.Enabled = true;
                    break;
                case 1:
                    scaleRate = (float)videoWidth / 1280;
                    cropArea_Gb.Enabled = false;
                    break;
                case 2:
                    scaleRate = (float)videoWidth / 1280;
                    cropArea_Gb.Enabled = true;
                    break;
                case 3:
                    scaleRate = (float)videoHeight / 480;
                    cropArea_Gb.Enabled = true;
                    break;
            }
        }
        
        /// <summary>
        /// Accepts digits and control keys such as Backspace and drops the rest. When the box holds
        /// just "0", an accepted key clears it first, so typing 5 gives "5" rather than "05". After
        /// Backspace the box is empty, and result_check puts "0" back on key up.
        /// </summary>
        private void area_filter(object sender, KeyPressEventArgs e) {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
            else
            {
                TextBox area = (TextBox)sender;
                if (area.Text == "0")
                {
                    area.Text = "";
                }
            }
                
        }

        /// <summary>
        /// Runs on key up after area_filter. The width box (TabIndex 12) is clamped to videoWidth
        /// and the height box (TabIndex 14) to videoHeight; typing 2000 for a 1920-wide video
        /// leaves "1920". The position boxes are not clamped. MaxLength 4 caps the values at 9999,
        /// which fits in ToInt32.
        /// </summary>
        private void result_check(object sender, KeyEventArgs e)
        {
            TextBox area = (TextBox)sender;
            if (area.TextLength == 0)
            {
                area.Text = "0";
            }

            if (area.TabIndex == 12)
            {
                int val = System.Convert.ToInt32(area.Text);
                if (val > videoWidth)
                {
                    area.Text = videoWidth.ToString();
                }
            }
            if (area.TabIndex == 14)
            {
                int val = System.Convert.ToInt32(area.Text);
                if(val > videoHeight)
                {
                    area.Text = videoHeight.ToString();
                }
            }
        }
        /// <summary>
        /// Disposes the designer container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds libx264/mp4 options plus a -vf filter chosen by conversion type, subscribes the
        /// result handlers on a new engine and awaits the conversion.
        /// </summary>
        public async Task StartConverting(string inputfilePath, string outputfilePath, int videoConverType, int cropWidth, int cropHeight, int rectX, int rectY)
        {
            Console.WriteLine("start Convert process!");
            // When the input file does not exist, nothing is converted and the form is enabled
            // again.
            if (File.Exists(inputfilePath))
            {
                performStep(0);

                var inputFile = new InputFile(inputfilePath);
                var outputFile = new OutputFile(outputfilePath);

                string path = Application.StartupPath + "\\ffmpeg.exe";
                var ffmpeg = new FFmpeg.NET.Engine(path);
                
                var options = new ConversionOptions();
                options.VideoCodec = FFmpeg.NET.Enums.VideoCodec.libx264;
                options.VideoCodecProfile = FFmpeg.NET.Enums.VideoCodecProfile.Default;
                options.VideoFormat = FFmpeg.NET.Enums.VideoFormat.mp4;
                options.VideoSize = FFmpeg.NET.Enums.VideoSize.Default;

                // Types 0, 2 and 3 share one rule: a zero width or height gives scale=iw:ih, which
                // keeps the size. Otherwise crop=640:480:100:50 keeps a 640x480 region whose
                // top-left corner is at (100,50).
                if (videoConverType == 0)//오버레이시에 자르기
                {
                    if (cropHeight == 0 || cropWidth == 0)
                        options.ExtraArguments = "-vf scale=iw:ih";
                    else
                        options.ExtraArguments = "-vf crop=" + cropWidth + ":" + cropHeight + ":" + rectX + ":" + rectY;
                 }
                 else if (videoConverType == 1)//풀스크린
                 {
                     // Output width becomes two-thirds of the input height at unchanged height, so
                     // a 1080-high input becomes 720x1080; any crop values are ignored.
                     options.ExtraArguments = "-vf scale=ih*2/3:ih";
                 }
                 else if (videoConverType == 2)//오버레이화면 줄이기
                 {
                     if (cropHeight == 0 || cropWidth == 0)
                        options.ExtraArguments = "-vf scale=iw:ih";
                     else
                        options.ExtraArguments = "-vf crop=" + cropWidth + ":" + cropHeight + ":" + rectX + ":" + rectY;
                 }
                 else if (videoConverType == 3)//텍스트화면 줄이기
                 {
                     if (cropHeight == 0 || cropWidth == 0)
                        options.ExtraArguments = "-vf scale=iw:ih";
                     else
                        options.ExtraArguments = "-vf crop=" + cropWidth + ":" + cropHeight + ":" + rectX + ":" + rectY;
                 }             

                // Each call builds its own engine, so these handlers are attached only to this
                // conversion.
                ffmpeg.Progress += OnProgress;
                ffmpeg.Data += OnData;
                ffmpeg.Error += OnError;
                ffmpeg.Complete += OnComplete;

                Console.WriteLine(inputFile.FileInfo.Name);
                
                await ffmpeg.ConvertAsync(inputFile, outputFile, options);

            }
            else
                Enabled = true;
        }

        /// <summary>
        /// Processed 45 s of 180 s gives (int)(0.25 * 100) = 25.
        /// </summary>
        private void OnProgress(object sender, ConversionProgressEventArgs e)
        {
            returnTotalDuration = e.TotalDuration.TotalSeconds.ToString().Split('.')[0];

            int progresSet = (int)(e.ProcessedDuration.TotalSeconds / e.TotalDuration.TotalSeconds * 100);
            // The engine raises progress on its own thread; the bar is drawn on the UI thread.
            Invoke((MethodInvoker)delegate {
                performStep(progresSet);
            });
        }
        private void OnData(object sender, ConversionDataEventArgs e)
        {
            var input = (InputFile)e.Input;
            var output = (OutputFile)e.Output;
        }
        /// <summary>
        /// Raised off the UI thread, so the size check, the result properties and closing the form
        /// all run inside Invoke.
        /// </summary>
        private void OnComplete(object sender, ConversionCompleteEventArgs e)
        {
            var input = e.Input as InputFile;
            var outFile = e.Output as OutputFile;

            Console.WriteLine("Converted: [{0}] -> [{1}]", input.FileInfo.Name, outFile.FileInfo.Name);

            Invoke((MethodInvoker)delegate {
                Enabled = true;

                // 134217728 is 128 * 1024 * 1024 bytes. An oversized output is deleted,
                // returnOutputName and returnOutputLength stay unset and the dialog returns Cancel.
                if (outFile.FileInfo.Length > 134217728)//128MB 
                { 
                    if (File.Exists(outFile.FileInfo.FullName))
                        File.Delete(outFile.FileInfo.FullName);
                    MessageBox.Show("CAN NOT EXCEED 128MB !! \n empty space in your screen");
                }
                else
                { 
                    returnOutputName = outFile.FileInfo.Name;
                    returnOutputLength = outFile.FileInfo.Length.ToString();
                }

                // OK only when the size branch set returnOutputName; a deleted oversized file
                // yields Cancel.
                DialogResult = returnOutputName != null ? DialogResult.OK : DialogResult.Cancel;
                Close();
            });
        }
        /// <summary>
        /// Writes the exit code and the inner exception to the console and enables the form again
        /// without closing it, so the user can change settings and convert again.
        /// </summary>
        private void OnError(object sender, ConversionErrorEventArgs e)
        {
            var input = e.Input as InputFile;
            var outFile = e.Output as OutputFile;

            Console.WriteLine("Error while converting [{0}] -> [{1}] \nException is: {2}\nInnerException is: {3}", input.FileInfo.Name, outFile.FileInfo.Name, e.Exception.ExitCode, e.Exception.InnerException);
            
            Invoke((MethodInvoker)delegate {
                Enabled = true;
            });
            MessageBox.Show("Error : " + e.Exception.Message);
        }

        /// <summary>
        /// The four crop text boxes share area_filter and result_check, and result_check tells the
        /// width and height boxes apart by TabIndex 12 and 14, so changing those tab indices
        /// changes which boxes are clamped.
        /// </summary>
        private void InitializeComponent()
        {
            this.conv_Bt = new Button();
            this.fName_Lb = new Label();
            this.name_Lb = new Label();
            this.videoWidth_Lb = new Label();
            this.videoHeight_Lb = new Label();
            this.videoW_Lb = new Label();
            this.videoH_Lb = new Label();
            this.convertType_Cb = new ComboBox();
            this.convert_Lb = new Label();
            this.cropArea_Gb = new GroupBox();
            this.rectPY_Tb = new TextBox();
            this.label2 = new Label();
            this.rectPX_Tb = new TextBox();
            this.label4 = new Label();
            this.cropRH_Tb = new TextBox();
            this.crh_Lb = new Label();
            this.cropRW_Tb = new TextBox();
            this.crw_Lb = new Label();
            this.pB_progressbar = new PictureBox();
            this.cropArea_Gb.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pB_progressbar)).BeginInit();
            this.SuspendLayout();
            // 
            // conv_Bt
            // 
            this.conv_Bt.Location = new Point(468, 210);
            this.conv_Bt.Name = "conv_Bt";
            this.conv_Bt.Size = new Size(105, 44);
            this.conv_Bt.TabIndex = 0;
            this.conv_Bt.Text = "Convert";
            this.conv_Bt.UseVisualStyleBackColor = true;
            this.conv_Bt.Click += new EventHandler(this.set_Click);
            // 
            // fName_Lb
            // 
            this.fName_Lb.AutoSize = true;
            this.fName_Lb.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.fName_Lb.Location = new Point(24, 23);
            this.fName_Lb.Name = "fName_Lb";
            this.fName_Lb.Size = new Size(97, 21);
            this.fName_Lb.TabIndex = 1;
            this.fName_Lb.Text = "File Name :";
            // 
            // name_Lb
            // 
            this.name_Lb.AutoSize = true;
            this.name_Lb.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.name_Lb.Location = new Point(118, 23);
            this.name_Lb.Name = "name_Lb";
            this.name_Lb.Size = new Size(0, 21);
            this.name_Lb.TabIndex = 2;
            // 
            // videoWidth_Lb
            // 
            this.videoWidth_Lb.AutoSize = true;
            this.videoWidth_Lb.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.videoWidth_Lb.Location = new Point(24, 69);
            this.videoWidth_Lb.Name = "videoWidth_Lb";
            this.videoWidth_Lb.Size = new Size(117, 21);
            this.videoWidth_Lb.TabIndex = 3;
            this.videoWidth_Lb.Text = "Video Width :";
            // 
            // videoHeight_Lb
            // 
            this.videoHeight_Lb.AutoSize = true;
            this.videoHeight_Lb.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.videoHeight_Lb.Location = new Point(24, 109);
            this.videoHeight_Lb.Name = "videoHeight_Lb";
            this.videoHeight_Lb.Size = new Size(121, 21);
            this.videoHeight_Lb.TabIndex = 4;
            this.videoHeight_Lb.Text = "Video Height :";
            // 
            // videoW_Lb
            // 
            this.videoW_Lb.AutoSize = true;
            this.videoW_Lb.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.videoW_Lb.Location = new Point(147, 71);
            this.videoW_Lb.Name = "videoW_Lb";
            this.videoW_Lb.Size = new Size(0, 19);
            this.videoW_Lb.TabIndex = 5;
            // 
            // videoH_Lb
            // 
            this.videoH_Lb.AutoSize = true;
            this.videoH_Lb.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.videoH_Lb.Location = new Point(147, 111);
            this.videoH_Lb.Name = "videoH_Lb";
            this.videoH_Lb.Size = new Size(0, 19);
            this.videoH_Lb.TabIndex = 6;
            // 
            // convertType_Cb
            // 
            this.convertType_Cb.DropDownStyle = ComboBoxStyle.DropDownList;
            this.convertType_Cb.FormattingEnabled = true;
            this.convertType_Cb.Items.AddRange(new object[] {
            "Overlay Crop",
            "Full Screen",
            "Overlay Scale",
            "Text Scale"});
            this.convertType_Cb.Location = new Point(155, 154);
            this.convertType_Cb.Name = "convertType_Cb";
            this.convertType_Cb.Size = new Size(112, 20);
            this.convertType_Cb.TabIndex = 7;
            this.convertType_Cb.SelectedIndexChanged += new EventHandler(this.convertType_select);
            // 
            // convert_Lb
            // 
            this.convert_Lb.AutoSize = true;
            this.convert_Lb.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.convert_Lb.Location = new Point(24, 153);
            this.convert_Lb.Name = "convert_Lb";
            this.convert_Lb.Size = new Size(125, 21);
            this.convert_Lb.TabIndex = 8;
            this.convert_Lb.Text = "Convert Type :";
            // 
            // cropArea_Gb
            // 
            this.cropArea_Gb.Controls.Add(this.rectPY_Tb);
            this.cropArea_Gb.Controls.Add(this.label2);
            this.cropArea_Gb.Controls.Add(this.rectPX_Tb);
            this.cropArea_Gb.Controls.Add(this.label4);
            this.cropArea_Gb.Controls.Add(this.cropRH_Tb);
            this.cropArea_Gb.Controls.Add(this.crh_Lb);
            this.cropArea_Gb.Controls.Add(this.cropRW_Tb);
            this.cropArea_Gb.Controls.Add(this.crw_Lb);
            this.cropArea_Gb.Location = new Point(28, 192);
            this.cropArea_Gb.Name = "cropArea_Gb";
            this.cropArea_Gb.Size = new Size(391, 80);
            this.cropArea_Gb.TabIndex = 9;
            this.cropArea_Gb.TabStop = false;
            this.cropArea_Gb.Text = "Crop Area";
            // 
            // rectPY_Tb
            // 
            this.rectPY_Tb.Location = new Point(312, 51);
            this.rectPY_Tb.MaxLength = 4;
            this.rectPY_Tb.Name = "rectPY_Tb";
            this.rectPY_Tb.Size = new Size(63, 22);
            this.rectPY_Tb.TabIndex = 17;
            this.rectPY_Tb.Tag = "";
            this.rectPY_Tb.Text = "0";
            this.rectPY_Tb.KeyPress += new KeyPressEventHandler(this.area_filter);
            this.rectPY_Tb.KeyUp += new KeyEventHandler(this.result_check);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(195, 54);
            this.label2.Name = "label2";
            this.label2.Size = new Size(102, 12);
            this.label2.TabIndex = 16;
            this.label2.Text = "Crop Position Y :";
            // 
            // rectPX_Tb
            // 
            this.rectPX_Tb.Location = new Point(126, 51);
            this.rectPX_Tb.MaxLength = 4;
            this.rectPX_Tb.Name = "rectPX_Tb";
            this.rectPX_Tb.Size = new Size(63, 22);
            this.rectPX_Tb.TabIndex = 15;
            this.rectPX_Tb.Tag = "";
            this.rectPX_Tb.Text = "0";
            this.rectPX_Tb.KeyPress += new KeyPressEventHandler(this.area_filter);
            this.rectPX_Tb.KeyUp += new KeyEventHandler(this.result_check);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(11, 54);
            this.label4.Name = "label4";
            this.label4.Size = new Size(102, 12);
            this.label4.TabIndex = 10;
            this.label4.Text = "Crop Position X :";
            // 
            // cropRH_Tb
            // 
            this.cropRH_Tb.Location = new Point(312, 14);
            this.cropRH_Tb.MaxLength = 4;
            this.cropRH_Tb.Name = "cropRH_Tb";
            this.cropRH_Tb.Size = new Size(63, 22);
            this.cropRH_Tb.TabIndex = 14;
            this.cropRH_Tb.Tag = "";
            this.cropRH_Tb.Text = "0";
            this.cropRH_Tb.KeyPress += new KeyPressEventHandler(this.area_filter);
            this.cropRH_Tb.KeyUp += new KeyEventHandler(this.result_check);
            // 
            // crh_Lb
            // 
            this.crh_Lb.AutoSize = true;
            this.crh_Lb.Location = new Point(195, 18);
            this.crh_Lb.Name = "crh_Lb";
            this.crh_Lb.Size = new Size(112, 12);
            this.crh_Lb.TabIndex = 13;
            this.crh_Lb.Text = "Crop Height :";
            // 
            // cropRW_Tb
            // 
            this.cropRW_Tb.Location = new Point(126, 15);
            this.cropRW_Tb.MaxLength = 4;
            this.cropRW_Tb.Name = "cropRW_Tb";
            this.cropRW_Tb.Size = new Size(63, 22);
            this.cropRW_Tb.TabIndex = 12;
            this.cropRW_Tb.Tag = "";
            this.cropRW_Tb.Text = "0";
            this.cropRW_Tb.KeyPress += new KeyPressEventHandler(this.area_filter);
            this.cropRW_Tb.KeyUp += new KeyEventHandler(this.result_check);
            // 
            // crw_Lb
            // 
            this.crw_Lb.AutoSize = true;
            this.crw_Lb.Location = new Point(11, 18);
            this.crw_Lb.Name = "crw_Lb";
            this.crw_Lb.Size = new Size(110, 12);
            this.crw_Lb.TabIndex = 10;
            this.crw_Lb.Text = "Crop Width :";
            // 
            // pB_progressbar
            // 
            this.pB_progressbar.Location = new Point(28, 275);
            this.pB_progressbar.Name = "pB_progressbar";
            this.pB_progressbar.Size = new Size(545, 60);
            this.pB_progressbar.TabIndex = 10;
            this.pB_progressbar.TabStop = false;
            // 
            // VideoConfigForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(708, 339);
            this.Controls.Add(this.pB_progressbar);
            this.Controls.Add(this.cropArea_Gb);
            this.Controls.Add(this.convert_Lb);
            this.Controls.Add(this.convertType_Cb);
            this.Controls.Add(this.videoH_Lb);
            this.Controls.Add(this.videoW_Lb);
            this.Controls.Add(this.videoHeight_Lb);
            this.Controls.Add(this.videoWidth_Lb);
            this.Controls.Add(this.name_Lb);
            this.Controls.Add(this.fName_Lb);
            this.Controls.Add(this.conv_Bt);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "VideoConfigForm";
            this.Text = "Video Config";
            this.Load += new EventHandler(this.videoConfingForminit_load);
            this.cropArea_Gb.ResumeLayout(false);
            this.cropArea_Gb.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pB_progressbar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
