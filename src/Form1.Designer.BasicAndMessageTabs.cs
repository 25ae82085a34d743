/*
 * Sets up the basic-tab dropdowns and labels, then fills the message tab and attaches the shared
 * text-change and mouse-down handlers to its boxes.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Resources2;
using System.Drawing;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponentPart2()
		{
			CB_Basic06.Items.AddRange(new object[11]
			{
				ResourceKeys.GetString(31048),
				ResourceKeys.GetString(31088),
				ResourceKeys.GetString(31108),
				ResourceKeys.GetString(31130),
				ResourceKeys.GetString(31152),
				ResourceKeys.GetString(31174),
				ResourceKeys.GetString(31196),
				ResourceKeys.GetString(31218),
				ResourceKeys.GetString(31240),
				ResourceKeys.GetString(31262),
				ResourceKeys.GetString(31284)
			});
			CB_Basic06.Location = new Point(144, 193);
			CB_Basic06.Margin = new Padding(6);
			CB_Basic06.MaxDropDownItems = 20;
			CB_Basic06.Name = ResourceKeys.GetString(31308);
			CB_Basic06.Size = new Size(175, 23);
			CB_Basic06.TabIndex = 26;
			CB_Basic05.BackColor = Color.White;
			CB_Basic05.DropDownStyle = ComboBoxStyle.DropDownList;
			CB_Basic05.FlatStyle = FlatStyle.Flat;
			CB_Basic05.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			CB_Basic05.ForeColor = Color.FromArgb(51, 102, 153);
			CB_Basic05.FormattingEnabled = true;
			CB_Basic05.Items.AddRange(new object[10] { ResourceKeys.GetString(176), ResourceKeys.GetString(3302), ResourceKeys.GetString(31332), ResourceKeys.GetString(31344), ResourceKeys.GetString(31356), ResourceKeys.GetString(31370), ResourceKeys.GetString(31386), ResourceKeys.GetString(25650), ResourceKeys.GetString(31402), ResourceKeys.GetString(31414) });
			CB_Basic05.Location = new Point(144, 158);
			CB_Basic05.Margin = new Padding(6);
			CB_Basic05.MaxDropDownItems = 20;
			CB_Basic05.Name = ResourceKeys.GetString(31428);
			CB_Basic05.Size = new Size(175, 23);
			CB_Basic05.TabIndex = 25;
			CB_Basic04.BackColor = Color.White;
			CB_Basic04.DropDownStyle = ComboBoxStyle.DropDownList;
			CB_Basic04.FlatStyle = FlatStyle.Flat;
			CB_Basic04.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			CB_Basic04.ForeColor = Color.FromArgb(51, 102, 153);
			CB_Basic04.FormattingEnabled = true;
			CB_Basic04.Items.AddRange(new object[14]
			{
				ResourceKeys.GetString(31452),
				ResourceKeys.GetString(632),
				ResourceKeys.GetString(31466),
				ResourceKeys.GetString(31480),
				ResourceKeys.GetString(31494),
				ResourceKeys.GetString(31508),
				ResourceKeys.GetString(31522),
				ResourceKeys.GetString(31538),
				ResourceKeys.GetString(31552),
				ResourceKeys.GetString(31566),
				ResourceKeys.GetString(31580),
				ResourceKeys.GetString(31596),
				ResourceKeys.GetString(31612),
				ResourceKeys.GetString(31628)
			});
			CB_Basic04.Location = new Point(144, 123);
			CB_Basic04.Margin = new Padding(6);
			CB_Basic04.MaxDropDownItems = 20;
			CB_Basic04.Name = ResourceKeys.GetString(31644);
			CB_Basic04.Size = new Size(175, 23);
			CB_Basic04.TabIndex = 24;
			CB_Basic04.SelectedIndexChanged += new EventHandler(comboBox4_SelectedIndexChanged);
			CB_Basic03.BackColor = Color.White;
			CB_Basic03.DropDownStyle = ComboBoxStyle.DropDownList;
			CB_Basic03.FlatStyle = FlatStyle.Flat;
			CB_Basic03.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			CB_Basic03.ForeColor = Color.FromArgb(51, 102, 153);
			CB_Basic03.FormattingEnabled = true;
			CB_Basic03.Items.AddRange(new object[17]
			{
				ResourceKeys.GetString(3208),
				ResourceKeys.GetString(31668),
				ResourceKeys.GetString(31684),
				ResourceKeys.GetString(31702),
				ResourceKeys.GetString(31710),
				ResourceKeys.GetString(31732),
				ResourceKeys.GetString(31748),
				ResourceKeys.GetString(31762),
				ResourceKeys.GetString(3218),
				ResourceKeys.GetString(31780),
				ResourceKeys.GetString(31796),
				ResourceKeys.GetString(31820),
				ResourceKeys.GetString(31840),
				ResourceKeys.GetString(31848),
				ResourceKeys.GetString(31862),
				ResourceKeys.GetString(31882),
				ResourceKeys.GetString(31896)
			});
			CB_Basic03.Location = new Point(144, 88);
			CB_Basic03.Margin = new Padding(6);
			CB_Basic03.MaxDropDownItems = 20;
			CB_Basic03.Name = ResourceKeys.GetString(31914);
			CB_Basic03.Size = new Size(175, 23);
			CB_Basic03.TabIndex = 23;
			CB_Basic03.SelectedIndexChanged += new EventHandler(comboBox3_SelectedIndexChanged);
			CB_Basic02.BackColor = Color.White;
			CB_Basic02.DropDownStyle = ComboBoxStyle.DropDownList;
			CB_Basic02.FlatStyle = FlatStyle.Flat;
			CB_Basic02.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			CB_Basic02.ForeColor = Color.FromArgb(51, 102, 153);
			CB_Basic02.FormattingEnabled = true;
			CB_Basic02.Items.AddRange(new object[1] { ResourceKeys.GetString(31938) });
			CB_Basic02.Location = new Point(144, 53);
			CB_Basic02.Margin = new Padding(6);
			CB_Basic02.MaxDropDownItems = 20;
			CB_Basic02.Name = ResourceKeys.GetString(31950);
			CB_Basic02.Size = new Size(175, 23);
			CB_Basic02.TabIndex = 22;
			CB_Basic01.BackColor = Color.White;
			CB_Basic01.DropDownStyle = ComboBoxStyle.DropDownList;
			CB_Basic01.FlatStyle = FlatStyle.Flat;
			CB_Basic01.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			CB_Basic01.ForeColor = Color.FromArgb(51, 102, 153);
			CB_Basic01.FormattingEnabled = true;
			CB_Basic01.Items.AddRange(new object[2] { ResourceKeys.GetString(31974), ResourceKeys.GetString(31998) });
			CB_Basic01.Location = new Point(144, 18);
			CB_Basic01.Margin = new Padding(6);
			CB_Basic01.MaxDropDownItems = 20;
			CB_Basic01.Name = ResourceKeys.GetString(32024);
			CB_Basic01.Size = new Size(175, 23);
			CB_Basic01.TabIndex = 21;
			LB_Basic06.AutoSize = true;
			LB_Basic06.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			LB_Basic06.Location = new Point(15, 196);
			LB_Basic06.Name = ResourceKeys.GetString(32048);
			LB_Basic06.Size = new Size(110, 15);
			LB_Basic06.TabIndex = 124;
			LB_Basic06.Text = ResourceKeys.GetString(32072);
			LB_Basic05.AutoSize = true;
			LB_Basic05.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			LB_Basic05.Location = new Point(15, 161);
			LB_Basic05.Name = ResourceKeys.GetString(32106);
			LB_Basic05.Size = new Size(124, 15);
			LB_Basic05.TabIndex = 123;
			LB_Basic05.Text = ResourceKeys.GetString(32130);
			LB_Basic04.AutoSize = true;
			LB_Basic04.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			LB_Basic04.Location = new Point(15, 126);
			LB_Basic04.Name = ResourceKeys.GetString(32164);
			LB_Basic04.Size = new Size(80, 15);
			LB_Basic04.TabIndex = 122;
			LB_Basic04.Text = ResourceKeys.GetString(32188);
			LB_Basic04.MouseClick += new MouseEventHandler(LB_Basic04_MouseClick);
			LB_Basic03.AutoSize = true;
			LB_Basic03.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			LB_Basic03.Location = new Point(15, 91);
			LB_Basic03.Name = ResourceKeys.GetString(32212);
			LB_Basic03.Size = new Size(74, 15);
			LB_Basic03.TabIndex = 121;
			LB_Basic03.Text = ResourceKeys.GetString(32236);
			LB_Basic03.MouseClick += new MouseEventHandler(LB_Basic03_MouseClick);
			LB_Basic02.AutoSize = true;
			LB_Basic02.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			LB_Basic02.Location = new Point(15, 56);
			LB_Basic02.Name = ResourceKeys.GetString(32262);
			LB_Basic02.Size = new Size(102, 15);
			LB_Basic02.TabIndex = 120;
			LB_Basic02.Text = ResourceKeys.GetString(32286);
			LB_Basic01.AutoSize = true;
			LB_Basic01.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			LB_Basic01.Location = new Point(15, 21);
			LB_Basic01.Name = ResourceKeys.GetString(32318);
			LB_Basic01.Size = new Size(82, 15);
			LB_Basic01.TabIndex = 119;
			LB_Basic01.Text = ResourceKeys.GetString(32342);
			LB_Basic07.AutoSize = true;
			LB_Basic07.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			LB_Basic07.Location = new Point(16, 227);
			LB_Basic07.Name = ResourceKeys.GetString(32368);
			LB_Basic07.Size = new Size(0, 15);
			LB_Basic07.TabIndex = 125;
			LB_Basic07.Visible = false;
			TP_Msg01.BackColor = SystemColors.Control;
			TP_Msg01.BorderStyle = BorderStyle.Fixed3D;
			TP_Msg01.Controls.Add(Acp_TB);
			TP_Msg01.Controls.Add(Set_Bt02);
			TP_Msg01.Controls.Add(LB_Msg02);
			TP_Msg01.Controls.Add(LB_Msg01);
			TP_Msg01.Controls.Add(MsgL2_40);
			TP_Msg01.Controls.Add(MsgL2_39);
			TP_Msg01.Controls.Add(MsgL2_38);
			TP_Msg01.Controls.Add(MsgL2_37);
			TP_Msg01.Controls.Add(MsgL2_36);
			TP_Msg01.Controls.Add(MsgL2_35);
			TP_Msg01.Controls.Add(MsgL2_34);
			TP_Msg01.Controls.Add(MsgL2_33);
			TP_Msg01.Controls.Add(MsgL2_32);
			TP_Msg01.Controls.Add(MsgL2_31);
			TP_Msg01.Controls.Add(MsgL2_30);
			TP_Msg01.Controls.Add(MsgL2_29);
			TP_Msg01.Controls.Add(MsgL2_28);
			TP_Msg01.Controls.Add(MsgL2_27);
			TP_Msg01.Controls.Add(MsgL2_26);
			TP_Msg01.Controls.Add(MsgL2_25);
			TP_Msg01.Controls.Add(MsgL2_24);
			TP_Msg01.Controls.Add(MsgL2_23);
			TP_Msg01.Controls.Add(MsgL2_22);
			TP_Msg01.Controls.Add(MsgL2_21);
			TP_Msg01.Controls.Add(MsgL2_20);
			TP_Msg01.Controls.Add(MsgL2_19);
			TP_Msg01.Controls.Add(MsgL2_18);
			TP_Msg01.Controls.Add(MsgL2_17);
			TP_Msg01.Controls.Add(MsgL2_16);
			TP_Msg01.Controls.Add(MsgL2_15);
			TP_Msg01.Controls.Add(MsgL2_14);
			TP_Msg01.Controls.Add(MsgL2_13);
			TP_Msg01.Controls.Add(MsgL2_12);
			TP_Msg01.Controls.Add(MsgL2_11);
			TP_Msg01.Controls.Add(MsgL2_10);
			TP_Msg01.Controls.Add(MsgL2_09);
			TP_Msg01.Controls.Add(MsgL2_08);
			TP_Msg01.Controls.Add(MsgL2_07);
			TP_Msg01.Controls.Add(MsgL2_06);
			TP_Msg01.Controls.Add(MsgL2_05);
			TP_Msg01.Controls.Add(MsgL2_04);
			TP_Msg01.Controls.Add(MsgL2_03);
			TP_Msg01.Controls.Add(MsgL2_02);
			TP_Msg01.Controls.Add(MsgL2_01);
			TP_Msg01.Controls.Add(Scroll_CK2);
			TP_Msg01.Controls.Add(Scroll_CK1);
			TP_Msg01.Controls.Add(MsgL1_20);
			TP_Msg01.Controls.Add(MsgL1_19);
			TP_Msg01.Controls.Add(MsgL1_18);
			TP_Msg01.Controls.Add(MsgL1_17);
			TP_Msg01.Controls.Add(MsgL1_16);
			TP_Msg01.Controls.Add(MsgL1_15);
			TP_Msg01.Controls.Add(MsgL1_14);
			TP_Msg01.Controls.Add(MsgL1_13);
			TP_Msg01.Controls.Add(MsgL1_12);
			TP_Msg01.Controls.Add(MsgL1_11);
			TP_Msg01.Controls.Add(MsgL1_10);
			TP_Msg01.Controls.Add(MsgL1_09);
			TP_Msg01.Controls.Add(MsgL1_08);
			TP_Msg01.Controls.Add(MsgL1_07);
			TP_Msg01.Controls.Add(MsgL1_06);
			TP_Msg01.Controls.Add(MsgL1_05);
			TP_Msg01.Controls.Add(MsgL1_04);
			TP_Msg01.Controls.Add(MsgL1_03);
			TP_Msg01.Controls.Add(MsgL1_02);
			TP_Msg01.Controls.Add(MsgL1_01);
			TP_Msg01.Controls.Add(TX_Msg02);
			TP_Msg01.Controls.Add(TX_Msg01);
			TP_Msg01.Location = new Point(4, 24);
			TP_Msg01.Name = ResourceKeys.GetString(32392);
			TP_Msg01.Padding = new Padding(3);
			TP_Msg01.Size = new Size(576, 308);
			TP_Msg01.TabIndex = 1;
			TP_Msg01.Text = ResourceKeys.GetString(32412);
			Acp_TB.Location = new Point(11, 272);
			Acp_TB.Name = ResourceKeys.GetString(32438);
			Acp_TB.Size = new Size(100, 21);
			Acp_TB.TabIndex = 242;
			Set_Bt02.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			Set_Bt02.Location = new Point(362, 265);
			Set_Bt02.Name = ResourceKeys.GetString(32454);
			Set_Bt02.Size = new Size(161, 30);
			Set_Bt02.TabIndex = 241;
			Set_Bt02.Text = ResourceKeys.GetString(32474);
			Set_Bt02.UseVisualStyleBackColor = true;
			Set_Bt02.Click += new EventHandler(Set_Bt_Click);
			LB_Msg02.AutoSize = true;
			LB_Msg02.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			LB_Msg02.Location = new Point(41, 123);
			LB_Msg02.Name = ResourceKeys.GetString(32510);
			LB_Msg02.Size = new Size(59, 15);
			LB_Msg02.TabIndex = 240;
			LB_Msg02.Text = ResourceKeys.GetString(32530);
			LB_Msg01.AutoSize = true;
			LB_Msg01.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
			LB_Msg01.Location = new Point(41, 27);
			LB_Msg01.Name = ResourceKeys.GetString(32552);
			LB_Msg01.Size = new Size(59, 15);
			LB_Msg01.TabIndex = 239;
			LB_Msg01.Text = ResourceKeys.GetString(32572);
			MsgL2_40.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_40.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_40.Location = new Point(488, 230);
			MsgL2_40.MaxLength = 4;
			MsgL2_40.Name = ResourceKeys.GetString(32594);
			MsgL2_40.Size = new Size(35, 21);
			MsgL2_40.TabIndex = 236;
			MsgL2_40.Text = ResourceKeys.GetString(1732);
			MsgL2_40.TextAlign = HorizontalAlignment.Center;
			MsgL2_40.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_40.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_39.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_39.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_39.Location = new Point(444, 230);
			MsgL2_39.Name = ResourceKeys.GetString(32614);
			MsgL2_39.Size = new Size(35, 21);
			MsgL2_39.TabIndex = 235;
			MsgL2_39.Text = ResourceKeys.GetString(1732);
			MsgL2_39.TextAlign = HorizontalAlignment.Center;
			MsgL2_39.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_39.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_38.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_38.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_38.Location = new Point(403, 230);
			MsgL2_38.Name = ResourceKeys.GetString(32634);
			MsgL2_38.Size = new Size(35, 21);
			MsgL2_38.TabIndex = 234;
			MsgL2_38.Text = ResourceKeys.GetString(1732);
			MsgL2_38.TextAlign = HorizontalAlignment.Center;
			MsgL2_38.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_38.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_37.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_37.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_37.Location = new Point(362, 230);
			MsgL2_37.Name = ResourceKeys.GetString(32654);
			MsgL2_37.Size = new Size(35, 21);
			MsgL2_37.TabIndex = 233;
			MsgL2_37.Text = ResourceKeys.GetString(1732);
			MsgL2_37.TextAlign = HorizontalAlignment.Center;
			MsgL2_37.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_37.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_36.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_36.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_36.Location = new Point(321, 230);
			MsgL2_36.Name = ResourceKeys.GetString(32674);
			MsgL2_36.Size = new Size(35, 21);
			MsgL2_36.TabIndex = 232;
			MsgL2_36.Text = ResourceKeys.GetString(1732);
			MsgL2_36.TextAlign = HorizontalAlignment.Center;
			MsgL2_36.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_36.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_35.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_35.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_35.Location = new Point(280, 230);
			MsgL2_35.Name = ResourceKeys.GetString(32694);
			MsgL2_35.Size = new Size(35, 21);
			MsgL2_35.TabIndex = 231;
			MsgL2_35.Text = ResourceKeys.GetString(1732);
			MsgL2_35.TextAlign = HorizontalAlignment.Center;
			MsgL2_35.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_35.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_34.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_34.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_34.Location = new Point(239, 230);
			MsgL2_34.Name = ResourceKeys.GetString(32714);
			MsgL2_34.Size = new Size(35, 21);
			MsgL2_34.TabIndex = 230;
			MsgL2_34.Text = ResourceKeys.GetString(1732);
			MsgL2_34.TextAlign = HorizontalAlignment.Center;
			MsgL2_34.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_34.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_33.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_33.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_33.Location = new Point(197, 230);
			MsgL2_33.Name = ResourceKeys.GetString(32734);
			MsgL2_33.Size = new Size(35, 21);
			MsgL2_33.TabIndex = 229;
			MsgL2_33.Text = ResourceKeys.GetString(1732);
			MsgL2_33.TextAlign = HorizontalAlignment.Center;
			MsgL2_33.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_33.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_32.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_32.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_32.Location = new Point(157, 230);
			MsgL2_32.Name = ResourceKeys.GetString(32754);
			MsgL2_32.Size = new Size(35, 21);
			MsgL2_32.TabIndex = 228;
			MsgL2_32.Text = ResourceKeys.GetString(1732);
			MsgL2_32.TextAlign = HorizontalAlignment.Center;
			MsgL2_32.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_32.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_31.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_31.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_31.Location = new Point(116, 230);
			MsgL2_31.Name = ResourceKeys.GetString(32774);
			MsgL2_31.Size = new Size(35, 21);
			MsgL2_31.TabIndex = 227;
			MsgL2_31.Text = ResourceKeys.GetString(1732);
			MsgL2_31.TextAlign = HorizontalAlignment.Center;
			MsgL2_31.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_31.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_30.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_30.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_30.Location = new Point(488, 201);
			MsgL2_30.Name = ResourceKeys.GetString(32794);
			MsgL2_30.Size = new Size(35, 21);
			MsgL2_30.TabIndex = 226;
			MsgL2_30.Text = ResourceKeys.GetString(1732);
			MsgL2_30.TextAlign = HorizontalAlignment.Center;
			MsgL2_30.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_30.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_29.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_29.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_29.Location = new Point(444, 201);
			MsgL2_29.Name = ResourceKeys.GetString(32814);
			MsgL2_29.Size = new Size(35, 21);
			MsgL2_29.TabIndex = 225;
			MsgL2_29.Text = ResourceKeys.GetString(1732);
			MsgL2_29.TextAlign = HorizontalAlignment.Center;
			MsgL2_29.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_29.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_28.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_28.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_28.Location = new Point(403, 201);
			MsgL2_28.Name = ResourceKeys.GetString(32834);
			MsgL2_28.Size = new Size(35, 21);
			MsgL2_28.TabIndex = 224;
			MsgL2_28.Text = ResourceKeys.GetString(1732);
			MsgL2_28.TextAlign = HorizontalAlignment.Center;
			MsgL2_28.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_28.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_27.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_27.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_27.Location = new Point(362, 201);
			MsgL2_27.Name = ResourceKeys.GetString(32854);
			MsgL2_27.Size = new Size(35, 21);
			MsgL2_27.TabIndex = 223;
			MsgL2_27.Text = ResourceKeys.GetString(1732);
			MsgL2_27.TextAlign = HorizontalAlignment.Center;
			MsgL2_27.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_27.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_26.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_26.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_26.Location = new Point(321, 201);
			MsgL2_26.Name = ResourceKeys.GetString(32874);
			MsgL2_26.Size = new Size(35, 21);
			MsgL2_26.TabIndex = 222;
			MsgL2_26.Text = ResourceKeys.GetString(1732);
			MsgL2_26.TextAlign = HorizontalAlignment.Center;
			MsgL2_26.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_26.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_25.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_25.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_25.Location = new Point(280, 201);
			MsgL2_25.Name = ResourceKeys.GetString(32894);
			MsgL2_25.Size = new Size(35, 21);
			MsgL2_25.TabIndex = 221;
			MsgL2_25.Text = ResourceKeys.GetString(1732);
			MsgL2_25.TextAlign = HorizontalAlignment.Center;
			MsgL2_25.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_25.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_24.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_24.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_24.Location = new Point(239, 201);
			MsgL2_24.Name = ResourceKeys.GetString(32914);
			MsgL2_24.Size = new Size(35, 21);
			MsgL2_24.TabIndex = 220;
			MsgL2_24.Text = ResourceKeys.GetString(1732);
			MsgL2_24.TextAlign = HorizontalAlignment.Center;
			MsgL2_24.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_24.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_23.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_23.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_23.Location = new Point(197, 201);
			MsgL2_23.Name = ResourceKeys.GetString(32934);
			MsgL2_23.Size = new Size(35, 21);
			MsgL2_23.TabIndex = 219;
			MsgL2_23.Text = ResourceKeys.GetString(1732);
			MsgL2_23.TextAlign = HorizontalAlignment.Center;
			MsgL2_23.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_23.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_22.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_22.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_22.Location = new Point(157, 201);
			MsgL2_22.Name = ResourceKeys.GetString(32954);
			MsgL2_22.Size = new Size(35, 21);
			MsgL2_22.TabIndex = 218;
			MsgL2_22.Text = ResourceKeys.GetString(1732);
			MsgL2_22.TextAlign = HorizontalAlignment.Center;
			MsgL2_22.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_22.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_21.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_21.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_21.Location = new Point(116, 201);
			MsgL2_21.Name = ResourceKeys.GetString(32974);
			MsgL2_21.Size = new Size(35, 21);
			MsgL2_21.TabIndex = 217;
			MsgL2_21.Text = ResourceKeys.GetString(1732);
			MsgL2_21.TextAlign = HorizontalAlignment.Center;
			MsgL2_21.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_21.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_20.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_20.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_20.Location = new Point(488, 174);
			MsgL2_20.Name = ResourceKeys.GetString(32994);
			MsgL2_20.Size = new Size(35, 21);
			MsgL2_20.TabIndex = 216;
			MsgL2_20.Text = ResourceKeys.GetString(1732);
			MsgL2_20.TextAlign = HorizontalAlignment.Center;
			MsgL2_20.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_20.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_19.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_19.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_19.Location = new Point(444, 174);
			MsgL2_19.Name = ResourceKeys.GetString(33014);
			MsgL2_19.Size = new Size(35, 21);
			MsgL2_19.TabIndex = 215;
			MsgL2_19.Text = ResourceKeys.GetString(1732);
			MsgL2_19.TextAlign = HorizontalAlignment.Center;
			MsgL2_19.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_19.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_18.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_18.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_18.Location = new Point(403, 174);
			MsgL2_18.Name = ResourceKeys.GetString(33034);
			MsgL2_18.Size = new Size(35, 21);
			MsgL2_18.TabIndex = 214;
			MsgL2_18.Text = ResourceKeys.GetString(1732);
			MsgL2_18.TextAlign = HorizontalAlignment.Center;
			MsgL2_18.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_18.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_17.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_17.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MsgL2_17.Location = new Point(362, 174);
			MsgL2_17.Name = ResourceKeys.GetString(33054);
			MsgL2_17.Size = new Size(35, 21);
			MsgL2_17.TabIndex = 213;
			MsgL2_17.Text = ResourceKeys.GetString(1732);
			MsgL2_17.TextAlign = HorizontalAlignment.Center;
			MsgL2_17.TextChanged += new EventHandler(MsgL2_TextChanged);
			MsgL2_17.MouseDown += new MouseEventHandler(Msg_MouseDown);
			MsgL2_16.BorderStyle = BorderStyle.FixedSingle;
			MsgL2_16.Font = new Font(ResourceKeys.GetString(29876), 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
		}
	}
}
