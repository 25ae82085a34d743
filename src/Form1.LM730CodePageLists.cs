/*
 * Builds five drop-down lists in a group box, next to a download button whose click runs
 * DownLM730CP_Bt_Click. Each list offers the same 40 options and starts on a different one, so a
 * fresh fill shows options 0 to 4 in order. The method can be called again on the same box: it
 * empties the box, adds the button back and rebuilds the lists. Layout stays suspended for the
 * whole rebuild and resumes at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using FFmpeg.NET;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void create_LM730CP_CB(GroupBox addGB)
        {
            addGB.SuspendLayout();
            // Controls left from an earlier fill are removed first, so calling this again does not
            // stack duplicates. The lists among them are disposed, which frees their handles.
            for (int index = addGB.Controls.Count - 1; index >= 0; --index)
            {
                if (addGB.Controls[index] is ComboBox)
                    addGB.Controls[index].Dispose();
            }
            // Clear also takes out the controls that are not lists, including the shared button,
            // which the lines below add back.
            addGB.Controls.Clear();
            // The handler is removed before it is attached, so a second fill does not run the
            // download twice per click.
            this.DownCW_Bt.Click -= new EventHandler(this.DownLM730CP_Bt_Click);
            this.DownCW_Bt.Click += new EventHandler(this.DownLM730CP_Bt_Click);
            addGB.Controls.Add(this.DownCW_Bt);
            // num1 is the horizontal offset of the current column, and num2 is the vertical offset
            // within that column.
            int num1 = 0;
            int num2 = 0;
            for (int index = 0; index < 5; ++index)
            {
                ComboBox comboBox = new ComboBox();
                comboBox.BackColor = Color.White;
                comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBox.FlatStyle = FlatStyle.Flat;
                comboBox.Font = new Font(UiText.FontName, 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
                comboBox.ForeColor = Color.FromArgb(51, 102, 153);
                comboBox.FormattingEnabled = true;
                comboBox.Items.AddRange(new object[40]
                {
                    UiText.Option0,
                    UiText.Option1,
                    UiText.Option2,
                    UiText.Option3,
                    UiText.Option4,
                    UiText.Option5,
                    UiText.Option6,
                    UiText.Option7,
                    UiText.Option8,
                    UiText.Option9,
                    UiText.Option10,
                    UiText.Option11,
                    UiText.Option12,
                    UiText.Option13,
                    UiText.Option14,
                    UiText.Option15,
                    UiText.Option16,
                    UiText.Option17,
                    UiText.Option18,
                    UiText.Option19,
                    UiText.Option20,
                    UiText.Option21,
                    UiText.Option22,
                    UiText.Option23,
                    UiText.Option24,
                    UiText.Option25,
                    UiText.Option26,
                    UiText.Option27,
                    UiText.Option28,
                    UiText.Option29,
                    UiText.Option30,
                    UiText.Option31,
                    UiText.Option32,
                    UiText.Option33,
                    UiText.Option34,
                    UiText.Option35,
                    UiText.Option36,
                    UiText.Option37,
                    UiText.Option38,
                    UiText.Option39
                });
                // Rows are 30 pixels apart, starting at a top of 20, and a list whose top would
                // pass 130 starts a new column 120 pixels to the right. Traced: indices 0 to 3
                // land at y 20, 50, 80 and 110 with x 230, while index 4 would reach 140, so it
                // moves to (350, 20).
                num2 = index * 30;
                if (20 + num2 > 130)
                {
                    num2 = 0;
                    num1 += 120;
                }
                comboBox.Location = new Point(230 + num1, 20 + num2);
                comboBox.Margin = new Padding(6);
                // Name and Tag both carry the list's position, so a list can be found by name or
                // its position read from Tag.
                comboBox.Name = UiText.ComboBoxNamePrefix + index;
                comboBox.Size = new Size(100, 23);
                comboBox.Tag = index;
                // Each list starts on the option at its own position, from list 0 on the first
                // option to list 4 on the fifth. This works only because the 40 items were added
                // above.
                comboBox.SelectedIndex = index;
                addGB.Controls.Add(comboBox);
            }
            // Layout resumes only after all five lists are in place, so the box is arranged once
            // rather than after each addition.
            addGB.ResumeLayout();
        }
    }
}
