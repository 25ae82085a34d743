/*
 * Tests the media tab through the MediaTab helper, which opens the tab from a settings file and
 * confirms the picture and video configuration forms from a 50 ms Timer. Each test adds files
 * through a queued file dialog and checks three things: the list rows (index, name, duration,
 * size, status), the device.xml playlist in StartupPath and the playList setting. Those two hold
 * one line per row with the fields joined by ->-. The download test also runs a DisplayStandIn on
 * COM7 and compares the files, CRCs and CSV playlist it stored with the files beside the program.
 */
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
        /// <summary>
        /// The second comma field is the model name that the MediaTab constructor expects Model_CB
        /// to select. Entries within one list are split by ^*!!*^, as with 9600 and 19200.
        /// </summary>
        const string Settings = "0,UD205-FD209-F60A-N30D,1,0,1,1,0,1,1,0\"\"Line one\"\"Line two<bk>"
            + "9600^*!!*^19200<#>ANSI<#>USA^*!!*^GERMAN<#>437^*!!*^850<#>FLP1<#>Off^*!!*^On<bk>VFD_TPList";
        /// <summary>
        /// Playlist lines end with Environment.NewLine, so the expected strings are built with it
        /// rather than with a fixed line break.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        [Fact]
        public void AddingAPictureSavesItBesideTheProgramAndListsIt()
        {
            using (MediaTab t = new MediaTab())
            {
                // A 320x240 bitmap is added, and the program stores it beside itself as
                // vfdpic.bmp.
                t.Add(t.Picture("vfdpic", 320, 240));
                string saved = Path.Combine(Application.StartupPath, "vfdpic.bmp");
                long size = new FileInfo(saved).Length;
                // The new row has index 1, duration 3, the stored file's byte size and the
                // starting status text.
                Assert.Equal(new[] { new[] { "1", "vfdpic.bmp", "3", size.ToString(), "未下载" } }, t.Rows());
                using (Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(saved))))
                {
                    // Despite the .bmp name the stored file is JPEG data scaled to 1280x480, so it
                    // is decoded from its bytes rather than by its extension.
                    Assert.Equal(ImageFormat.Jpeg.Guid, img.RawFormat.Guid);
                    Assert.Equal(new Size(1280, 480), img.Size);
                }
                // device.xml and the playList setting hold the same line, for example
                // 1->-vfdpic.bmp->-3->- followed by the size and a new line.
                string entry = "1->-vfdpic.bmp->-3->-" + size + NL;
                Assert.Equal(entry, File.ReadAllText(Path.Combine(Application.StartupPath, "device.xml")));
                Assert.Equal(entry, Properties.Settings.Default.playList);

            }
        }

        [Fact]
        public void AddingAVideoConvertsItWithFfmpeg()
        {
            // The dialog's controls are touched only on its own thread, as a debugger checks.
            using (MediaTab t = new MediaTab { CheckThreads = true })
            {
                // A 2-second test video is added, and the program converts it to vfdvid.mp4 beside
                // itself with a starting duration of 2.
                t.Add(t.Video("vfdvid"));
                FileInfo saved = new FileInfo(Path.Combine(Application.StartupPath, "vfdvid.mp4"));
                Assert.Equal(new[] { new[] { "1", "vfdvid.mp4", "2", saved.Length.ToString(), "未下载" } }, t.Rows());
                // An MP4 file carries the ftyp box type at byte offset 4.
                Assert.Equal("ftyp", Encoding.ASCII.GetString(File.ReadAllBytes(saved.FullName), 4, 4));
                // ffmpeg given only an input prints the stream description on standard error,
                // which Run returns, and the codec must be H.264.
                Assert.Contains("Video: h264", Run("ffmpeg", "-hide_banner -i \"" + saved.FullName + "\""));

                // The same name again is converted beside the first under a numbered name.
                t.Add(t.Video("vfdvid"));
                // Adding vfdvid a second time yields vfdvid_1.mp4 as row 2 instead of replacing
                // the first file.
                FileInfo again = new FileInfo(Path.Combine(Application.StartupPath, "vfdvid_1.mp4"));
                Assert.Equal(new[] { "2", "vfdvid_1.mp4", "2", again.Length.ToString(), "未下载" }, t.Rows()[1]);
                // Neither conversion may have raised a message box.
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
                // Enter ('\r') in the box commits 12 to the row's duration column.
                Ui.Raise(box, "OnKeyPress", new KeyPressEventArgs('\r'));
                Assert.Equal("12", t.Rows()[0][2]);
                box = t.Duration(0, "0");
                // On key release, a 0 in the box is replaced by 3, not by the 12 committed before.
                Ui.Raise(box, "OnKeyUp", new KeyEventArgs(Keys.D0));
                Assert.Equal("3", box.Text);
                box.Text = "7";
                // Losing focus commits the box just as Enter does, and device.xml is rewritten
                // with duration 7.
                Ui.Raise(box, "OnLostFocus");
                Assert.Equal("7", t.Rows()[0][2]);
                Assert.StartsWith("1->-vfdpic.bmp->-7->-", File.ReadAllText(Path.Combine(Application.StartupPath, "device.xml")));
            }
        }

        [Fact]
        public void DroppingARowMovesItAheadOfTheRowDroppedOn()
        {
            using (MediaTab t = new MediaTab())
            {
                t.Add(t.Video("vfdvid"));
                t.Add(t.Picture("vfdpic", 320, 240));
                t.Form.Show();
                // Row 1 (the picture) dropped on row 0 moves in front of it, and both rows are
                // renumbered.
                t.Drop(1, 0);
                Assert.Equal(new[] { "1 vfdpic.bmp", "2 vfdvid.mp4" }, t.Rows().Select(r => r[0] + " " + r[1]));
                // A row dropped on itself stays where it is.
                t.Drop(1, 1);
                Assert.Equal(new[] { "1 vfdpic.bmp", "2 vfdvid.mp4" }, t.Rows().Select(r => r[0] + " " + r[1]));
                // device.xml follows the new order, with the picture at index 1 and duration 3.
                Assert.StartsWith("1->-vfdpic.bmp->-3->-", File.ReadAllText(Path.Combine(Application.StartupPath, "device.xml")));
            }
        }

        [Fact]
        public void PlaylistFileBringsTheListBackWhenTheTabStartsAgain()
        {
            using (MediaTab t = new MediaTab())
            {
                t.Add(t.Video("vfdvid"));
                t.Add(t.Picture("vfdpic", 320, 240));
                string[][] rows = t.Rows();
                // A second Form1 reads the rows back from the playlist the helper's form wrote.
                using (Form1 f = new Form1(""))
                using (Dialogs dialogs = new Dialogs(f))
                {
                    // Dropping the same settings file on the new form selects the model and starts
                    // its media tab.
                    Ui.Drop(f, t.SettingsFile);
                    // The first four columns must match, and each status reads OK.
                    Assert.Equal(rows.Select(r => r.Take(4).Concat(new[] { "OK" })),
                        Ui.Find<ListView>(f, "mediaList").Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
                    // The playList setting is rebuilt in list order: the video with duration 2,
                    // then the picture with 3.
                    Assert.Equal("1->-vfdvid.mp4->-2->-" + rows[0][3] + NL + "2->-vfdpic.bmp->-3->-" + rows[1][3] + NL, Properties.Settings.Default.playList);
                    Assert.Empty(dialogs.Messages);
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
                    // Duration 5 is committed to row 1, the picture, and the playlist on the
                    // device must carry it.
                    Ui.Raise(t.Duration(1, "5"), "OnKeyPress", new KeyPressEventArgs('\r'));
                    Ui.Click(t.Form, "Bt_mediaDwnBtn");
                    BackgroundWorker worker = Ui.Find<BackgroundWorker>(t.Form, "mediaDownload_bgWorker");
                    // The download runs on mediaDownload_bgWorker. This loop pumps messages so the
                    // worker's completion can run on the form's thread, and stops after 30 s,
                    // leaving IsBusy true for the next assert to fail on.
                    for (DateTime end = DateTime.Now.AddSeconds(30); worker.IsBusy && DateTime.Now < end; Thread.Sleep(10))
                        Application.DoEvents();
                    Assert.False(worker.IsBusy);

                    string[][] rows = t.Rows();
                    lock (dev.Sync)
                    {
                        foreach (string name in new[] { "vfdvid.mp4", "vfdpic.bmp" })
                        {
                            byte[] data = File.ReadAllBytes(Path.Combine(Application.StartupPath, name));
                            // The device keys stored files by path under A:\, for example
                            // A:\vfdpic.bmp.
                            MediaFile kept = dev.State.Files["A:\\" + name];
                            Assert.Equal(data, kept.Data);
                            // The stored CRC is the CRC-32 of the data in the reverse of
                            // BitConverter's byte order.
                            Assert.Equal(BitConverter.GetBytes(global::Display.Crc32.Compute(data)).Reverse(), kept.Crc);
                        }
                        // The device's playlist is UTF-8 CSV with a header row, then one
                        // N.TEMPLATE line per row with the quoted name, the duration, volume 100
                        // and the size from the list.
                        Assert.Equal("Index,FileName,Duration,Volume,Size" + NL
                            + "1.TEMPLATE,\"vfdvid.mp4\",2,100," + rows[0][3] + NL
                            + "2.TEMPLATE,\"vfdpic.bmp\",5,100," + rows[1][3] + NL,
                            Encoding.UTF8.GetString(dev.State.Files[DisplayStandIn.PlayListFile].Data));
                    }
                    // After the download both rows show the downloaded status text instead of the
                    // starting one.
                    Assert.Equal(new[] { "已下载", "已下载" }, rows.Select(r => r[4]));
                    Assert.Equal("All media are on the display.", Ui.Find<Label>(t.Form, "LB_mediaNeedUpdateCount").Text);
                    Assert.Equal(new[] { "Media download complete." }, t.Dialogs.Messages);
                }
            }
        }

        /// <summary>
        /// Starts exe without the shell and returns everything it wrote to standard error. The
        /// error stream is read to the end before waiting, so a full pipe cannot stall the child,
        /// and standard output is not redirected.
        /// </summary>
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
            /// <summary>
            /// A temp folder unique to each helper holds the settings file and the source media,
            /// and Dispose deletes it with its contents.
            /// </summary>
            readonly string dir = Path.Combine(Path.GetTempPath(), "vfdmedia" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// The snapshot of StartupPath is taken when the field initialises, before the
            /// constructor makes the form. Dispose deletes only entries that are absent from it.
            /// </summary>
            readonly string[] before = Directory.GetFileSystemEntries(Application.StartupPath);
            /// <summary>
            /// This is the playList setting as it stood before the test, which Dispose writes back
            /// and saves.
            /// </summary>
            readonly string playList = Properties.Settings.Default.playList;
            /// <summary>
            /// Records whether a temp folder already existed in the current directory, so that
            /// Dispose removes only one the test created.
            /// </summary>
            readonly bool hadTemp = Directory.Exists("temp");
            /// <summary>
            /// Polls every 50 ms for visible configuration forms and confirms them.
            /// </summary>
            readonly Timer configForms = new Timer { Interval = 50 };
            /// <summary>
            /// CheckForIllegalCrossThreadCalls is static and shared by every control, so its old
            /// value is kept for Dispose to put back.
            /// </summary>
            readonly bool checkThreads = Control.CheckForIllegalCrossThreadCalls;

            /// <summary>Makes a control touched from another thread than its own throw.</summary>
            public bool CheckThreads
            {
                set { Control.CheckForIllegalCrossThreadCalls = value; }
            }

            public MediaTab()
            {
                Directory.CreateDirectory(dir);
                SettingsFile = Path.Combine(dir, "n30d.txt");
                File.WriteAllText(SettingsFile, Settings);
                Form = new Form1("");
                Dialogs = new Dialogs(Form);
                // Dropping the settings file selects the model, and Bt_tdGraphic then opens the
                // media tab.
                Ui.Drop(Form, SettingsFile);
                Assert.Equal("UD205-FD209-F60A-N30D", Ui.Find<ComboBox>(Form, "Model_CB").SelectedItem);
                Ui.Click(Form, "Bt_tdGraphic");
                // shown is the time a config form was first seen open. MaxValue means none is
                // open.
                DateTime shown = DateTime.MaxValue;
                configForms.Tick += (s, e) =>
                {
                    Form[] open = Application.OpenForms.Cast<Form>().Where(f => f.Visible && (f is PictureConfigForm || f is VideoConfigForm)).ToArray();
                    // The first tick that finds a form sets shown to now, later ticks keep that
                    // value, and a tick with no form resets it to MaxValue. The 30-second limit
                    // therefore counts from the earliest of the forms still open.
                    shown = open.Length == 0 ? DateTime.MaxValue : shown == DateTime.MaxValue ? DateTime.Now : shown;
                    foreach (Form f in open)
                    {
                        if (DateTime.Now - shown > TimeSpan.FromSeconds(30))
                        {
                            // A form that never gets ready fails the test instead of hanging it;
                            // a disabled form ignores Close.
                            f.Enabled = true;
                            f.Close();
                        }
                        else if (f.Enabled && (f is PictureConfigForm || Field<Label>(f, "videoW_Lb").Text != ""))
                            Field<Button>(f, "conv_Bt").PerformClick();
                    }
                };
                configForms.Start();
            }

            static T Field<T>(Form f, string name) where T : class
            {
                // Reads a private instance field of the form by reflection. A field of another
                // type gives null, and a name that does not exist ends in an exception.
                return f.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f) as T;
            }

            public string Picture(string name, int width, int height)
            {
                // Draws a plain SteelBlue picture of the given size and saves it as a real BMP in
                // the temp folder. The Graphics is disposed before the save.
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
                // ffmpeg's lavfi testsrc source writes 2 seconds of 640x480 video at 25 fps into
                // the temp folder.
                Run("ffmpeg", "-loglevel error -f lavfi -i testsrc=size=640x480:rate=25 -t 2 \"" + path + "\"");
                // The program needs ffmpeg.exe beside it, so it is copied from the current
                // directory if absent. Being new in StartupPath, it is deleted on Dispose.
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
                // Fails if a picture was already added through this helper, which enforces adding
                // pictures last.
                Assert.Empty(Directory.GetFiles(Application.StartupPath, "*.bmp"));
                // The queued path is what the file dialog opened by Bt_mediaAddbtn returns.
                Dialogs.Files.Enqueue(path);
                Ui.Click(Form, "Bt_mediaAddbtn");
            }

            /// <summary>Selects a row and types a duration into the box.</summary>
            public TextBox Duration(int row, string text)
            {
                // Selecting a row must enable TX_duration. The text is only set here, so callers
                // commit it by raising Enter, a key release or lost focus.
                Ui.Find<ListView>(Form, "mediaList").Items[row].Selected = true;
                TextBox box = Ui.Find<TextBox>(Form, "TX_duration");
                Assert.True(box.Enabled);
                box.Text = text;
                return box;
            }

            /// <summary>Drags a row with the mouse and drops it on another (or the same) row.</summary>
            public void Drop(int row, int onRow)
            {
                ListView list = Ui.Find<ListView>(Form, "mediaList");
                list.Items[row].Selected = true;
                Rectangle r = list.Items[onRow].Bounds;
                // DragEventArgs carries screen coordinates, so the centre of the target row is
                // converted to the screen before the drop.
                Point p = list.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
                // The dragged data is the list's selected items, offered with every effect and
                // Move as the effect chosen.
                Ui.Raise(list, "OnDragDrop", new DragEventArgs(new DataObject(list.SelectedItems), 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.Move));
            }

            public string[][] Rows()
            {
                // Each row is returned as its subitem texts in column order.
                return Ui.Find<ListView>(Form, "mediaList").Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
            }

            public void Dispose()
            {
                // The timer is disposed before the form, so no tick confirms configuration forms
                // while they close.
                Control.CheckForIllegalCrossThreadCalls = checkThreads;
                configForms.Dispose();
                Dialogs.Dispose();
                Form.Dispose();
                // Saving the old playList keeps one test's list out of the next test's form.
                Properties.Settings.Default.playList = playList;
                Properties.Settings.Default.Save();
                // Everything added to StartupPath since the helper was made is deleted, such as
                // the stored media and the copied ffmpeg.exe.
                foreach (string entry in Directory.GetFileSystemEntries(Application.StartupPath).Except(before))
                    File.Delete(entry);
                if (!hadTemp && Directory.Exists("temp"))
                    Directory.Delete("temp");
                Directory.Delete(dir, true);
            }
        }
    }
}
