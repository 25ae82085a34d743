/*
 * Rebuilds the serial-port choices when the combo box is opened. It parses the strings from
 * OPOSReg.GetPortInf into parallel arrays of prefix, 8-character fragment and COM name, then fills
 * the combo box and, in RDmode, a menu of toggleable port items. Picking an entry sets bBluetooth
 * and passes its text to ChangeModel. Each visibility change of groupBox4 flips bAdvMode and
 * shifts two group boxes by 75 pixels.
 */
using FFmpeg.NET;
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing.Printing;
using System.IO.Ports;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        private void COMselect_CB_DropDown(object sender, EventArgs e)
        {
            // The joined port names act as a signature, so the rebuild below runs only when the
            // set of ports differs from the last drop-down, for example "COM1COM3" versus "COM1".
            string port = String.Join("", SerialPort.GetPortNames());
            if (sComPort != port)
            {
                sComPort = port;
                string[] port_paths = OPOSReg.GetPortInf() ?? new string[0];
                int iMaxLen = port_paths.Length;
                rePortName = reCOMport = rePortPV = rePortSN = null;
                reCOMport = new string[iMaxLen];
                rePortPV = new string[iMaxLen];
                rePortSN = new string[iMaxLen];
                for (int i = 0; i < iMaxLen; i++)
                {
                    // Each entry is parsed by position. The text before the first '#' is the
                    // prefix, the next 8 characters follow it, and the remainder starts at the
                    // prefix length plus 10. The remainder's first space-delimited token is the
                    // COM name, so each entry needs a '#' and a later space.
                    rePortPV[i] = port_paths[i].Substring(0, port_paths[i].IndexOf('#'));
                    if (rePortPV[i].Contains("Wacom"))
                    {
                        // Matching entries are blanked rather than removed, which keeps index i
                        // aligned across the parallel arrays. Their serial and COM slots stay
                        // null, and blank entries are skipped when the lists are filled.
                        port_paths[i] = "";
                        continue;
                    }
                    rePortSN[i] = port_paths[i].Substring(rePortPV[i].Length + 1, 8);
                    port_paths[i] = port_paths[i].Substring(rePortPV[i].Length + 10);
                    reCOMport[i] = port_paths[i].Substring(0, port_paths[i].IndexOf(' '));
                }
                rePortName = port_paths;
                COMselect_CB.Items.Clear();
                foreach (var i in rePortName)
                {
                    if (i.Length > 0)
                        COMselect_CB.Items.Add(i);
                }
                // "Auto" is appended last, so the list is never empty even when no ports are
                // found.
                COMselect_CB.Items.Add("Auto");

                // Set TSMI_COM
                if (RDmode)
                {
                    TSMI_COM.DropDownItems.Clear();
                    TSMI_COM.DropDownItems.Add(TSMI_Refresh);
                    TSMI_COM.DropDownItems.Add(TSMI_COM_TSS);
                    // The menu array is sized to every entry so that indices match port_paths, and
                    // blanked entries leave null slots.
                    gTSMI_COM = new ToolStripMenuItem[port_paths.Length];
                    string comname;
                    for (int i = 0; i < port_paths.Length; i++)
                    {
                        if (port_paths[i].Length == 0)
                            continue;
                        comname = port_paths[i].Substring(0, port_paths[i].IndexOf(' '));
                        gTSMI_COM[i] = new ToolStripMenuItem();
                        gTSMI_COM[i].Name = "Tsmi_" + comname;
                        gTSMI_COM[i].Text = port_paths[i];
                        gTSMI_COM[i].Click += new EventHandler(tsmi_COMs_Clicked);
                        TSMI_COM.DropDownItems.Add(gTSMI_COM[i]);
                    }
                }

                if (port_paths.Length > 0)
                    SelectCom("");
            }
        }

        private void tsmi_COMs_Clicked(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
            // A click only toggles the check mark.
            tsmi.Checked = !tsmi.Checked;
        }

        private void COMselect_CB_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (COMselect_CB.SelectedIndex > -1)
            {
                string c = COMselect_CB.SelectedItem.ToString();
                // The last character of the selected text decides bBluetooth, and when it is set
                // the Basic01 label and combo box are hidden.
                bBluetooth = c[c.Length-1] == 7;
                LB_Basic01.Visible = CB_Basic01.Visible = !bBluetooth;
                ChangeModel(c);
            }
        }

        private void groupBox4_VisibleChanged(object sender, EventArgs e)
        {
            Bt_Basic_Click(Bt_Basic, null);
            if (bAdvMode)
            {
                groupBox4.Location = new System.Drawing.Point(groupBox4.Location.X + 75, groupBox4.Location.Y);
                // Both boxes take groupBox4's Y, so they stay level, and each call reverses the
                // previous 75-pixel shift.
                groupBox3.Location = new System.Drawing.Point(groupBox3.Location.X + 75, groupBox4.Location.Y);
                bAdvMode = false;
            }
            else
            {
                groupBox4.Location = new System.Drawing.Point(groupBox4.Location.X - 75, groupBox4.Location.Y);
                groupBox3.Location = new System.Drawing.Point(groupBox3.Location.X - 75, groupBox4.Location.Y);
                bAdvMode = true;
            }
            // Pending messages are processed so the moved boxes repaint before the handler
            // returns.
            Application.DoEvents();
        }
    }
}
