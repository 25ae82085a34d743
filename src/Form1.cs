using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.OleDb;

namespace VFD_Setup
{
    /// <summary>
    /// Main garphic over view Form
    /// </summary>
    public partial class Form1 : Form
    {

        #region System Variants

        /// <summary>
        /// Code page number used when converting message text.
        /// </summary>
        int acp = 437;        //Codepage
        int paste = 0;
        int move = 0;
        Int32 iMsgL = 2;                //Use(1:Msg1,2:Msg2,3:Msg1+Msg2)
        int[] iBaudRateList = null;     //Selected BaudRateList
        int[] iScreenModeList = null;   //Items Index List
        int[] iInterCharList = null;          //InterCharList index
        int[] iCodePageList = null;     //
        int[] iCommandModeList = null;  //
        int[] iUpsideDown = { 0 };      //Options
        int[] bAdvSup00 = new int[8];   //
        int[] bAdvSet00 = new int[8];   //
        bool bDownload = false;         //Terminate down
        bool bAdvMode = false;          //advanced-settings mode flag
        bool bBluetooth = false;        //Bluetooth Download flag
        bool first = true;              //First flag
        public string ProcessPath;      //process path for service
        bool blink = false;             //Blinking flag
        bool brev = true;               //reverse flag
        bool bError = false;            //error flag
        bool badvError = false;            //----
        string sComPort = null;         //Port signature of the last list; null until the first one is built
        string otherSet = string.Empty; //
        string reMsg1 = string.Empty;   //
        string reMsg2 = string.Empty;   //


        string sStatus = string.Empty;  //Download failed message

        string[] sADBaudList = { };
        string Settingfile = string.Empty; //Settings file name

