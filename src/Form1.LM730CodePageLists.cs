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
            // Layout is held off until all six controls are added, then applied once at
            // ResumeLayout.
            addGB.SuspendLayout();
            // Controls left from an earlier fill are removed first, so calling this again does not
            // stack duplicates. The lists among them are disposed, which frees their handles.
            for (int index = addGB.Controls.Count - 1; index >= 0; --index)
            {
                if (addGB.Controls[index] is ComboBox)
                    addGB.Controls[index].Dispose();
            }
            addGB.Controls.Clear();
            // The handler is removed before it is attached, so a second fill does not run the
            // download twice per click.
            this.DownCW_Bt.Click -= new EventHandler(this.DownLM730CP_Bt_Click);
            this.DownCW_Bt.Click += new EventHandler(this.DownLM730CP_Bt_Click);
            addGB.Controls.Add(this.DownCW_Bt);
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
                    (object) UiText.Option0,
                    (object) UiText.Option1,
                    (object) UiText.Option2,
                    (object) UiText.Option3,
                    (object) UiText.Option4,
                    (object) UiText.Option5,
                    (object) UiText.Option6,
                    (object) UiText.Option7,
                    (object) UiText.Option8,
                    (object) UiText.Option9,
                    (object) UiText.Option10,
                    (object) UiText.Option11,
                    (object) UiText.Option12,
                    (object) UiText.Option13,
                    (object) UiText.Option14,
                    (object) UiText.Option15,
                    (object) UiText.Option16,
                    (object) UiText.Option17,
                    (object) UiText.Option18,
                    (object) UiText.Option19,
                    (object) UiText.Option20,
                    (object) UiText.Option21,
                    (object) UiText.Option22,
                    (object) UiText.Option23,
                    (object) UiText.Option24,
                    (object) UiText.Option25,
                    (object) UiText.Option26,
                    (object) UiText.Option27,
                    (object) UiText.Option28,
                    (object) UiText.Option29,
                    (object) UiText.Option30,
                    (object) UiText.Option31,
                    (object) UiText.Option32,
                    (object) UiText.Option33,
                    (object) UiText.Option34,
                    (object) UiText.Option35,
                    (object) UiText.Option36,
                    (object) UiText.Option37,
                    (object) UiText.Option38,
                    (object) UiText.Option39
                });
                // The offset is rebuilt from the index on every pass, so after a wrap only num1
                // carries over. The first four lists stack 30 pixels apart at x 230: y 20, 50, 80,
                // 110.
                num2 = index * 30;
                // Only the fifth list (index 4, offset 120) passes 130, so it opens a second
                // column 120 pixels right at the top: (350, 20).
                if (20 + num2 > 130)
                {
                    num2 = 0;
                    num1 += 120;
                }
                comboBox.Location = new Point(230 + num1, 20 + num2);
                comboBox.Margin = new Padding(6);
                // The index in the name and the tag is what tells the five otherwise identical
                // lists apart.
                comboBox.Name = UiText.ComboBoxNamePrefix + index;
                comboBox.Size = new Size(100, 23);
                comboBox.Tag = index;
                // Each list starts on the option matching its position, from 0 to 4. This needs at
                // least five items, and forty are present.
                comboBox.SelectedIndex = index;
                addGB.Controls.Add(comboBox);
            }
            addGB.ResumeLayout();
        }
    }
}
