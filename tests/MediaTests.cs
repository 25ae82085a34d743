using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Display;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace VFD_Setup.Tests
{
    /// <summary>
    /// The media tab of model UD205-FD209-F60A-N30D (J18-J20) through Form1: a settings file
    /// dropped on the form selects the model and starts the tab (its empty VFD_TPList block), then
    /// pictures and videos are added, durations set and the playlist downloaded to the display
    /// stand-in. The program keeps media files, device.xml and ffmpeg.exe in its StartupPath (the
    /// test host's folder here); each test removes what it put there.
    /// </summary>
    public class MediaTests
    {
        const string Settings = "0,UD205-FD209-F60A-N30D,1,0,1,1,0,1,1,0\"\"Line one\"\"Line two<bk>"
            + "9600^*!!*^19200<#>ANSI<#>USA^*!!*^GERMAN<#>437^*!!*^850<#>FLP1<#>Off^*!!*^On<bk>VFD_TPList";
        static readonly string NL = Environment.NewLine;

        [Fact]
        public void AddingAPictureSavesItBesideTheProgramAndListsIt()
        {
            using (MediaTab t = new MediaTab())
            {
                t.Add(t.Picture("vfdpic", 320, 240));
                string saved = Path.Combine(Application.StartupPath, "vfdpic.bmp");
                long size = new FileInfo(saved).Length;
                Assert.Equal(new[] { new[] { "1", "vfdpic.bmp", "3", size.ToString(), "未下载" } }, t.Rows());
                using (Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(saved))))
                {
                    Assert.Equal(ImageFormat.Jpeg.Guid, img.RawFormat.Guid);
                    Assert.Equal(new Size(1280, 480), img.Size);
                }
                string entry = "1->-vfdpic.bmp->-3->-" + size + NL;
                Assert.Equal(entry, File.ReadAllText(Path.Combine(Application.StartupPath, "device.xml")));
                Assert.Equal(entry, Properties.Settings.Default.playList);
                Assert.Empty(t.Dialogs.Messages);
            }
        }

        [Fact]
        public void AddingAVideoConvertsItWithFfmpeg()
        {
            using (MediaTab t = new MediaTab())
            {
                t.Add(t.Video("vfdvid"));
                FileInfo saved = new FileInfo(Path.Combine(Application.StartupPath, "vfdvid.mp4"));
                Assert.Equal(new[] { new[] { "1", "vfdvid.mp4", "2", saved.Length.ToString(), "未下载" } }, t.Rows());
                Assert.Equal("ftyp", Encoding.ASCII.GetString(File.ReadAllBytes(saved.FullName), 4, 4));
                Assert.Contains("Video: h264", Run("ffmpeg", "-hide_banner -i \"" + saved.FullName + "\""));
                Assert.Empty(t.Dialogs.Messages);
            }
        }

        [Fact]
        public void DurationTypedForAPictureReachesTheListAndThePlaylistFile()
        {
            using (MediaTab t = new MediaTab())
            {
                t.Add(t.Picture("vfdpic", 320, 240));
                TextBox box = t.Duration(0, "12");
                Ui.Raise(box, "OnKeyPress", new KeyPressEventArgs('\r'));
                Assert.Equal("12", t.Rows()[0][2]);
                box = t.Duration(0, "0");
                Ui.Raise(box, "OnKeyUp", new KeyEventArgs(Keys.D0));
                Assert.Equal("3", box.Text);
                box.Text = "7";
                Ui.Raise(box, "OnLostFocus");
                Assert.Equal("7", t.Rows()[0][2]);
                Assert.StartsWith("1->-vfdpic.bmp->-7->-", File.ReadAllText(Path.Combine(Application.StartupPath, "device.xml")));
            }
        }

        [Fact]
        public void PlaylistFileBringsTheListBackWhenTheTabStartsAgain()
        {
            using (MediaTab t = new MediaTab())
            {
                t.Add(t.Picture("vfdpic", 320, 240));
                string[] row = t.Rows()[0];
                using (Form1 f = new Form1(""))
                using (new Dialogs(f))
                {
                    Ui.Drop(f, t.SettingsFile);
                    ListViewItem item = Ui.Find<ListView>(f, "mediaList").Items.Cast<ListViewItem>().Single();
                    Assert.Equal(row.Take(4).Concat(new[] { "OK" }), item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                    Assert.Equal("1->-vfdpic.bmp->-3->-" + row[3] + NL, Properties.Settings.Default.playList);
                }
            }
        }

        [Fact]
        public void DownloadWritesMediaAndPlaylistToTheDisplayAndReadsThemBack()
        {
            using (DisplayStandIn dev = new DisplayStandIn("n30d") { Quiet = true })
            {
                // After IAP the program looks for a port whose USB id holds "VFD".
                dev.StartSerial("COM7", Directory.GetCurrentDirectory(), new SerialOptions { Vid = "VFD0" });
                using (MediaTab t = new MediaTab())
                {
                    t.Add(t.Video("vfdvid"));
                    t.Add(t.Picture("vfdpic", 320, 240));
                    Ui.Raise(t.Duration(1, "5"), "OnKeyPress", new KeyPressEventArgs('\r'));
                    Ui.Click(t.Form, "Bt_mediaDwnBtn");
                    BackgroundWorker worker = Ui.Find<BackgroundWorker>(t.Form, "mediaDownload_bgWorker");
                    for (DateTime end = DateTime.Now.AddSeconds(30); worker.IsBusy && DateTime.Now < end; Thread.Sleep(10))
                        Application.DoEvents();
                    Assert.False(worker.IsBusy);

                    string[][] rows = t.Rows();
                    lock (dev.Sync)
                    {
                        foreach (string name in new[] { "vfdvid.mp4", "vfdpic.bmp" })
                        {
                            byte[] data = File.ReadAllBytes(Path.Combine(Application.StartupPath, name));
                            MediaFile kept = dev.State.Files["A:\\" + name];
                            Assert.Equal(data, kept.Data);
                            Assert.Equal(BitConverter.GetBytes(global::Display.Crc32.Compute(data)).Reverse(), kept.Crc);
                        }
                        Assert.Equal("Index,FileName,Duration,Volume,Size" + NL
                            + "1.TEMPLATE,\"vfdvid.mp4\",2,100," + rows[0][3] + NL
                            + "2.TEMPLATE,\"vfdpic.bmp\",5,100," + rows[1][3] + NL,
                            Encoding.UTF8.GetString(dev.State.Files[DisplayStandIn.PlayListFile].Data));
                    }
                    Assert.Equal(new[] { "已下载", "已下载" }, rows.Select(r => r[4]));
                    Assert.Equal("All media are on the display.", Ui.Find<Label>(t.Form, "LB_mediaNeedUpdateCount").Text);
                    Assert.Equal(new[] { "Media download complete." }, t.Dialogs.Messages);
                }
            }
        }

        static string Run(string exe, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                return err;
            }
        }

        /// <summary>
        /// Form1 on the media tab, answering its dialogs as a user would (PictureConfigForm and
        /// VideoConfigForm by their own Convert/Confirm button), and what the test puts beside
        /// the program and in the current directory, and the playlist setting, taken back on
        /// Dispose.
        /// </summary>
        sealed class MediaTab : IDisposable
        {
            public readonly Form1 Form;
            public readonly Dialogs Dialogs;
            public readonly string SettingsFile;
            readonly string dir = Path.Combine(Path.GetTempPath(), "vfdmedia" + Guid.NewGuid().ToString("N"));
            readonly string[] before = Directory.GetFileSystemEntries(Application.StartupPath);
            readonly string playList = Properties.Settings.Default.playList;
            readonly bool hadTemp = Directory.Exists("temp");
            readonly Timer configForms = new Timer { Interval = 50 };

            public MediaTab()
            {
                Directory.CreateDirectory(dir);
                SettingsFile = Path.Combine(dir, "n30d.txt");
                File.WriteAllText(SettingsFile, Settings);
                Form = new Form1("");
                Dialogs = new Dialogs(Form);
                Ui.Drop(Form, SettingsFile);
                Assert.Equal("UD205-FD209-F60A-N30D", Ui.Find<ComboBox>(Form, "Model_CB").SelectedItem);
                Ui.Click(Form, "Bt_tdGraphic");
                DateTime shown = DateTime.MaxValue;
                configForms.Tick += (s, e) =>
                {
                    Form[] open = Application.OpenForms.Cast<Form>().Where(f => f.Visible && (f is PictureConfigForm || f is VideoConfigForm)).ToArray();
                    shown = open.Length == 0 ? DateTime.MaxValue : shown == DateTime.MaxValue ? DateTime.Now : shown;
                    foreach (Form f in open)
                    {
                        if (DateTime.Now - shown > TimeSpan.FromSeconds(30))
                            f.Close(); // a form that never gets ready fails the test instead of hanging it
                        else if (f.Enabled && (f is PictureConfigForm || Field<Label>(f, "videoW_Lb").Text != ""))
                            Field<Button>(f, "conv_Bt").PerformClick();
                    }
                };
                configForms.Start();
            }

            static T Field<T>(Form f, string name) where T : class
            {
                return f.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f) as T;
            }

            public string Picture(string name, int width, int height)
            {
                string path = Path.Combine(dir, name + ".bmp");
                using (Bitmap b = new Bitmap(width, height))
                {
                    using (Graphics g = Graphics.FromImage(b))
                        g.Clear(Color.SteelBlue);
                    b.Save(path, ImageFormat.Bmp);
                }
                return path;
            }

            public string Video(string name)
            {
                string path = Path.Combine(dir, name + ".mp4");
                Run("ffmpeg", "-loglevel error -f lavfi -i testsrc=size=640x480:rate=25 -t 2 \"" + path + "\"");
                string exe = Path.Combine(Application.StartupPath, "ffmpeg.exe");
                if (!File.Exists(exe))
                    File.Copy("ffmpeg.exe", exe);
                return path;
            }

            /// <summary>
            /// Picks a file with the Add button. Mono's file dialog deadlocks when it is closed
            /// while it makes thumbnails of pictures in the folder it shows (StartupPath), so a
            /// test adds its picture last.
            /// </summary>
            public void Add(string path)
            {
                Assert.Empty(Directory.GetFiles(Application.StartupPath, "*.bmp"));
                Dialogs.Files.Enqueue(path);
                Ui.Click(Form, "Bt_mediaAddbtn");
            }

            /// <summary>Selects a row and types a duration into the box.</summary>
            public TextBox Duration(int row, string text)
            {
                Ui.Find<ListView>(Form, "mediaList").Items[row].Selected = true;
                TextBox box = Ui.Find<TextBox>(Form, "TX_duration");
                Assert.True(box.Enabled);
                box.Text = text;
                return box;
            }

            public string[][] Rows()
            {
                return Ui.Find<ListView>(Form, "mediaList").Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
            }

            public void Dispose()
            {
                configForms.Dispose();
                Dialogs.Dispose();
                Form.Dispose();
                Properties.Settings.Default.playList = playList;
                Properties.Settings.Default.Save();
                foreach (string entry in Directory.GetFileSystemEntries(Application.StartupPath).Except(before))
                    File.Delete(entry);
                if (!hadTemp && Directory.Exists("temp"))
                    Directory.Delete("temp");
                Directory.Delete(dir, true);
            }
        }
    }
}
