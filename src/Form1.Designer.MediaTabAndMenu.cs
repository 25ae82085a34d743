/*
 * Sets the position, size, caption and event handlers of the media-download controls, the function
 * buttons and the menu strip, then adds them to the form and resumes layout on every container.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;

using System.Management;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponentPart6()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.LB_mediaNeedUpdateCount.Location = new System.Drawing.Point(244, 182);
            this.LB_mediaNeedUpdateCount.Name = Resources2.ResourceKeys.GetString(39008);
            this.LB_mediaNeedUpdateCount.Size = new System.Drawing.Size(0, 15);
            this.LB_mediaNeedUpdateCount.TabIndex = 15;
            this.LB_DwnMediaName.AutoSize = true;
            this.LB_DwnMediaName.Location = new System.Drawing.Point(75, 241);
            this.LB_DwnMediaName.Name = Resources2.ResourceKeys.GetString(39058);
            this.LB_DwnMediaName.Size = new System.Drawing.Size(0, 15);
            this.LB_DwnMediaName.TabIndex = 14;
            this.LB_Download.AutoSize = true;
            this.LB_Download.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LB_Download.Location = new System.Drawing.Point(7, 241);
            this.LB_Download.Name = Resources2.ResourceKeys.GetString(39092);
            this.LB_Download.Size = new System.Drawing.Size(66, 15);
            this.LB_Download.TabIndex = 13;
            this.LB_Download.Text = Resources2.ResourceKeys.GetString(39118);
            this.LB_tlsize.AutoSize = true;
            this.LB_tlsize.Location = new System.Drawing.Point(79, 182);
            this.LB_tlsize.Name = Resources2.ResourceKeys.GetString(39140);
            this.LB_tlsize.Size = new System.Drawing.Size(0, 15);
            this.LB_tlsize.TabIndex = 12;
            this.td820_GprogressBar.Location = new System.Drawing.Point(10, 268);
            this.td820_GprogressBar.Name = Resources2.ResourceKeys.GetString(39162);
            this.td820_GprogressBar.Size = new System.Drawing.Size(428, 23);
            this.td820_GprogressBar.Step = 1;
            this.td820_GprogressBar.TabIndex = 11;
            this.Bt_mediaDwnBtn.Location = new System.Drawing.Point(448, 251);
            this.Bt_mediaDwnBtn.Name = Resources2.ResourceKeys.GetString(39202);
            this.Bt_mediaDwnBtn.Size = new System.Drawing.Size(101, 50);
            this.Bt_mediaDwnBtn.TabIndex = 10;
            this.Bt_mediaDwnBtn.Text = Resources2.ResourceKeys.GetString(36650);
            this.Bt_mediaDwnBtn.UseVisualStyleBackColor = true;
            this.Bt_mediaDwnBtn.Click += new System.EventHandler(this.mediaDwnBtn_Click);
            this.TX_duration.Location = new System.Drawing.Point(146, 205);
            this.TX_duration.MaxLength = 3;
            this.TX_duration.Name = Resources2.ResourceKeys.GetString(39234);
            this.TX_duration.Size = new System.Drawing.Size(61, 21);
            this.TX_duration.TabIndex = 9;
            this.TX_duration.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.duration_filter);
            this.TX_duration.KeyUp += new System.Windows.Forms.KeyEventHandler(this.duration_result);
            this.LB_duration.AutoSize = true;
            this.LB_duration.Location = new System.Drawing.Point(7, 208);
            this.LB_duration.Name = Resources2.ResourceKeys.GetString(39260);
            this.LB_duration.Size = new System.Drawing.Size(133, 15);
            this.LB_duration.TabIndex = 5;
            this.LB_duration.Text = Resources2.ResourceKeys.GetString(39286);
            this.LB_totalSize.AutoSize = true;
            this.LB_totalSize.Location = new System.Drawing.Point(7, 182);
            this.LB_totalSize.Name = Resources2.ResourceKeys.GetString(39332);
            this.LB_totalSize.Size = new System.Drawing.Size(64, 15);
            this.LB_totalSize.TabIndex = 4;
            this.LB_totalSize.Text = Resources2.ResourceKeys.GetString(39360);
            this.Bt_mediaClrbtn.Location = new System.Drawing.Point(448, 125);
            this.Bt_mediaClrbtn.Name = Resources2.ResourceKeys.GetString(39386);
            this.Bt_mediaClrbtn.Size = new System.Drawing.Size(94, 43);
            this.Bt_mediaClrbtn.TabIndex = 3;
            this.Bt_mediaClrbtn.Text = Resources2.ResourceKeys.GetString(36692);
            this.Bt_mediaClrbtn.UseVisualStyleBackColor = true;
            this.Bt_mediaClrbtn.Click += new System.EventHandler(this.mediaClear_click);
            this.Bt_mediaDelbtn.Location = new System.Drawing.Point(448, 71);
            this.Bt_mediaDelbtn.Name = Resources2.ResourceKeys.GetString(39418);
            this.Bt_mediaDelbtn.Size = new System.Drawing.Size(94, 43);
            this.Bt_mediaDelbtn.TabIndex = 2;
            this.Bt_mediaDelbtn.Text = Resources2.ResourceKeys.GetString(36730);
            this.Bt_mediaDelbtn.UseVisualStyleBackColor = true;
            this.Bt_mediaDelbtn.Click += new System.EventHandler(this.mediaDel_click);
            this.Bt_mediaAddbtn.Location = new System.Drawing.Point(448, 18);
            this.Bt_mediaAddbtn.Name = Resources2.ResourceKeys.GetString(39450);
            this.Bt_mediaAddbtn.Size = new System.Drawing.Size(94, 43);
            this.Bt_mediaAddbtn.TabIndex = 1;
            this.Bt_mediaAddbtn.Text = Resources2.ResourceKeys.GetString(36778);
            this.Bt_mediaAddbtn.UseVisualStyleBackColor = true;
            this.Bt_mediaAddbtn.Click += new System.EventHandler(this.mediaAdd_click);
            this.mediaList.AllowDrop = true;
            this.mediaList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
                {
                    this.columnHeader1,
                    this.columnHeader2,
                    this.columnHeader3
                });
            this.mediaList.FullRowSelect = true;
            this.mediaList.GridLines = true;
            this.mediaList.HideSelection = false;
            this.mediaList.Location = new System.Drawing.Point(10, 18);
            this.mediaList.MultiSelect = false;
            this.mediaList.Name = Resources2.ResourceKeys.GetString(39482);
            this.mediaList.Scrollable = false;
            this.mediaList.Size = new System.Drawing.Size(428, 161);
            this.mediaList.TabIndex = 0;
            this.mediaList.TabStop = false;
            this.mediaList.UseCompatibleStateImageBehavior = false;
            this.mediaList.View = System.Windows.Forms.View.Details;
            this.mediaList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.columnTest);
            this.mediaList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView1_ItemDrag);
            this.mediaList.SelectedIndexChanged += new System.EventHandler(this.mediaList_itemSelect);
            this.mediaList.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView1_DragDrop);
            this.mediaList.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView1_DragEnter);
            this.columnHeader1.Text = Resources2.ResourceKeys.GetString(39504);
            this.columnHeader1.Width = 46;
            this.columnHeader2.Text = Resources2.ResourceKeys.GetString(27946);
            this.columnHeader2.Width = 290;
            this.columnHeader3.Text = Resources2.ResourceKeys.GetString(39518);
            this.columnHeader3.Width = 81;
            this.Ethernet_Check.Location = new System.Drawing.Point(452, 120);
            this.Ethernet_Check.Name = Resources2.ResourceKeys.GetString(39536);
            this.Ethernet_Check.Size = new System.Drawing.Size(100, 20);
            this.Ethernet_Check.TabIndex = 0;
            this.Ethernet_Check.Text = Resources2.ResourceKeys.GetString(29790);
            this.Ethernet_Check.CheckedChanged += new System.EventHandler(this.Ethernet_CheckChanged);
            this.Bt_Msg01.Cursor = System.Windows.Forms.Cursors.Default;
            this.Bt_Msg01.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Bt_Msg01.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Bt_Msg01.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Bt_Msg01.Location = new System.Drawing.Point(82, 122);
            this.Bt_Msg01.Name = Resources2.ResourceKeys.GetString(39568);
            this.Bt_Msg01.Size = new System.Drawing.Size(80, 45);
            this.Bt_Msg01.TabIndex = 11;
            this.Bt_Msg01.Text = Resources2.ResourceKeys.GetString(39588);
            this.Bt_Msg01.UseVisualStyleBackColor = true;
            this.Bt_Msg01.Click += new System.EventHandler(this.Bt_Basic_Click);
            this.Bt_aSet.Cursor = System.Windows.Forms.Cursors.Default;
            this.Bt_aSet.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Bt_aSet.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Bt_aSet.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Bt_aSet.Location = new System.Drawing.Point(420, 122);
            this.Bt_aSet.Name = Resources2.ResourceKeys.GetString(39622);
            this.Bt_aSet.Size = new System.Drawing.Size(80, 45);
            this.Bt_aSet.TabIndex = 14;
            this.Bt_aSet.Text = Resources2.ResourceKeys.GetString(37848);
            this.Bt_aSet.UseVisualStyleBackColor = true;
            this.Bt_aSet.Click += new System.EventHandler(this.Bt_Basic_Click);
            this.Bt_ISP.Cursor = System.Windows.Forms.Cursors.Default;
            this.Bt_ISP.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Bt_ISP.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Bt_ISP.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Bt_ISP.Location = new System.Drawing.Point(162, 122);
            this.Bt_ISP.Name = Resources2.ResourceKeys.GetString(39640);
            this.Bt_ISP.Size = new System.Drawing.Size(80, 45);
            this.Bt_ISP.TabIndex = 13;
            this.Bt_ISP.Text = Resources2.ResourceKeys.GetString(3252);
            this.Bt_ISP.UseVisualStyleBackColor = true;
            this.Bt_ISP.Click += new System.EventHandler(this.Bt_Basic_Click);
            this.Bt_CMD.Cursor = System.Windows.Forms.Cursors.Default;
            this.Bt_CMD.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Bt_CMD.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Bt_CMD.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Bt_CMD.Location = new System.Drawing.Point(499, 122);
            this.Bt_CMD.Name = Resources2.ResourceKeys.GetString(39656);
            this.Bt_CMD.Size = new System.Drawing.Size(80, 45);
            this.Bt_CMD.TabIndex = 15;
            this.Bt_CMD.Text = Resources2.ResourceKeys.GetString(39672);
            this.Bt_CMD.UseVisualStyleBackColor = true;
            this.Bt_CMD.Click += new System.EventHandler(this.Bt_Basic_Click);
            this.Bt_Text.Cursor = System.Windows.Forms.Cursors.Default;
            this.Bt_Text.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Bt_Text.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Bt_Text.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Bt_Text.Location = new System.Drawing.Point(237, 122);
            this.Bt_Text.Name = Resources2.ResourceKeys.GetString(39682);
            this.Bt_Text.Size = new System.Drawing.Size(80, 45);
            this.Bt_Text.TabIndex = 12;
            this.Bt_Text.Text = Resources2.ResourceKeys.GetString(39700);
            this.Bt_Text.UseVisualStyleBackColor = true;
            this.Bt_Text.Click += new System.EventHandler(this.Bt_Basic_Click);
            this.Bt_Basic.Cursor = System.Windows.Forms.Cursors.Default;
            this.Bt_Basic.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Bt_Basic.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Bt_Basic.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Bt_Basic.Location = new System.Drawing.Point(3, 122);
            this.Bt_Basic.Name = Resources2.ResourceKeys.GetString(39734);
            this.Bt_Basic.Size = new System.Drawing.Size(80, 45);
            this.Bt_Basic.TabIndex = 10;
            this.Bt_Basic.Text = Resources2.ResourceKeys.GetString(30994);
            this.Bt_Basic.UseVisualStyleBackColor = true;
            this.Bt_Basic.Click += new System.EventHandler(this.Bt_Basic_Click);
            this.panel3.Controls.Add(this.Bt_tdGraphic);
            this.panel3.Controls.Add(this.Bt_Msg02);
            this.panel3.Controls.Add(this.Bt_Graphic);
            this.panel3.Controls.Add(this.Bt_Basic);
            this.panel3.Controls.Add(this.Bt_Text);
            this.panel3.Controls.Add(this.Bt_CMD);
            this.panel3.Controls.Add(this.Bt_ISP);
            this.panel3.Controls.Add(this.Bt_aSet);
            this.panel3.Controls.Add(this.Bt_Msg01);
            this.panel3.Controls.Add(this.panel1);
            this.panel3.Controls.Add(this.Save_Bt);
            this.panel3.Controls.Add(this.Load_Bt);
            this.panel3.Controls.Add(this.SetDef_Bt);
            this.panel3.Controls.Add(this.Set_Bt);
            this.panel3.Controls.Add(this.Get_Bt);
            this.panel3.Controls.Add(this.Baudselect_CB);
            this.panel3.Controls.Add(this.COMselect_CB);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.label2);
            this.panel3.Location = new System.Drawing.Point(5, 30);
            this.panel3.Name = Resources2.ResourceKeys.GetString(39754);
            this.panel3.Size = new System.Drawing.Size(591, 488);
            this.panel3.TabIndex = 187;
            this.Bt_tdGraphic.Cursor = System.Windows.Forms.Cursors.Default;
            this.Bt_tdGraphic.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Bt_tdGraphic.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Bt_tdGraphic.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Bt_tdGraphic.Location = new System.Drawing.Point(334, 122);
            this.Bt_tdGraphic.Name = Resources2.ResourceKeys.GetString(39770);
            this.Bt_tdGraphic.Size = new System.Drawing.Size(80, 45);
            this.Bt_tdGraphic.TabIndex = 185;
            this.Bt_tdGraphic.Text = Resources2.ResourceKeys.GetString(39798);
            this.Bt_tdGraphic.UseVisualStyleBackColor = true;
            this.Bt_tdGraphic.Visible = false;
            this.Bt_tdGraphic.Click += new System.EventHandler(this.Bt_Basic_Click);
            this.Bt_Msg02.Cursor = System.Windows.Forms.Cursors.Default;
            this.Bt_Msg02.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Bt_Msg02.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Bt_Msg02.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Bt_Msg02.Location = new System.Drawing.Point(82, 122);
            this.Bt_Msg02.Name = Resources2.ResourceKeys.GetString(39830);
            this.Bt_Msg02.Size = new System.Drawing.Size(80, 45);
            this.Bt_Msg02.TabIndex = 184;
            this.Bt_Msg02.Text = Resources2.ResourceKeys.GetString(39588);
            this.Bt_Msg02.UseVisualStyleBackColor = true;
            this.Bt_Msg02.Click += new System.EventHandler(this.Bt_Basic_Click);
            this.Bt_Graphic.Cursor = System.Windows.Forms.Cursors.Default;
            this.Bt_Graphic.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Bt_Graphic.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Bt_Graphic.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Bt_Graphic.Location = new System.Drawing.Point(319, 122);
            this.Bt_Graphic.Name = Resources2.ResourceKeys.GetString(39850);
            this.Bt_Graphic.Size = new System.Drawing.Size(80, 45);
            this.Bt_Graphic.TabIndex = 183;
            this.Bt_Graphic.Text = Resources2.ResourceKeys.GetString(1792);
            this.Bt_Graphic.UseVisualStyleBackColor = true;
            this.Bt_Graphic.Visible = false;
            this.Bt_Graphic.Click += new System.EventHandler(this.Bt_Basic_Click);
            this.menuStrip1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.menuStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
                {
                    this.toolStripMenuItem1,
                    this.toolStripMenuItem5,
                    this.TSMI_COM,
                    this.TSMI_Pause
                });
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = Resources2.ResourceKeys.GetString(39874);
            this.menuStrip1.Size = new System.Drawing.Size(603, 24);
            this.menuStrip1.TabIndex = 188;
            this.menuStrip1.TabStop = true;
            this.menuStrip1.Text = Resources2.ResourceKeys.GetString(39874);
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
                {
                    this.toolStripMenuItem2,
                    this.toolStripMenuItem3,
                    this.toolStripSeparator3,
                    this.toolStripMenuItem4
                });
            this.toolStripMenuItem1.Name = Resources2.ResourceKeys.GetString(39898);
            this.toolStripMenuItem1.Size = new System.Drawing.Size(38, 20);
            this.toolStripMenuItem1.Text = Resources2.ResourceKeys.GetString(29398);
            this.toolStripMenuItem2.Name = Resources2.ResourceKeys.GetString(39938);
            this.toolStripMenuItem2.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItem2.Text = Resources2.ResourceKeys.GetString(29430);
            this.toolStripMenuItem2.Click += new System.EventHandler(this.Load_Bt_Click);
            this.toolStripMenuItem3.Name = Resources2.ResourceKeys.GetString(39978);
            this.toolStripMenuItem3.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItem3.Text = Resources2.ResourceKeys.GetString(29478);
            this.toolStripMenuItem3.Click += new System.EventHandler(this.Save_Bt_Click);
            this.toolStripSeparator3.Name = Resources2.ResourceKeys.GetString(40018);
            this.toolStripSeparator3.Size = new System.Drawing.Size(143, 6);
            this.toolStripMenuItem4.Name = Resources2.ResourceKeys.GetString(40060);
            this.toolStripMenuItem4.Size = new System.Drawing.Size(146, 22);
            this.toolStripMenuItem4.Text = Resources2.ResourceKeys.GetString(29594);
            this.toolStripMenuItem4.Click += new System.EventHandler(this.Form1Close);
            this.toolStripMenuItem5.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
                {
                    this.toolStripMenuItem6,
                    this.toolStripSeparator4,
                    this.Ethernet_TSMI
                });
            this.toolStripMenuItem5.Name = Resources2.ResourceKeys.GetString(40100);
            this.toolStripMenuItem5.Size = new System.Drawing.Size(76, 20);
            this.toolStripMenuItem5.Text = Resources2.ResourceKeys.GetString(29624);
            this.toolStripMenuItem6.Name = Resources2.ResourceKeys.GetString(40140);
            this.toolStripMenuItem6.Size = new System.Drawing.Size(131, 22);
            this.toolStripMenuItem6.Text = Resources2.ResourceKeys.GetString(29698);
            this.toolStripSeparator4.Name = Resources2.ResourceKeys.GetString(40180);
            this.toolStripSeparator4.Size = new System.Drawing.Size(128, 6);
            this.TSMI_COM.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
                {
                    this.TSMI_Refresh,
                    this.TSMI_COM_TSS
                });
            this.TSMI_COM.Name = Resources2.ResourceKeys.GetString(40222);
            this.TSMI_COM.Size = new System.Drawing.Size(76, 20);
            this.TSMI_COM.Text = Resources2.ResourceKeys.GetString(40242);
            this.TSMI_Refresh.Name = Resources2.ResourceKeys.GetString(40262);
            this.TSMI_Refresh.Size = new System.Drawing.Size(116, 22);
            this.TSMI_Refresh.Text = Resources2.ResourceKeys.GetString(40290);
            this.TSMI_Refresh.Click += new System.EventHandler(this.COMselect_CB_DropDown);
            this.TSMI_COM_TSS.Name = Resources2.ResourceKeys.GetString(40308);
            this.TSMI_COM_TSS.Size = new System.Drawing.Size(113, 6);
            this.TSMI_Pause.Name = Resources2.ResourceKeys.GetString(40336);
            this.TSMI_Pause.Size = new System.Drawing.Size(96, 20);
            this.TSMI_Pause.Text = Resources2.ResourceKeys.GetString(29832);
            this.TSMI_Pause.Visible = false;
            this.TSMI_Pause.Click += new System.EventHandler(this.pauseRepeatToolStripMenuItem_Click);
            this.mediaDownload_bgWorker.WorkerReportsProgress = true;
            this.mediaDownload_bgWorker.WorkerSupportsCancellation = true;
            this.mediaDownload_bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.mediaDownloadProcess);
            this.mediaDownload_bgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.mediaDownload_bgWorker_ProgressChanged);
            this.mediaDownload_bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.mediaDownloadFinished);
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(603, 517);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Font = new System.Drawing.Font(Resources2.ResourceKeys.GetString(29876), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(Resources2.ResourceKeys.GetString(40360))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = Resources2.ResourceKeys.GetString(40384);
            this.Text = Resources2.ResourceKeys.GetString(40398);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
            this.panel1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.TP_Basic.ResumeLayout(false);
            this.TP_Basic.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FontbgColor_pbox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FontColor_pbox)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.TP_Msg01.ResumeLayout(false);
            this.TP_Msg01.PerformLayout();
            this.TP_Msg02.ResumeLayout(false);
            this.TP_Msg02.PerformLayout();
            this.TP_Testing.ResumeLayout(false);
            this.GB_Text.ResumeLayout(false);
            this.GB_Text.PerformLayout();
            this.GB_Codepage.ResumeLayout(false);
            this.TP_ISP.ResumeLayout(false);
            this.TP_ISP.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.TP_Grapgic.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TB_ImageThreshold)).EndInit();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PB_Graphic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_GraphicBack01)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_GraphicBack02)).EndInit();
            this.TP_RDSet.ResumeLayout(false);
            this.TP_RDSet.PerformLayout();
            this.TP_CMD.ResumeLayout(false);
            this.TP_CMD.PerformLayout();
            this.TP_TDGraphic.ResumeLayout(false);
            this.TP_TDGraphic.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
