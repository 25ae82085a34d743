using System;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        #region Variants

        TextBox[] MsgL1 = null;                 //Hex cells of welcome line 1 (built in the constructor)
        TextBox[] MsgL2 = null;                 //Hex cells of welcome line 2
        ToolStripMenuItem[] gTSMI_COM = null;   //One menu item per port in RD mode, checked for multi-port send
        bool lockbgwork = false;                //Media worker waits while the UI thread reads the lists
        int[] customFTColorarry = null;         //Custom colours of the colour dialogs (Settings.ColorSet)
        byte[] GrayImage = null;                //Gray value per dot of the loaded logo image
        byte[] BWImage = null;                  //Black/white value per dot after the threshold

        /// <summary>
        /// Captions of the Testing tab: [2]/[3] are GB_Codepage's in code-page and
        /// international-character mode, [7]/[4] button4's in the same two modes.
        /// </summary>
        string[] my_Text = { "", "", "Code page", "International characters", "Code pages", "", "", "International chars" };

        /// <summary>
        /// Sentences of the Testing tab's demo: [0] the test line, [2] the text of the block demo.
        /// </summary>
        string[] my_Txt = { "Customer display test 0123456789", "", "Block" };

        /// <summary>
        /// Commands and status texts of the TD820 firmware update; they come from the hidden
        /// string table.
        /// </summary>
        string[] my_CMD = Enumerable.Range(0, 55).Select(n => Resources2.ResourceKeys.GetString(n)).ToArray();

        /// <summary>
        /// Language table (Language.xml, embedded): Rows[n][pubLan] are messages of the media tab,
        /// Rows[n][1] the separators and column names of the media list.
        /// </summary>
        DataSet pubXMLTable = ReadLanguageTable();
        int pubLan = 1;

        string Down_advSetFilesPath = Application.StartupPath + "\\ISP_FILES";  //<model>_advSet-*.txt beside the ISP files
        string pubProDir = Application.StartupPath + "\\";                       //Program folder, where the media tab keeps its files

        const int SB_HORZ = 0;
        const int SB_VERT = 1;

        #endregion

        static DataSet ReadLanguageTable()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(typeof(Form1).Assembly.GetManifestResourceStream("VFD_Setup.Language.xml"));
            return ds;
        }

        [DllImport("user32.dll", EntryPoint = "ShowScrollBar")]
        static extern bool User32ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

        /// <summary>
        /// Shows or hides a scroll bar of a window; where user32 is missing (Mono) the bars stay as
        /// they are.
        /// </summary>
        static void ShowScrollBar(long hWnd, int wBar, long bShow)
        {
            try { User32ShowScrollBar(new IntPtr(hWnd), wBar, bShow != 0); }
            catch (EntryPointNotFoundException) { }
            catch (DllNotFoundException) { }
        }

        /// <summary>
        /// Selects a model in Model_CB by name, which lays the form out for it through
        /// Model_CB_SelectedIndexChanged. A name the list lacks (reported by a display or a
        /// settings file) takes the one slot after DevicesModel; a COM box entry selects the model
        /// its device name holds, if any.
        /// </summary>
        private void ChangeModel(string sModel)
        {
            int idx = Model_CB.Items.IndexOf(sModel);
            if (idx < 0 && COMselect_CB.Items.Contains(sModel))
            {
                for (int i = 0; i < Model_CB.Items.Count && idx < 0; i++)
                    if (sModel.Contains(Model_CB.Items[i].ToString())) idx = i;
                if (idx < 0) return;
            }
            if (idx < 0)
            {
                if (Model_CB.Items.Count > DevicesModel.Length) Model_CB.Items.RemoveAt(DevicesModel.Length);
                idx = Model_CB.Items.Add(sModel);
            }
            Model_CB.SelectedIndex = idx;
        }
    }
}