        // AD/LM730/LM830 Models
        string[] DevicesModel = { "CD5220", "DP600", "DP800", "PD-2300", "DS2X0/CD234", "DSP800", "SP-874", "POS3100", "LM210B", "LM220", "LM220SU", "LM225", "LM240", "LM220SP" };
        // AD/LM730/LM830 Models for LINUX
        string[] sADBaudList_L = { "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };

        string[] sBaudRateList = null; //BaudRate Items List

        string[] sScreenModeList = null;    //Screen mode Items List

        string[] sCommandModeList = null;   //Command mode Items List

        string[] sStandbyMode = null;       //Standby mode list
       

        string[] sUpsideDown = { "Normal", "Upside-down" }; //Options for upside-down
        int Current_CodePage_Set = 0;     //For put proper DotDataA values for new DotDataA.
        int Firmware_type_Number = 0;    //For LM730 USB Connection _Firmware_type wasn't loaded because it's value came from set.txt file
        int _Firmware_type = 0;           //For LM730 USB Connection _Firmware_type wasn't loaded because it's value came from set.txt file
        public int Firmware_type         //Firmware type the display reported, or the loaded settings file gave
        {
            get { return _Firmware_type; }
            set { _Firmware_type = value; }
        }
        public bool RDmode       //AD Series (true) / LM830 Series(false)
        {
            get { return _RDmode; }
            set
            {
                _RDmode = value;
                RDmodeset();
            }
        }

        bool _RDmode = false;

        string[] _sInterCharList = null;
        string[] sInterCharList { get { return _sInterCharList; } set { _sInterCharList = value; } }

        string[] _sCodePageList = null; //
        string[] sCodePageList { get { return _sCodePageList; } set { _sCodePageList = value; } }

        string[] batchLines = null;       //Download Batch Process

        string[] rePortName = null;         //reception port name
        string[] reCOMport = null;          //extraction string of reception port name
        string[] rePortPV = null;           //Return Port P/V
        string[] rePortSN = null;           //Return Serial Number

        string[] LM930_CodePage_List = null;  //For Convert UTF-8 Message to LM930 CodePage

        #endregion


        #region class Form
        #region instance variable

        /// <summary>
        /// 320 × 32 dots is the full display image. BWShow holds one byte per dot (10,240 bytes),
        /// and BWcode holds one bit per dot (10,240 / 8 = 1,280 bytes).
        /// </summary>
        Bitmap pic = new Bitmap(320, 32, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);   //source bitmap of downloading, one byte per dot;

        Bitmap oBitmap = null;              //(system.Drawing)   using bWrite32;

        byte[] BWcode = new byte[1280];     //inverse data            ;

        byte[] BWShow = new byte[320 * 32]; //Size of write BitmapDate(Bytes):using bWrite32;

        int WBitmap = 0, HBitmap = 0;       //all graphic dot size

        /// <summary>
        /// BitArray 128 = on(Bit=1),off(Bit=0)
        /// </summary>
        bool[] gbNo = new bool[128];

        /// <summary>
        /// mode flag(fullscreen,lineSeparation) print mode 1 variable
        /// </summary>
        int iRDmode1 = 0;

        /// <summary>
        /// mode flag(fullscreen,lineSeparation) print mode 2 variable
        /// </summary>
        int iRDmode2 = 0;


        #endregion

		#region -----Version Update Area Start-----

        long TD820DownloadTotalSize = 0;
        CustomProgressBar myprogressbar = new CustomProgressBar();

        #endregion -----Version Update Area End-----
        #endregion

        #region Constructor

        System.Data.DataTable devicedt = new System.Data.DataTable("device");
        /// <summary>
        /// Device list file is expected next to the executable.
        /// </summary>
        string playlistFile = Application.StartupPath + "//device.xml";
        /// <summary>
        /// Constructor
        /// </summary>
        public Form1(string value = "")
        {
            InitializeComponent();

            Int32 j = 0, k = 0;

            #region impliment BaudRate ComboBox

            // Builds five baud-rate combo boxes in one row, 100 px apart (x = 15, 115, 215, 315,
            // 415). k never changes, so all share y = 30. Each box's Tag and starting
            // SelectedIndex equal its position i.
            for (Int32 i = 0; i < 5; i++)
            {
                ComboBox combobox = new ComboBox();

                combobox.BackColor = Color.White;
                combobox.DropDownStyle = ComboBoxStyle.DropDownList;
                combobox.FlatStyle = FlatStyle.Flat;
                combobox.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
                combobox.ForeColor = Color.FromArgb(51, 102, 153);
                combobox.FormattingEnabled = true;
                combobox.Items.AddRange(new Object[] {
                                    @"00:2,400",
                                    @"01:4,800",
                                    @"02:9,600",
                                    @"03:14,400",
                                    @"04:19,200",
                                    @"05:28,800",
                                    @"06:38,400",
                                    @"07:57,600",
                                    @"08:4,608",
                                    @"09:11,520",
                                    @"10:31,250",
                                    @"11:250,000"});
                #region add values
                combobox.Location = new System.Drawing.Point(15 + j, 30 + k);
                j = j + 100;
                combobox.Margin = new Padding(6);
                combobox.Name = "CB_LM730BaudRate" + i.ToString();
                combobox.Size = new Size(85, 23);
                combobox.Tag = i;
                combobox.SelectedIndex = i;

                #endregion

                this.GB_LM730.Controls.Add(combobox);
            }
            #endregion

            // The five LM730 code-page lists that the code-page download and Get read by name.
            create_LM730CP_CB(GB_LM730);

            #region  impliment SelectIndex
            iBaudRateList = new int[] { 0, 1, 2 };
            iScreenModeList = new int[] { 0 }; //define clear mode
            iInterCharList = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9,10,11,12,13,14,15,16,17};
            iCodePageList = new int[] {0,1,2,3,4,5, 16, 17, 18, 19, 47, 49, 51, 52};
            iCommandModeList = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8,9 };
            #endregion

            string sTmp = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName;

            //from EXE file name judjed AD/LM830 mode
            RDmode = sTmp.Contains("_RD");

            MsgL1 = new TextBox[] { MsgL1_01, MsgL1_02, MsgL1_03, MsgL1_04, MsgL1_05, MsgL1_06, MsgL1_07, MsgL1_08, MsgL1_09, MsgL1_10, MsgL1_11, MsgL1_12, MsgL1_13, MsgL1_14, MsgL1_15, MsgL1_16, MsgL1_17, MsgL1_18, MsgL1_19, MsgL1_20 }; //Msg1array
            MsgL2 = new TextBox[] { MsgL2_01, MsgL2_02, MsgL2_03, MsgL2_04, MsgL2_05, MsgL2_06, MsgL2_07, MsgL2_08, MsgL2_09, MsgL2_10, MsgL2_11, MsgL2_12, MsgL2_13, MsgL2_14, MsgL2_15, MsgL2_16, MsgL2_17, MsgL2_18, MsgL2_19, MsgL2_20, MsgL2_21, MsgL2_22, MsgL2_23, MsgL2_24, MsgL2_25, MsgL2_26, MsgL2_27, MsgL2_28, MsgL2_29, MsgL2_30, MsgL2_31, MsgL2_32, MsgL2_33, MsgL2_34, MsgL2_35, MsgL2_36, MsgL2_37, MsgL2_38, MsgL2_39, MsgL2_40 }; //Msg2array

