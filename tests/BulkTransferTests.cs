using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Display;
using Xunit;

namespace VFD_Setup.Tests
{
    /// <summary>
    /// Firmware, font, code-page and logo downloads through Form1's buttons against the display
    /// stand-in on the serial pty. The firmware type and model come from a settings file dropped
    /// on the form, as a user gets them without a Get.
    /// </summary>
    public class BulkTransferTests
    {
        [Fact]
        public void FirmwareUpdateFlashesTheLm730ImageThroughTheBootLoader()
        {
            byte[] image = new byte[131072];
            new Random(7).NextBytes(image);
            Encoding.ASCII.GetBytes("LM730").CopyTo(image, 100);
            Encoding.ASCII.GetBytes("Firmware: V30000").CopyTo(image, 10240);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ISP");
            File.WriteAllBytes(file, image);
            using (DisplayStandIn dev = new DisplayStandIn("cd2000b") { Quiet = true })
            using (Form1 f = Open(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                List<string> progress = Track(f);
                dialogs.Files.Enqueue(file);
                Ui.Click(f, "LoadISP_Bt");
                Assert.Equal(file, Ui.Find<TextBox>(f, "textBox9").Text);
                Ui.Click(f, "DownISP_Bt");
                Assert.Equal(new[] { "請務必先確認ISP選擇正確性! 是否繼續執行下載作業?", "ISP下載完成" }, dialogs.Messages);
                // label10's caption around the percentage is hidden text.
                Assert.Contains(progress, p => p.Contains("100") && p.EndsWith(" 344/344"));
                lock (dev.Sync)
                {
                    // The boot loader takes 10240..0x17FFF, written from the top down.
                    Assert.Equal(image.Take(0x18000).Skip(10240), dev.State.FlashImage(0x18000).Skip(10240));
                    Assert.Equal(new[] { 1, 1, 1 }, new[] { dev.State.BootEntries, dev.State.EraseCount, dev.State.IspEndCount });
                    Assert.False(dev.State.BootMode);
                }

                // An LM730 file without the "Firmware" marker, or an LM930 file of another length,
                // is not flashed (as an empty image) but reported as a failed update.
                const string failed = "ISP更新未完成! ISP與產品不匹配或是已在更新模式下(請Power Off/On)，請更換ISP再重試";
                byte[] lm930 = new byte[65536];
                new Random(8).NextBytes(lm930);
                Encoding.ASCII.GetBytes("_LM930").CopyTo(lm930, 100);
                Encoding.ASCII.GetBytes("Xirmware").CopyTo(image, 10240);
                File.WriteAllBytes(file, image);
                dialogs.Messages.Clear();
                Ui.Click(f, "DownISP_Bt");
                Assert.Equal(new[] { "請務必先確認ISP選擇正確性! 是否繼續執行下載作業?", failed }, dialogs.Messages);
                File.WriteAllBytes(file, lm930);
                dialogs.Messages.Clear();
                Ui.Click(f, "DownISP_Bt");
                Assert.Equal(new[] { "請務必先確認ISP選擇正確性! 是否繼續執行下載作業?", "韌體版本不符合", failed }, dialogs.Messages);
                lock (dev.Sync)
                    Assert.Equal(new[] { 1, 1, 1 }, new[] { dev.State.BootEntries, dev.State.EraseCount, dev.State.IspEndCount });
            }
            File.Delete(file);
        }

        [Fact]
        public void FirmwareUpdateFlashesTheLm293ImageUpToItsLastPage()
        {
            byte[] image = new byte[32768];
            new Random(8).NextBytes(image);
            Encoding.ASCII.GetBytes("LM293").CopyTo(image, 100);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ISP");
            File.WriteAllBytes(file, image);
            using (DisplayStandIn dev = new DisplayStandIn("cd2000b") { Quiet = true })
            using (Form1 f = Open(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                List<string> progress = Track(f);
                Ui.Find<TextBox>(f, "textBox9").Text = file;
                Ui.Click(f, "DownISP_Bt");
                Assert.Equal(new[] { "請務必先確認ISP選擇正確性! 是否繼續執行下載作業?", "ISP下載完成" }, dialogs.Messages);
                Assert.Contains(progress, p => p.Contains("100") && p.EndsWith(" 96/96"));
                lock (dev.Sync)
                {
                    // The boot loader takes 0x2000..0x7FFF, 96 pages written from the bottom up.
                    Assert.Equal(image.Skip(0x2000), dev.State.FlashImage(0x8000).Skip(0x2000));
                    Assert.Equal(new[] { 1, 1, 1 }, new[] { dev.State.BootEntries, dev.State.EraseCount, dev.State.IspEndCount });
                }
            }
            File.Delete(file);
        }

        [Fact]
        public void FontDownloadSendsTheFontToAnLcmOrAnLm930()
        {
            using (DisplayStandIn dev = new DisplayStandIn("type4") { Quiet = true })
            using (Form1 f = Open(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Load(f, "4,LCM960");
                List<string> progress = Track(f);
                Ui.Click(f, "DownFont_Bt");
                Assert.Empty(dialogs.Messages);
                Assert.Contains("Code 100.00%  8192/8192", progress);
                lock (dev.Sync)
                    Assert.True(Resource("LCM_Unicode_16x16_110").SequenceEqual(dev.State.FontImage()));

                FailsOnAuto(f, dev, dialogs, "DownFont_Bt", "Please check file or connection.");
            }

            // On an LM-930 the font comes from the file dialog, which shows when a .bin file sits
            // beside the program; the test's font is put there for the two downloads.
            string file = Path.Combine(Application.StartupPath, "Font_" + Path.GetRandomFileName() + ".bin");
            byte[] font = new byte[0x100000];
            new Random(9).NextBytes(font);
            using (DisplayStandIn dev = new DisplayStandIn("lm930flash") { Quiet = true })
            using (Form1 f = Open(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Load(f, "0,LM-930");
                File.WriteAllBytes(file, font);
                try
                {
                    // A cancelled dialog sends nothing, not even the BIDI table.
                    Ui.Click(f, "DownFont_Bt");
                    lock (dev.Sync)
                        Assert.Empty(dev.State.SpiErased);
                    // A 1 MB font is written as 0x1000 blocks from 0x100000, then the BIDI table.
                    List<string> progress = Track(f);
                    dialogs.Files.Enqueue(file);
                    Ui.Click(f, "DownFont_Bt");
                    Assert.Empty(dialogs.Messages);
                    Assert.Contains("Code 100.00%  4096/4096", progress);
                    lock (dev.Sync)
                    {
                        Assert.Equal(font, Flash(dev, 0x100000, 0x1000));
                        Assert.Equal(Resource("BIDI"), Flash(dev, 0xE0000, 0x100));
                    }
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void CodePageDownloadWritesTheFiveTablesIntoTheLm930Flash()
        {
            using (DisplayStandIn dev = new DisplayStandIn("lm930flash") { Quiet = true })
            using (Form1 f = Open(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Load(f, "0,LM-930");
                List<string> progress = Track(f);
                Ui.Click(f, "DownCW_Bt");
                Assert.Empty(dialogs.Messages);
                Assert.Contains("Code 100% CP128... 848/848", progress);
                lock (dev.Sync)
                {
                    Assert.Equal(Resource("Codepage_107"), Flash(dev, 0x10000, 0x50));
                    Assert.Equal(Resource("CP950"), Flash(dev, 0x30000, 0xC0));
                    Assert.Equal(Resource("CP936"), Flash(dev, 0x3C000, 0xC0));
                    Assert.Equal(Resource("CP949"), Flash(dev, 0x48000, 0xC0));
                    Assert.Equal(Resource("CP932"), Flash(dev, 0x54000, 0xC0));
                }

                FailsOnAuto(f, dev, dialogs, "DownCW_Bt", "Please check file or connection.");
            }
        }

        [Fact]
        public void Lm730CodePageDownloadSendsTheFivePagesItBuilds()
        {
            using (DisplayStandIn dev = new DisplayStandIn("cd2000b") { Quiet = true })
            using (Form1 f = Open(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Load(f, "10,LM730");
                List<string> progress = Track(f);
                Ui.Click(f, "DownCW_Bt");
                Assert.Empty(dialogs.Messages);
                Assert.Contains("Downloading codepage... 100% 88/88", progress);
                lock (dev.Sync)
                {
                    // 5 headers of 32 bytes in the first 2048, then 4096 bytes of glyphs per page.
                    Assert.Equal(2048 + 5 * 4096, dev.State.CharTable("LM730").Length);
                    Assert.Equal(2, dev.Frames("ReStart_R").Count);
                }

                // The lists filled once more still leave one download per click.
                dev.ClearLog();
                Ui.Call(f, "create_LM730CP_CB", Ui.Find<GroupBox>(f, "GB_LM730"));
                Ui.Click(f, "DownCW_Bt");
                lock (dev.Sync)
                    Assert.Equal(2, dev.Frames("ReStart_R").Count);

                FailsOnAuto(f, dev, dialogs, "DownCW_Bt", "Fail to download code page!!");
            }
        }

        [Fact]
        public void DatFontDownloadSendsTheCodePageAndTheFourFonts()
        {
            using (DisplayStandIn dev = new DisplayStandIn("type0") { Quiet = true })
            using (Form1 f = Open(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                List<string> progress = Track(f);
                Ui.Click(f, "button8");
                Assert.Empty(dialogs.Messages);
                Assert.Contains("Font Data Downloading , 100%SHIFT-JIS 830/830", progress);
                lock (dev.Sync)
                {
                    Assert.Equal(Resource("Codepage_107").Take(62 * 256), dev.State.CharTable("BC"));
                    Assert.Equal(Resource("CP950"), dev.State.CharTable("BD F1"));
                    Assert.Equal(Resource("CP936"), dev.State.CharTable("BD F2"));
                    Assert.Equal(Resource("CP949"), dev.State.CharTable("BD F3"));
                    Assert.Equal(Resource("CP932"), dev.State.CharTable("BD F4"));
                }

                FailsOnAuto(f, dev, dialogs, "button8", "Please reset the power or factory reset and try again.");
            }
        }

        [Fact]
        public void LogoDownStoresTheAddedLogoAndShowImageSendsIt()
        {
            using (DisplayStandIn dev = new DisplayStandIn("n30d") { Quiet = true })
            using (Form1 f = Open(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                // The preview before any image is loaded: 320 x 32 black dots, one bit each.
                byte[] logo = Enumerable.Repeat((byte)0xFF, 1280).ToArray();
                Ui.Click(f, "Bt_Gadd");
                Assert.Single(Ui.Find<ListBox>(f, "LxB_G").Items);
                Ui.Find<TextBox>(f, "TX_Gsec").Text = "5";
                Ui.Find<CheckBox>(f, "CK_MsgLogo").Checked = true;
                Ui.Click(f, "Bt_GDown");
                lock (dev.Sync)
                {
                    Assert.Equal(logo, dev.State.Logos[1]);
                    Assert.Equal(new byte[] { 1, 5, 1 }, new[] { dev.State.LogoEnd, dev.State.LogoSeconds, dev.State.MessageType });
                }
                dev.ClearLog();
                Ui.Click(f, "Bt_ShowImage");
                // The frame's header and trailer are hidden text; the 1280 bytes between them arrive.
                Assert.True(dev.WaitFor(d => BitConverter.ToString(d.Log.SelectMany(r => r.Rx).ToArray()).Contains(BitConverter.ToString(logo)), 2000));

                // A black 640x32 logo fitted to the width is 320x16, centred 8 rows down: each
                // column's bytes (rows 31-24, 23-16, 15-8, 7-0) are 00 FF FF 00.
                ListBox list = Ui.Find<ListBox>(f, "LxB_G");
                using (Bitmap wide = new Bitmap(640, 32))
                {
                    using (Graphics g = Graphics.FromImage(wide))
                        g.Clear(Color.Black);
                    wide.Save(Resources2.ResourceKeys.GetString(26336) + list.Items[0] + Resources2.ResourceKeys.GetString(2050), ImageFormat.Bmp);
                }
                // The aspect correction's listed values are hidden text; 1000 keeps the width.
                Ui.Find<ComboBox>(f, "CB_fix").Text = "1000";
                Ui.Find<ComboBox>(f, "CB_ImageSetting01").SelectedIndex = 2;
                Ui.Click(f, "Bt_GDown");
                lock (dev.Sync)
                    Assert.Equal(Enumerable.Repeat(new byte[] { 0, 0xFF, 0xFF, 0 }, 320).SelectMany(b => b), dev.State.Logos[1]);

                // Deleting the first and then the last of three logos frees their two slots, and
                // two adds take them again without touching the logo left in the list.
                Ui.Click(f, "Bt_Gadd");
                Ui.Click(f, "Bt_Gadd");
                string[] names = list.Items.Cast<string>().ToArray();
                list.SelectedIndex = 0;
                Ui.Click(f, "Bt_GDelete");
                list.SelectedIndex = 1;
                Ui.Click(f, "Bt_GDelete");
                Ui.Click(f, "Bt_Gadd");
                Ui.Click(f, "Bt_Gadd");
                Assert.Equal(new[] { names[1], names[0], names[2] }, list.Items.Cast<string>());
            }
        }

        /// <summary>
        /// The port list's "Auto" entry names no port: the download behind the button fails with
        /// its message and sends nothing.
        /// </summary>
        static void FailsOnAuto(Form1 f, DisplayStandIn dev, Dialogs dialogs, string button, string message)
        {
            dev.ClearLog();
            Ui.Find<ComboBox>(f, "COMselect_CB").SelectedItem = "Auto";
            Ui.Click(f, button);
            Assert.Equal(new[] { message }, dialogs.Messages);
            Assert.Empty(dev.Log);
        }

        /// <summary>The stand-in on COM7, which the form lists and picks at start.</summary>
        static Form1 Open(DisplayStandIn dev)
        {
            dev.StartSerial("COM7", Directory.GetCurrentDirectory());
            return new Form1("");
        }

        /// <summary>Drops a settings file on the form: it gives the firmware type and the model.</summary>
        static void Load(Form1 f, string typeAndModel)
        {
            string file = Path.GetTempFileName() + ".txt";
            File.WriteAllText(file, typeAndModel + ",0,0,0,0,0,0,0,0\"\"Line one\"\"Line two<bk>9600<#>2x20<#>USA<#>437<#>EPSON<#>Off");
            Ui.Drop(f, file);
            File.Delete(file);
        }

        /// <summary>label10's texts with the progress bar's value and maximum at each change.</summary>
        static List<string> Track(Form1 f)
        {
            var seen = new List<string>();
            Label label = Ui.Find<Label>(f, "label10");
            ProgressBar bar = Ui.Find<ProgressBar>(f, "FUprogressBar");
            label.TextChanged += (s, e) => seen.Add(label.Text + " " + bar.Value + "/" + bar.Maximum);
            return seen;
        }

        static byte[] Resource(string name)
        {
            using (Stream s = typeof(Form1).Assembly.GetManifestResourceStream("VFD_Setup.Resources." + name + ".bin"))
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }

        static byte[] Flash(DisplayStandIn dev, int address, int pages)
        {
            return Enumerable.Range(0, pages).SelectMany(i => dev.State.SpiFlash.TryGetValue(address + 256 * i, out byte[] p) ? p : new byte[0]).ToArray();
        }
    }
}
