/*
 * Turns a picture file into a 320 by 32 one-bit logo, previews it, keeps a numbered list of saved
 * logo files, and sends logos and device identity settings to a unit over a serial port. An image
 * goes from Bt_LoadImage_Click (scaling, grayscale into GrayImage) through
 * TB_ImageThreshold_Scroll (BWImage) to ScrollBar_Scroll, which fills the 320-wide window BWShow
 * and the preview bitmap pic. GetBW2 packs BWShow into the 1280-byte BWcode that both upload paths
 * send, and SetBW2 unpacks a received 1280-byte block back into the preview. These steps share
 * those buffers, so GetBW2 must follow a preview refresh to send what is shown. The gbNo slot
 * flags and the LxB_G list track which numbered logo files exist, and LogoDown replays each listed
 * file through the whole pipeline before sending it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace VFD_Setup
{
  public partial class Form1 : Form
  {
    /// <summary>
    /// Rebuilds GrayImage and the scroll ranges from oBitmap, then refreshes BWImage and the
    /// preview through TB_ImageThreshold_Scroll. Only a click on Bt_LoadImage opens a file dialog;
    /// any other sender, such as the combo box handler or LogoDown passing null, reprocesses the
    /// oBitmap already held.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Bt_LoadImage_Click(object sender, EventArgs e)
    {
      Bitmap loaded = null;
      if (sender == this.Bt_LoadImage)
      {
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.InitialDirectory = Application.StartupPath;
        openFileDialog.Filter = StringTable.Get(26168);
        openFileDialog.Title = StringTable.Get(26242);
        openFileDialog.ShowDialog();
        // FileName stays empty when the dialog is cancelled, so oBitmap keeps the previous
        // picture.
        if (openFileDialog.FileName.Length > 0)
          loaded = new Bitmap(openFileDialog.FileName);
      }
      if (loaded != null)
      {
        // A copy is kept so the loaded Bitmap can be disposed at once; a Bitmap built from a file
        // keeps that file locked while it lives.
        this.oBitmap = new Bitmap(loaded);
        loaded.Dispose();
      }
      if (this.oBitmap != null)
      {
        Size size = new Size();
        size.Height = this.oBitmap.Height;
        // CB_fix is a width factor in thousandths: 1000 keeps the width, 1250 turns a
        // 400-pixel-wide image into 500 pixels; the height is unchanged.
        size.Width = this.oBitmap.Width * DeviceToolkit.ToInt(this.CB_fix.Text) / 1000;
        Bitmap scaled = new Bitmap(this.oBitmap, size);
        // The setting picks the target size: 1 stretches to exactly 320x32, 2 fits the width to
        // 320 keeping the aspect ratio, 3 fits the height to 32 keeping it, anything else keeps
        // the scaled size. For a 640x128 image, 2 gives 320x64 and 3 gives 160x32.
        if (this.CB_ImageSetting01.SelectedIndex == 1)
        {
          size.Height = 32;
          size.Width = 320;
        }
        else if (this.CB_ImageSetting01.SelectedIndex == 2)
        {
          size.Height = (int) (scaled.Height / (scaled.Width / 320.0));
          size.Width = 320;
        }
        else if (this.CB_ImageSetting01.SelectedIndex == 3)
        {
          size.Height = 32;
          size.Width = (int) (scaled.Width / (scaled.Height / 32.0));
        }
        else
        {
          size.Height = scaled.Height;
          size.Width = scaled.Width;
        }
        Bitmap sized = new Bitmap(scaled, size);
        scaled.Dispose();
        // Locking as 24bpp gives bytes in blue, green, red order with rows Stride bytes apart,
        // which can exceed three times the width because of row padding.
        BitmapData bitmapData = sized.LockBits(new Rectangle(0, 0, sized.Width, sized.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
        this.WBitmap = sized.Width;
        this.HBitmap = sized.Height;
        int stride = bitmapData.Stride;
        // Rows are stored max(width, 320) wide and the buffer is never smaller than 10240 bytes,
        // one 320x32 window, so a narrow or short image still covers a full window. A 160x32 image
        // gets 320*32 = 10240 bytes.
        this.GrayImage = new byte[Math.Max(Math.Max(this.WBitmap, 320) * this.HBitmap, 10240)];
        this.BWImage = new byte[this.GrayImage.Length];
        byte[] pixels = new byte[this.HBitmap * stride];
        Marshal.Copy(bitmapData.Scan0, pixels, 0, pixels.Length);
        int topOffset = 0;
        int leftOffset = 0;
        // An image a full 32 rows high but narrower, or a full 320 wide but shorter, is centred on
        // white: 160x32 gets a left offset of 80, 320x20 a top offset of 6. In other cases the
        // area outside the image keeps the zero the new array starts with.
        if (size.Height == 32 && size.Width < 320 || size.Height < 32 && size.Width == 320)
        {
          for (int index = 0; index < this.GrayImage.Length; ++index)
            this.GrayImage[index] = byte.MaxValue;
          if (size.Width == 320)
            topOffset = (32 - size.Height) / 2;
          else
            leftOffset = (320 - size.Width) / 2;
        }
        int rowWidth = this.WBitmap >= 320 ? this.WBitmap : 320;
        for (int row = 0; row < this.HBitmap; ++row)
        {
          // Each source row restarts at row*stride, so padding at the end of the previous row is
          // skipped.
          int source = row * stride;
          int target = (topOffset + row) * rowWidth + leftOffset;
          for (int column = 0; column < this.WBitmap; ++column)
          {
            // Luma with weights 0.299, 0.587 and 0.114; they add to 1, so the result stays within
            // 0 to 255.
            this.GrayImage[target] = (byte) (pixels[source + 2] * 0.299 + pixels[source + 1] * 0.587 + pixels[source] * 0.114);
            source += 3;
            ++target;
          }
        }
        sized.UnlockBits(bitmapData);
        this.hScrollBar1.Value = this.vScrollBar1.Value = 0;
        // The ranges let a larger image be panned so that a 320x32 part of it is shown; an image
        // within those limits gets no range.
        this.hScrollBar1.Maximum = sized.Width > 320 ? sized.Width - 320 : 0;
        this.vScrollBar1.Maximum = sized.Height > 32 ? sized.Height - 32 : 0;
        sized.Dispose();
        // Called with nulls only to rebuild BWImage and the preview from the new GrayImage.
        this.TB_ImageThreshold_Scroll(null, null);
      }
    }

    /// <summary>
    /// Thresholds every gray byte: above the track bar value becomes 255, otherwise 0, so with 128
    /// a gray of 128 turns 0 and 129 turns 255. The new BWImage is then shown through
    /// ScrollBar_Scroll.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void TB_ImageThreshold_Scroll(object sender, EventArgs e)
    {
      if (this.GrayImage == null)
        return;
      int threshold = this.TB_ImageThreshold.Value;
      for (int index = 0; index < this.GrayImage.Length; ++index)
        this.BWImage[index] = this.GrayImage[index] > threshold ? byte.MaxValue : (byte) 0;
      this.ScrollBar_Scroll(null, null);
    }

    /// <summary>
    /// Copies the 320-wide window at the scroll position from BWImage into BWShow and writes BWShow
    /// into the 8-bit indexed bitmap pic. A BWImage byte equal to inkValue becomes index 0 and
    /// anything else 255, so checking CK_ImageReverse swaps the roles of black and white without
    /// touching BWImage. Index 0 is what GetBW2 packs as a set bit.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
    {
      int left = this.hScrollBar1.Value;
      int top = this.vScrollBar1.Value;
      BitmapData bitmapData = this.pic.LockBits(new Rectangle(0, 0, this.pic.Width, this.pic.Height), ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
      int inkValue = this.CK_ImageReverse.Checked ? 255 : 0;
      // Pre-filling with 255 leaves any part of the window the image does not reach as background.
      for (int index = 0; index < this.BWShow.Length; ++index)
        this.BWShow[index] = byte.MaxValue;
      int rowWidth = this.WBitmap >= 320 ? this.WBitmap : 320;
      int right = left + 320;
      int target = 0;
      // An image fitted to the width and shorter than 32 rows was centred down by a top offset
      // into the white-filled buffer, so its rows reach down to row 32.
      int bottom = this.WBitmap == 320 && this.HBitmap < 32 ? 32 : this.HBitmap;
      for (int row = top; row < bottom; ++row)
      {
        int rowStart = row * rowWidth;
        // The target bound stops the copy once BWShow is full, so rows below what it holds are not
        // read.
        for (int column = left; column < right && target < this.BWShow.Length; ++column, ++target)
          this.BWShow[target] = this.BWImage[rowStart + column] == inkValue ? (byte) 0 : byte.MaxValue;
      }
      Marshal.Copy(this.BWShow, 0, bitmapData.Scan0, this.BWShow.Length);
      this.pic.UnlockBits(bitmapData);
      this.PB_Graphic.Image = this.pic;
      GC.Collect();
    }

    /// <summary>
    /// Packs the 320x32 window in BWShow into BWcode column by column: column c fills bytes 4c to
    /// 4c+3, starting at the bottom row (offset 9920 = 31*320) in bit 7 and moving up, so rows 31
    /// to 24 land in byte 4c bits 7 to 0 and row 0 in bit 0 of byte 4c+3. A BWShow byte of 0 sets
    /// the bit.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void GetBW2()
    {
      byte[] maskTable = new byte[8] { 1, 2, 4, 8, 16, 32, 64, 128 };
      int lineWidth = 320;
      int lastLineStart = 9920;
      // Cleared first because bits are only ever OR-ed in.
      for (int index = 0; index < this.BWcode.Length; ++index)
        this.BWcode[index] = 0;
      // bit and codeIndex carry over between columns: a column ends with bit at -1 after its 32nd
      // pixel, so the next column's first pixel starts a new byte. After column 319, codeIndex
      // reaches 1280 before pixel 10240 would be read, which ends both loops.
      for (int column = 0, codeIndex = 0, bit = 7; codeIndex < 1280; ++column)
      {
        for (int pixel = lastLineStart + column; pixel >= 0; pixel -= lineWidth, --bit)
        {
          if (bit < 0)
          {
            bit = 7;
            ++codeIndex;
            if (codeIndex == 1280)
              break;
          }
          if (this.BWShow[pixel] == 0)
            this.BWcode[codeIndex] |= maskTable[bit];
        }
      }
    }

    /// <summary>
    /// Reverse of GetBW2 with the same bit layout: the first 1280 bytes of BWin are unpacked into
    /// the 320x32 BWShow window, a set bit becoming index 0 and a clear one 255, and the result is
    /// written into pic and shown. BWin must hold at least 1280 bytes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetBW2(byte[] BWin)
    {
      byte[] maskTable = new byte[8] { 1, 2, 4, 8, 16, 32, 64, 128 };
      int lineWidth = 320;
      int lastLineStart = 9920;
      BitmapData bitmapData = this.pic.LockBits(new Rectangle(0, 0, this.pic.Width, this.pic.Height), ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
      for (int index = 0; index < this.BWShow.Length; ++index)
        this.BWShow[index] = 0;
      for (int column = 0, codeIndex = 0, bit = 7; codeIndex < 1280; ++column)
      {
        for (int pixel = lastLineStart + column; pixel >= 0; pixel -= lineWidth, --bit)
        {
          if (bit < 0)
          {
            bit = 7;
            ++codeIndex;
            if (codeIndex == 1280)
              break;
          }
          this.BWShow[pixel] = (BWin[codeIndex] & maskTable[bit]) > 0 ? (byte) 0 : byte.MaxValue;
        }
      }
      Marshal.Copy(this.BWShow, 0, bitmapData.Scan0, this.BWShow.Length);
      this.pic.UnlockBits(bitmapData);
      this.PB_Graphic.Image = this.pic;
      GC.Collect();
      // DoEvents lets the preview repaint while a calling read loop keeps going.
      Application.DoEvents();
    }

    /// <summary>
    /// Reprocesses the held image when the size setting changes; passing the combo box as sender
    /// keeps Bt_LoadImage_Click from opening a file dialog.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CB_ImageSetting01_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.CB_ImageSetting01.SelectedIndex <= -1 || this.oBitmap == null)
        return;
      this.Bt_LoadImage_Click(this.CB_ImageSetting01, null);
    }

    /// <summary>
    /// Resets the threshold to half the track bar maximum, 127 for a maximum of 255, and rebuilds
    /// the preview.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Bt_ImageThreshold_Click(object sender, EventArgs e)
    {
      this.TB_ImageThreshold.Value = this.TB_ImageThreshold.Maximum / 2;
      this.TB_ImageThreshold_Scroll(null, null);
    }

    /// <summary>
    /// Reversal is applied only when the window is drawn, so a redraw is enough.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CK_ImageReverse_CheckedChanged(object sender, EventArgs e)
    {
      this.ScrollBar_Scroll(null, null);
    }

    /// <summary>
    /// Sends the window now in the preview: a model-dependent header, the 1280 packed bytes, then a
    /// closing command.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Bt_ShowImage_Click(object sender, EventArgs e)
    {
      this.AllEnabled(false);
      CSerial serial = new CSerial();
      try
      {
        try
        {
          this.GetBW2();
          // The port name is the text before the first space, so "COM3 - x" opens COM3; a text
          // with no space makes Substring throw, which the catch below reports.
          string port = this.COMselect_CB.Text.Substring(0, this.COMselect_CB.Text.IndexOf(' '));
          if (!serial.Open(port, DeviceToolkit.ToInt(this.Baudselect_CB.Text)))
            return;
          serial.ClearComPortBuff();
          if (this.Model_CB.SelectedItem.ToString() == StringTable.Get(190))
            serial.SendData(DeviceToolkit.ToByteArray(StringTable.Get(26276)), false);
          else
            serial.SendData(DeviceToolkit.ToByteArray(StringTable.Get(26288)), false);
          // Five 256-byte chunks, each followed by a 10 ms pause, cover the 1280 bytes.
          for (int offset = 0; offset < 1280; offset += 256)
          {
            serial.ComPortWrite(this.BWcode, offset, 256);
            Thread.Sleep(10);
          }
          serial.SendData(DeviceToolkit.ToByteArray(StringTable.Get(26308)), false);
          serial.Close();
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message);
        }
      }
      finally
      {
        // Closing here releases the port on the early return and after an exception as well.
        serial.Close();
        this.AllEnabled(true);
      }
    }

    /// <summary>
    /// Asks the unit to show stored logo number comboBox8 index plus one (index 0 sends 1), placed
    /// in byte 4 of the command, then reads one reply byte. The controls are re-enabled in the
    /// finally block.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void button12_Click(object sender, EventArgs e)
    {
      CSerial serial = new CSerial();
      try
      {
        try
        {
          if (this.comboBox8.SelectedIndex > -1)
          {
            byte[] showMsgLogNo = CMD.ShowMsgLogNo;
            showMsgLogNo[4] = (byte) (this.comboBox8.SelectedIndex + 1);
            string port = this.COMselect_CB.Text.Substring(0, this.COMselect_CB.Text.IndexOf(' '));
            if (!serial.Open(port, DeviceToolkit.ToInt(this.Baudselect_CB.Text)))
              return;
            serial.ClearComPortBuff();
            serial.SendData(showMsgLogNo, false);
            serial.ReadByte(1, 800, 0);
            serial.Close();
          }
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message);
        }
      }
      finally
      {
        serial.Close();
        this.AllEnabled(true);
      }
    }

    /// <summary>
    /// Reads logos from the unit: for each entry counted in comboBox8 it requests that logo number,
    /// and a full 1280-byte answer is drawn with SetBW2 and saved as the next free numbered file
    /// through Bt_Gadd_Click.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Bt_GRead_Click(object sender, EventArgs e)
    {
      if (!Directory.Exists(StringTable.Get(1960)))
        Directory.CreateDirectory(StringTable.Get(1960));
      byte[] getMsgLogoData = CMD.GetMsgLogoData;
      CSerial csSerial = new CSerial();
      string port = this.COMselect_CB.Text.Substring(0, this.COMselect_CB.Text.IndexOf(' '));
      if (!csSerial.Open(port, DeviceToolkit.ToInt(this.Baudselect_CB.Text)))
        return;
      csSerial.ClearComPortBuff();
      for (int index = 0; index < this.comboBox8.Items.Count; ++index)
      {
        getMsgLogoData[4] = (byte) (index + 1);
        csSerial.SendData(getMsgLogoData, false);
        DeviceToolkit.Sleep_ms(100);
        byte[] buffer;
        // After the 100 ms pause, more than one waiting byte is taken as image data; otherwise a
        // single byte is read off and the remaining count is shown.
        if (csSerial.BytesToRead > 1)
        {
          buffer = csSerial.ReadByte(1280, 10000, 0);
          // The byte after the 1280 data bytes is read off so the next request starts with an
          // empty buffer.
          csSerial.ReadByte(1, 800, 0);
          if (buffer.Length == 1280)
          {
            this.SetBW2(buffer);
            Application.DoEvents();
            this.Bt_Gadd_Click(null, null);
          }
        }
        else
        {
          buffer = csSerial.ReadByte(1, 800, 0);
          MessageBox.Show(csSerial.BytesToRead.ToString());
        }
      }
      csSerial.Close();
    }

    /// <summary>
    /// Saves pic as a BMP under the first free slot in gbNo, naming it with the slot number padded
    /// to three digits (slot index 4 gives 005), marks the slot used and lists the name. With every
    /// slot taken nothing is saved.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Bt_Gadd_Click(object sender, EventArgs e)
    {
      if (this.pic != null)
      {
        if (!Directory.Exists(StringTable.Get(1960)))
          Directory.CreateDirectory(StringTable.Get(1960));
        for (int index = 0; index < this.gbNo.Length; ++index)
        {
          if (!this.gbNo[index])
          {
            string filename = StringTable.Get(26316) + (index + 1).ToString().PadLeft(3, '0');
            this.pic.Save(StringTable.Get(26336) + filename + StringTable.Get(2050), ImageFormat.Bmp);
            this.gbNo[index] = true;
            this.LxB_G.Items.Add(filename);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Deletes the selected entry's file, frees its slot and removes it from the list; with nothing
    /// selected it returns at once.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Bt_GDelete_Click(object sender, EventArgs e)
    {
      if (this.LxB_G.Items.Count <= 0 || this.LxB_G.SelectedIndex <= -1)
        return;
      string str = Application.StartupPath + StringTable.Get(26372);
      File.Delete(str + this.LxB_G.SelectedItem.ToString());
      // Frees the slot whose number the name carries, as Bt_Gadd_Click named it; the list
      // position is not the slot once an earlier entry has been deleted.
      for (int index = 0; index < this.gbNo.Length; ++index)
      {
        if (this.LxB_G.SelectedItem.ToString() == StringTable.Get(26316) + (index + 1).ToString().PadLeft(3, '0'))
          this.gbNo[index] = false;
      }
      this.LxB_G.Items.Remove(this.LxB_G.SelectedItem);
    }

    /// <summary>
    /// The count is read once because each delete shrinks the list; selecting index 0 every time
    /// removes the entries front to back.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Bt_GClear_Click(object sender, EventArgs e)
    {
      int count = this.LxB_G.Items.Count;
      for (int index = 0; index < count; ++index)
      {
        this.LxB_G.SelectedIndex = 0;
        this.Bt_GDelete_Click(null, null);
      }
    }

    /// <summary>
    /// Uploads every listed logo with a restart after checking the address range, then, for models
    /// other than the one matching StringTable entry 190, calls Get_Bt_Click after a one-second
    /// pause.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Bt_GDown_Click(object sender, EventArgs e)
    {
      if (this.LxB_G.Items.Count <= 0)
        return;
      // Start and end must both be from 1 to 127; a start of 0 or 128, or an end of 0 or 128,
      // shows the error instead.
      if (!(DeviceToolkit.ToInt(this.Graphic_Start_addr.Text) < 128 && DeviceToolkit.ToInt(this.Graphic_Start_addr.Text) >= 1 && DeviceToolkit.ToInt(this.Graphic_end_addr.Text) < 128) || DeviceToolkit.ToInt(this.Graphic_end_addr.Text) < 1)
      {
        MessageBox.Show(StringTable.Get(26410));
      }
      else
      {
        this.AllEnabled(false);
        CSerial csSerial = new CSerial();
        try
        {
          try
          {
            string port = this.COMselect_CB.Text.Substring(0, this.COMselect_CB.Text.IndexOf(' '));
            if (!csSerial.Open(port, DeviceToolkit.ToInt(this.Baudselect_CB.Text)))
              return;
            csSerial.ClearComPortBuff();
            if (!this.LogoDown(csSerial, true))
              throw new Exception(StringTable.Get(1914));
            csSerial.Close();
            DeviceToolkit.Sleep_ms(1000);
            if (this.Model_CB.SelectedItem.ToString() != StringTable.Get(190))
              this.Get_Bt_Click(null, null);
          }
          catch (Exception ex)
          {
            MessageBox.Show(ex.Message);
          }
        }
        finally
        {
          csSerial.Close();
          this.AllEnabled(true);
        }
      }
    }

    /// <summary>
    /// Sends each listed logo file that exists, then the display settings, in one of two protocols
    /// chosen by model. Each file goes through Bt_LoadImage_Click with the current size, threshold
    /// and reverse settings and the scroll reset to the top left, then GetBW2, so what is sent
    /// depends on those controls as well as the saved BMP. Any exception gives false, and the
    /// progress bar is hidden either way.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool LogoDown(CSerial serial, bool bRestart = false)
    {
      try
      {
        if (this.Model_CB.SelectedItem.ToString() == StringTable.Get(190))
        {
          this.logo_progressBar.Visible = true;
          serial.ClearComPortBuff();
          // The result of this start command is ignored; only the later settings commands abort on
          // a reply other than 170.
          serial.Check_return(DeviceToolkit.ToByteArray(StringTable.Get(26510)), 170, 1);
          DeviceToolkit.Sleep_ms(6000);
          serial.ReadByte(1, 800, 0);
          this.logo_progressBar.Maximum = this.LxB_G.Items.Count;
          int itemIndex = 0;
          int logoNumber = 0;
          while (itemIndex < this.LxB_G.Items.Count)
          {
            this.logo_progressBar.Value = itemIndex;
            // Selecting the item is how its name is read through SelectedItem below, and it shows
            // progress in the list.
            this.LxB_G.SelectedIndex = itemIndex;
            Application.DoEvents();
            string path = StringTable.Get(26336) + this.LxB_G.SelectedItem.ToString() + StringTable.Get(2050);
            if (File.Exists(path))
            {
              Bitmap bitmap = new Bitmap(path);
              this.oBitmap = new Bitmap(bitmap);
              bitmap.Dispose();
              this.Bt_LoadImage_Click(null, null);
              this.GetBW2();
              byte[] numberData = new byte[1];
              // logoNumber counts only files that exist, so the numbers sent stay contiguous: with
              // items A (missing), B and C, B is sent as 1 and C as 2.
              numberData[0] = (byte) (logoNumber + 1);
              serial.SendData(numberData, false);
              for (int offset = 0; offset < 1280; offset += 256)
              {
                serial.ComPortWrite(this.BWcode, offset, 256);
                Thread.Sleep(10);
                serial.ReadByte(1, 800, 0);
              }
              ++logoNumber;
            }
            ++itemIndex;
          }
          serial.Check_return(DeviceToolkit.ToByteArray(StringTable.Get(26522)), 170, 1);
          byte[] setMsgLogo = CMD.SetMsgLogo;
          // Byte 4 carries the CK_IScroll03 state as 1 or 0, bytes 5 and 6 the user's 1-based
          // start and end minus one, so 1 to 3 is sent as 0 to 2.
          setMsgLogo[4] = (byte) (this.CK_IScroll03.Checked ? 1 : 0);
          setMsgLogo[5] = (byte) (DeviceToolkit.ToInt(this.Graphic_Start_addr.Text) - 1);
          setMsgLogo[6] = (byte) (DeviceToolkit.ToInt(this.Graphic_end_addr.Text) - 1);
          if (!serial.Check_return(setMsgLogo, 170, 1))
            throw new Exception(StringTable.Get(1914));
          byte[] setMsgLogoSec = CMD.SetMsgLogoSec;
          // In the default unchecked context the cast keeps only the low 8 bits, so 300 would be
          // sent as 44.
          setMsgLogoSec[4] = (byte) DeviceToolkit.ToInt(this.TX_Gsec.Text);
          if (!serial.Check_return(setMsgLogoSec, 170, 1))
            throw new Exception(StringTable.Get(1914));
          if (bRestart)
            serial.SendData(CMD.ReStart, false);
        }
        else
        {
          byte[] setLogo = CMD.SetLogo;
          byte[] setMsgLogo = CMD.SetMsgLogo;
          byte[] setMsgLogoSec = CMD.SetMsgLogoSec;
          setMsgLogoSec[4] = (byte) DeviceToolkit.ToInt(this.TX_Gsec.Text);
          byte[] setMsgType = CMD.SetMsgType;
          setMsgType[4] = (byte) (this.CK_MsgLogo.Checked ? 1 : 0);
          int itemIndex = 0;
          int logoNumber = 0;
          while (itemIndex < this.LxB_G.Items.Count)
          {
            this.LxB_G.SelectedIndex = itemIndex;
            Application.DoEvents();
            string path = StringTable.Get(26336) + this.LxB_G.SelectedItem.ToString() + StringTable.Get(2050);
            if (File.Exists(path))
            {
              Bitmap bitmap = new Bitmap(path);
              this.oBitmap = new Bitmap(bitmap);
              bitmap.Dispose();
              this.Bt_LoadImage_Click(null, null);
              this.GetBW2();
              // Byte 4 of SetLogo numbers the logo that follows; byte 6 of the settings command
              // ends up holding the last number sent, so three existing files leave it at 3.
              setMsgLogo[6] = setLogo[4] = (byte) (logoNumber + 1);
              serial.SendData(setLogo, false);
              // A reply byte is read after the header and after each 256-byte chunk.
              serial.ReadByte(1, 800, 0);
              for (int offset = 0; offset < 1280; offset += 256)
              {
                serial.ComPortWrite(this.BWcode, offset, 256);
                Thread.Sleep(10);
                serial.ReadByte(1, 800, 0);
              }
              ++logoNumber;
            }
            ++itemIndex;
          }
          if (!serial.Check_return(setMsgLogo, 170, 1))
            throw new Exception(StringTable.Get(1914));
          if (!serial.Check_return(setMsgLogoSec, 170, 1))
            throw new Exception(StringTable.Get(1914));
          if (!serial.Check_return(setMsgType, 170, 1))
            throw new Exception(StringTable.Get(1914));
          if (bRestart)
            serial.SendData(CMD.ReStart, false);
        }
        return true;
      }
      catch
      {
        return false;
      }
      finally
      {
        this.logo_progressBar.Visible = false;
      }
    }

    /// <summary>
    /// Joins the five identity fields with a separator, an unchecked box giving an empty field, and
    /// passes them to Down_advSet; the error message appears only when sending fails and RDmode is
    /// set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void button2_Click(object sender, EventArgs e)
    {
      TextBox[] textBoxArray = new TextBox[5]
      {
        this.textBox01,
        this.textBox02,
        this.textBox03,
        this.textBox05,
        this.textBox08
      };
      CheckBox[] checkBoxArray = new CheckBox[5]
      {
        this.checkBox01,
        this.checkBox02,
        this.checkBox03,
        this.checkBox05,
        this.checkBox08
      };
      this.AllEnabled(false);
      string settings = string.Empty;
      // Only the last four characters are sent for the first two fields; a shorter text is sent
      // whole.
      settings = settings + (this.checkBox01.Checked ? this.textBox01.Text.Substring(Math.Max(0, this.textBox01.Text.Length - 4)) : "") + StringTable.Get(26530);
      settings = settings + (this.checkBox02.Checked ? this.textBox02.Text.Substring(Math.Max(0, this.textBox02.Text.Length - 4)) : "") + StringTable.Get(26530);
      // Fields 2 to 4 are sent as typed; since a separator follows the fifth field as well, the
      // split in Down_advSet gives six parts.
      for (int index = 2; index < checkBoxArray.Length; ++index)
      {
        if (checkBoxArray[index].Checked)
          settings += textBoxArray[index].Text;
        settings += StringTable.Get(26530);
      }
      if (!this.Down_advSet(settings) && this.RDmode)
        MessageBox.Show(StringTable.Get(26540));
      this.AllEnabled(true);
    }

    /// <summary>
    /// Fills the identity fields with defaults: textBox03 gets a suffix chosen by whether the model
    /// name contains StringTable entry 22286, and textBox05 gets the model name itself.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void button6_Click(object sender, EventArgs e)
    {
      string str = this.Model_CB.SelectedItem.ToString();
      this.textBox01.Text = StringTable.Get(22246);
      this.textBox02.Text = StringTable.Get(26608);
      this.textBox03.Text = StringTable.Get(26628) + (str.Contains(StringTable.Get(22286)) ? StringTable.Get(26662) : StringTable.Get(26652));
      this.textBox05.Text = str;
      this.textBox08.Text = StringTable.Get(26672);
    }

    /// <summary>
    /// Sends the fields from sSeting in order: parts 0 to 3 go with SetVID, SetPID, Setdescription
    /// and SetDeviceName, each only when non-empty, while part 4 always goes with a serial command,
    /// even when empty. Each field is command, ASCII text, terminator, then one reply byte that
    /// must be 170. Fewer than five parts, a failed open or any exception gives false; the port is
    /// closed in every case.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool Down_advSet(string sSeting)
    {
      byte[][] setCMD = new byte[4][]
      {
        CMD.SetVID,
        CMD.SetPID,
        CMD.Setdescription,
        CMD.SetDeviceName
      };
      CSerial serial = new CSerial();
      string str = this.Model_CB.SelectedItem.ToString();
      try
      {
        try
        {
          string[] separator = new string[1] { StringTable.Get(26530) };
          string[] ssplit = sSeting.Split(separator, StringSplitOptions.None);
          string port = this.COMselect_CB.Text.Substring(0, this.COMselect_CB.Text.IndexOf(' '));
          if (!serial.Open(port, DeviceToolkit.ToInt(this.Baudselect_CB.Text)))
            return false;
          serial.ClearComPortBuff();
          if (ssplit[0].Length > 0)
          {
            serial.SendData(setCMD[0], false);
            // Encoding.ASCII turns each character outside ASCII into '?'.
            byte[] bytes = Encoding.ASCII.GetBytes(ssplit[0]);
            serial.SendData(bytes, false);
            serial.SendData(DeviceToolkit.ToByteArray(StringTable.Get(2264)), false);
            serial.CheckComPortBuffSize(1, 1000);
            if (serial.ReadByte(1, 800, 0)[0] != 170)
              throw new Exception(StringTable.Get(1914));
          }
          if (ssplit[1].Length > 0)
          {
            serial.SendData(setCMD[1], false);
            byte[] bytes = Encoding.ASCII.GetBytes(ssplit[1]);
            serial.SendData(bytes, false);
            serial.SendData(DeviceToolkit.ToByteArray(StringTable.Get(2264)), false);
            serial.CheckComPortBuffSize(1, 1000);
            if (serial.ReadByte(1, 800, 0)[0] != 170)
              throw new Exception(StringTable.Get(1914));
          }
          for (int index = 2; index < setCMD.Length; ++index)
          {
            if (ssplit[index].Length > 0)
            {
              serial.SendData(setCMD[index], false);
              serial.SendData(Encoding.ASCII.GetBytes(ssplit[index]), false);
              serial.SendData(DeviceToolkit.ToByteArray(StringTable.Get(2264)), false);
              serial.CheckComPortBuffSize(1, 1000);
              if (serial.ReadByte(1, 800, 0)[0] != 170)
                throw new Exception(StringTable.Get(1914));
            }
          }
          // The two models matching StringTable entries 278 and 292 take the _R variants of the
          // serial and restart commands.
          if (str == StringTable.Get(278) || str == StringTable.Get(292))
            serial.SendData(CMD.SetSerial_R, false);
          else
            serial.SendData(CMD.SetSerial, false);
          serial.SendData(Encoding.ASCII.GetBytes(ssplit[4]), false);
          serial.SendData(DeviceToolkit.ToByteArray(StringTable.Get(2264)), false);
          serial.CheckComPortBuffSize(1, 1000);
          if (serial.ReadByte(1, 800, 0)[0] != 170)
            throw new Exception(StringTable.Get(1914));
          serial.SendData(DeviceToolkit.ToByteArray(StringTable.Get(24574)), false);
          if (str == StringTable.Get(278) || str == StringTable.Get(292))
            serial.SendData(CMD.ReStart_R, false);
          else
            serial.SendData(CMD.ReStart, false);
        }
        catch
        {
          return false;
        }
      }
      finally
      {
        serial.Close();
      }
      return true;
    }
  }
}