            Model_CB.Items.AddRange(DevicesModel);

            // The chained assignment puts the model, baud, image setting, fix and scroll combos
            // all on their first item. Model_CB must have its items first, or index 0 is out of
            // range.
            Model_CB.SelectedIndex = Baudselect_CB.SelectedIndex = CB_ImageSetting01.SelectedIndex = CB_fix.SelectedIndex = CB_IScroll01.SelectedIndex = 0;

            textBox05.Text = Model_CB.SelectedItem.ToString();

            // The port list is filled before SetDef so that the defaults apply to a populated COM
            // combo.
            COMselect_CB_DropDown(null, null); //refresh Colist

            SetDef(0); //Set Model AD1 defalut

            AllowDrop = true;
        }

        #endregion

        #region function

        #region system event

        /// <summary>
        /// Load Event(Setting initial value)
        /// </summary>
        private void Form1_Load(Object sender, EventArgs e) //2015/08/11 Delete ";string[] cmd"
        {
            this.Text += " Ver." + ProductVersion; //product version

            // ColorSet must be a comma-separated list of integers. Any empty or non-numeric entry
            // throws FormatException from Convert.ToInt32 during Load.
            customFTColorarry = VFD_Setup.Properties.Settings.Default.ColorSet.Split(',').Select(x => Convert.ToInt32(x)).ToArray();
        }

        /// <summary>
        /// Form Close Event
        /// </summary>
        public void Form1Close(Object sender, EventArgs e) //2016/04/13 On
        {
            Close();

            // Environment.Exit ends the whole process after Close, including any threads still
            // running.
            Environment.Exit(Environment.ExitCode);
        }

        /// <summary>
        ///Drag event
        /// </summary>
        private void Form1_DragEnter(Object sender, DragEventArgs e) //Image drag enter event
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
                e.Effect = DragDropEffects.All;
        }

        /// <summary>
        ///Drag event
        /// </summary>
        private void Form1_DragDrop(Object sender, DragEventArgs e) //Image drag drop event
        {
            String[] fileNames = (String[])e.Data.GetData(DataFormats.FileDrop);
            for (Int32 i = 0; i < fileNames.Length; i++)
            {
                String fileFullName = fileNames[i];
                // Extension tests ignore case, so ".JPG" or ".TXT" is taken too.
                if ((fileFullName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || fileFullName.EndsWith(".png", StringComparison.OrdinalIgnoreCase)))
                {
                    Bt_Basic_Click(Bt_ISP, null);

                    textBox9.Text = fileFullName;
                }
                else if (fileFullName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                {
                    // Controls stay disabled while the settings text is parsed. Settingfile is
                    // recorded even when test2set rejects the file.
                    AllEnabled(false);

                    bDownload = false;

                    string filetxt = File.ReadAllText(fileFullName);

                    if (!test2set(filetxt, ""))
                        MessageBox.Show("Not VFD Setup file!!");

                    Settingfile = fileFullName;

                    AllEnabled(true);
                }
                else if (fileFullName.EndsWith(".bat", StringComparison.OrdinalIgnoreCase))
                {
                    // Both dynamic buttons get the same name, "MyButtonDynamic2". This lets
                    // Controls.Find return the pair together in the two click handlers.
                    Button RGBsetting = new Button();
                    RGBsetting.BackColor = Color.White;
                    RGBsetting.Name = "MyButtonDynamic2";
                    RGBsetting.Text = "RGB Setting";
                    RGBsetting.Size = new System.Drawing.Size(300, 300);
                    RGBsetting.Location = new System.Drawing.Point(100, 100);
                    RGBsetting.Click += (s, ev) => RemoveBatchButtons();

                    Controls.Add(RGBsetting);
                    RGBsetting.BringToFront();

                    Button Downloadbtn = new Button();
                    Downloadbtn.BackColor = Color.White;
                    Downloadbtn.Name = "MyButtonDynamic2";
                    Downloadbtn.Text = "Download";
                    Downloadbtn.Size = new System.Drawing.Size(100, 100);
                    Downloadbtn.Location = new System.Drawing.Point(400, 200);
                    Downloadbtn.Click += (s, ev) => RunBatch();
                    Controls.Add(Downloadbtn);
                    Downloadbtn.BringToFront();
                    string[] DelData = new string[] { "\r\n" };
                    // Batch lines are split on CRLF only, and empty entries are dropped. So every
                    // entry has at least one character, and batchLines[i][0] cannot fail.
                    batchLines = File.ReadAllText(fileFullName).Split(DelData, System.StringSplitOptions.RemoveEmptyEntries);
                }


            }
        }
        private void RemoveBatchButtons()
        {
            // Disposing a control also takes it off its parent, so both dynamic buttons go away
            // whichever collection Remove targets.
            Control[] matches = Controls.Find("MyButtonDynamic2", true);
            for (int i = 0; i < matches.Length; i++)
            {
                panel3.Controls.Remove(matches[i]);
                matches[i].Dispose();
            }
        }
        private void RunBatch()
        {

            Control[] matches = Controls.Find("MyButtonDynamic2", true);
            int index = 0;
            for (int i = 0; i < matches.Length; i++)
            {
                // index stays 0 when no "RGB Setting" button is found. The finally block then
                // re-enables whatever control is first among the matches.
                if (matches[i].Text == "RGB Setting")
                {
                    matches[i].Enabled = false;
                    index = i;
                }
            }

            try
            {
                for (int i = 0; i < batchLines.Length; i++)
                {
                    // The batch stops at the first command that leaves bError set. The reset below
                    // is only reached while bError is already false.
                    if (bError == true)
                    {
                        break;
                    }

                    bError = false;
                    // Batch format: a line starting with 'B' picks its action by its third
                    // character (G, I, C, F, S, L). A line starting with 'P' is a pause. Any other
                    // first letter is skipped. A 'B' line shorter than three characters throws,
                    // and the catch then ends the batch with the error's message instead of "Done".
                    switch (batchLines[i][0])
                    {
                        case 'B':
                            
                            switch (batchLines[i][2])
                            {
                                case 'G':

                                    Get_Bt_Click(null, null);
                               

                                    break;

                                case 'I':


                                    // Switches to the ISP page before downloading, so the download
                                    // works on that page's current inputs.
                                    Bt_Basic_Click(Bt_ISP, null);


                                    DownISP_Bt_Click(null, null);

                                    break;

                                case 'C':

                                    DownCW_Bt_Click(null, null);

                                    break;

                                case 'F':

                                    DownFont_Bt_Click(null, null);

                                    break;

                                case 'S':


                                    Set_Bt_Click(null, null);

                                    break;

                                case 'L':


                                    Load_Bt_Click(null, null);

                                    break;
                                case 'D':
                                    //Data
                                    break;

                                case 'E':
                                    //End
                                    break;
                                case 'H':
                                    //Hdex data
                                    break;
                            }
                            break;
                        case 'P':
                            // The whole line, including the 'P', is passed to DeviceToolkit.ToInt, and the
                            // result is used as milliseconds. Thread.Sleep here blocks the UI
                            // thread for that long.
                            int delay = DeviceToolkit.ToInt(batchLines[i]);

                            Thread.Sleep(delay);
                            break;
                    }
                }
                GC.Collect();
                MessageBox.Show("Done");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                try
                {
                    matches[index].Enabled = true;
                }
                catch { }
            }

        }
        /// <summary>
        /// Short-key of keyboard Event
        /// </summary>
        private void Form1_KeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.S) //Save Key Down
                    Save_Bt_Click(null, null);
                else if (e.KeyCode == Keys.L) //Load Key Down
                    Load_Bt_Click(Load_Bt, null);
                else if (e.KeyCode == Keys.Q) //Quit Key Down
                    Form1Close(null, null);
                else if (e.KeyCode == Keys.W) //Quit Key Down
                    Form1Close(null, null);
            }
        }

        #endregion

        /// <summary>
        /// RD Mode setting event
        /// </summary>
        public void RDmodeset()
        {

         
            // In non-RD mode these controls are hidden, and KeyPreview is off. So the Ctrl
            // shortcuts in Form1_KeyDown only fire in RD mode.
            CK_Auto_C_F.Visible = DownCW_CK.Visible = Acp_TB.Visible = Bt_aSet.Visible = Bt_CMD.Visible = RDmode;

            label11.Visible = Model_CB.Visible = label14.Visible = menuStrip1.Visible = RDmode;




            double[] fixvalues = { 1.667, 1.39, 1.34, 1.337 };

            CB_fix.Visible = Bt_GRead.Visible = RDmode;

            KeyPreview = RDmode;

            panel2.Visible = RDmode;
            panel3.Location = new Point(5, 30);

            // The baud list is the same eight rates in both modes. Index 0 selects 9600.
            sADBaudList = sADBaudList_L;

            Baudselect_CB.Items.Clear();

            Baudselect_CB.Items.AddRange(sADBaudList);

            Baudselect_CB.SelectedIndex = 0;

            // RDmodeset can run from the constructor before MsgL1 is built, hence the null check.
            if (MsgL1 != null)
                MsgL1[0].Text = string.Empty;    //First text empty

            // "_RD" is appended to the title unless it carries "(Single CodePage)".
            if (RDmode && !Text.Contains("(Single CodePage)"))
                Text = Text + "_RD";
        }

        /// <summary>
        /// allEnabled
        /// </summary>
        public void AllEnabled(bool state)
        {
            Save_Bt.Enabled = Load_Bt.Enabled = Get_Bt.Enabled = Set_Bt.Enabled = SetDef_Bt.Enabled = Model_CB.Enabled = Baudselect_CB.Enabled = state;

            // DoEvents lets the enabled-state changes repaint while a long action holds the UI
            // thread.
            Application.DoEvents();

            Bt_Basic.Enabled = Bt_Msg01.Enabled = Bt_Msg02.Enabled = Bt_ISP.Enabled = Bt_Text.Enabled = Bt_aSet.Enabled = Bt_CMD.Enabled = Bt_Graphic.Enabled = Bt_tdGraphic.Enabled = state;

            Application.DoEvents();

            panel1.Enabled = state;

            Ethernet_Check.Enabled = state;

           
            // When Ethernet is checked, the COM combo keeps its current state rather than
            // following this call.
            if (!Ethernet_Check.Checked)
            {
                COMselect_CB.Enabled = state;
            }

            // The File and Advanced menus are always left enabled, even when state is false.
            File_TSM.Enabled = Adv_TSM.Enabled = true;

            Application.DoEvents();

        }

        /// <summary>
        /// COMEvent
        /// </summary>
        /// <param name="sAssign">COM Number</param>
        private void SelectCom(string sAssign = "")
        {
            int x = -1;
            if (sAssign == "")
            {
                // With no port given, the first port whose P/V is not "P004" is chosen.
                for (int k = 0; k < rePortPV.Length; k++)
                    if (rePortPV[k] != "P004")
                    {
                        x = k;
                        break;
                    }
            }
            else
            {
                for (int k = 0; k < rePortPV.Length; k++)
                    if (rePortPV[k] == sAssign)
                    {
                        x = k;
                        break;
                    }
            }

            // x is still -1 when nothing matched. Ports are then probed one by one, and the first
            // one is taken when none holds DSR.
            if (x == -1)
            {
                x = 0;
                #region Prolific USB-to-Serial Comm Port (COM3)  (Convert the COM Names to Int)

                CSerial SerialPort = new CSerial();
                for (int i = 0; i < reCOMport.Length; i++)
                    try
                    {
                        char[] cArrayPortName = rePortName[i].ToCharArray();
                        // A port whose name ends in the character with code 7 is skipped without
                        // being opened.
                        if (cArrayPortName[cArrayPortName.Length - 1] == 7)
                        {
                            continue;
                        }
                        // Each port is opened at 9600 baud, and the first one holding DSR is taken
                        // as the display. The finally block closes the port after every try,
                        // including the one that breaks out.
                        SerialPort.Open(reCOMport[i], 9600);
                        if (SerialPort.DsrHolding)
                        {
                            x = i;
                            break;
                        }
                    }
                    catch { }
                    finally
                    {
                        SerialPort.Close();
                    }
                #endregion
            }

            // x is a position in the port arrays and is used as the combo index. The combo is
            // expected to list ports in the same order.
            COMselect_CB.SelectedIndex = x;
        }

        #region MessageprintPage

        #region DelegateFunction

        #endregion

        #endregion
        #endregion
    }
}
