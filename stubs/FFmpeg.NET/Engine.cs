// Stand-in for the FFmpeg.NET library, which runs this machine's ffmpeg through a process.
// This file: Engine, which starts the ffmpeg executable it is given and reads what ffmpeg
// prints on stderr. Its events are raised on a thread-pool thread, not on the caller's.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FFmpeg.NET.Events;

namespace FFmpeg.NET
{
    public class Engine
    {
        // "  Duration: 00:01:02.50, start: ..." names the input's length.
        private static readonly Regex DurationPattern = new Regex(@"Duration:\s*(\d+:\d+:\d+(?:\.\d+)?)");
        // "frame=  50 fps=... time=00:00:02.00 ..." names how far the conversion is.
        private static readonly Regex TimePattern = new Regex(@"time=\s*(-?)(\d+:\d+:\d+(?:\.\d+)?)");
        // "Stream #0:0(und): Video: h264 (High) (avc1 / 0x31637661), yuv420p, 640x480 [SAR 1:1 DAR 4:3], ..."
        private static readonly Regex FrameSizePattern = new Regex(@"Video:[^\r\n]*?[\s,](\d+x\d+)(?=[\s,\[]|$)");

        private readonly string ffmpegPath;

        // The path is used as given: Mono's Process.Start also takes the program's
        // StartupPath + "\\ffmpeg.exe", with the backslash, on Linux.
        public Engine(string ffmpegPath)
        {
            this.ffmpegPath = ffmpegPath;
        }

        public event EventHandler<ConversionProgressEventArgs> Progress;
        public event EventHandler<ConversionDataEventArgs> Data;
        public event EventHandler<ConversionErrorEventArgs> Error;
        public event EventHandler<ConversionCompleteEventArgs> Complete;

        /// <summary>Runs "ffmpeg -i input", which only describes the input, and reads the first video stream's size.</summary>
        public Task<MetaData> GetMetaDataAsync(InputFile input)
        {
            return Task.Run(() =>
            {
                string frameSize = null;
                bool inputRead = false;
                var messageLines = new List<string>();
                int exitCode;
                using (Process process = Start("-i " + Quote(input.FileInfo.FullName)))
                {
                    foreach (string line in ReadLines(process.StandardError))
                    {
                        KeepMessageLines(messageLines, line);
                        inputRead |= line.StartsWith("Input #");
                        Match match = FrameSizePattern.Match(line);
                        if (match.Success && frameSize == null)
                        {
                            frameSize = match.Groups[1].Value;
                        }
                    }
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                }

                // Without an output ffmpeg always exits with 1, so only a missing video stream is a failure.
                if (frameSize == null)
                {
                    string message = inputRead ? "No video stream in " + input.FileInfo.Name : Message(messageLines, exitCode);
                    throw new FFmpegException(message, exitCode);
                }
                return new MetaData(new VideoData(frameSize));
            });
        }

        /// <summary>
        /// Converts input to output. Success raises Complete; failure raises Error and also
        /// faults the returned task with the same FFmpegException.
        /// </summary>
        public Task ConvertAsync(InputFile input, OutputFile output, ConversionOptions options)
        {
            return Task.Run(() => RunConversion(input, output, options));
        }

        private void RunConversion(InputFile input, OutputFile output, ConversionOptions options)
        {
            // VideoCodecProfile and VideoSize only have Default, which adds no argument.
            var arguments = new StringBuilder();
            arguments.Append("-y -i ").Append(Quote(input.FileInfo.FullName));
            arguments.Append(" -c:v ").Append(options.VideoCodec);
            arguments.Append(" -f ").Append(options.VideoFormat);
            if (!string.IsNullOrEmpty(options.ExtraArguments))
            {
                arguments.Append(' ').Append(options.ExtraArguments);
            }
            arguments.Append(' ').Append(Quote(output.FileInfo.FullName));

            Process process;
            try
            {
                process = Start(arguments.ToString());
            }
            catch (Exception e)
            {
                throw RaiseError(new FFmpegException("Cannot start " + ffmpegPath + ": " + e.Message, -1, e), input, output);
            }

            TimeSpan total = TimeSpan.Zero;
            TimeSpan processed = TimeSpan.Zero;
            bool progressRaised = false;
            var messageLines = new List<string>();
            int exitCode;
            using (process)
            {
                try
                {
                    foreach (string line in ReadLines(process.StandardError))
                    {
                        KeepMessageLines(messageLines, line);
                        Data?.Invoke(this, new ConversionDataEventArgs(input, output));

                        Match match = DurationPattern.Match(line);
                        if (match.Success && total == TimeSpan.Zero)
                        {
                            total = ParseTime(match.Groups[1].Value);
                        }
                        match = TimePattern.Match(line);
                        if (match.Success)
                        {
                            processed = match.Groups[1].Value == "-" ? TimeSpan.Zero : ParseTime(match.Groups[2].Value);
                            if (total > TimeSpan.Zero)
                            {
                                Progress?.Invoke(this, new ConversionProgressEventArgs(processed < total ? processed : total, total));
                                progressRaised = true;
                            }
                        }
                    }
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                }
                finally
                {
                    // Stops ffmpeg when a handler threw, since nothing reads its stderr any more.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
            }

            if (exitCode != 0)
            {
                throw RaiseError(new FFmpegException(Message(messageLines, exitCode), exitCode), input, output);
            }

            // Progress is raised at least once, as 100 %, when ffmpeg printed no usable time.
            if (!progressRaised)
            {
                if (total == TimeSpan.Zero)
                {
                    total = processed;
                }
                if (total > TimeSpan.Zero)
                {
                    Progress?.Invoke(this, new ConversionProgressEventArgs(total, total));
                }
            }
            output.FileInfo.Refresh();
            Complete?.Invoke(this, new ConversionCompleteEventArgs(input, output));
        }

        private FFmpegException RaiseError(FFmpegException exception, InputFile input, OutputFile output)
        {
            Error?.Invoke(this, new ConversionErrorEventArgs(exception, input, output));
            return exception;
        }

        private Process Start(string arguments)
        {
            var startInfo = new ProcessStartInfo(ffmpegPath, "-hide_banner -nostdin " + arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true,
                StandardErrorEncoding = Encoding.UTF8
            };
            return Process.Start(startInfo);
        }

        private static string Quote(string path)
        {
            return "\"" + path + "\"";
        }

        // "hh:mm:ss.xx"; the hours may pass 23.
        private static TimeSpan ParseTime(string text)
        {
            string[] parts = text.Split(':');
            return TimeSpan.FromHours(int.Parse(parts[0], CultureInfo.InvariantCulture))
                + TimeSpan.FromMinutes(int.Parse(parts[1], CultureInfo.InvariantCulture))
                + TimeSpan.FromSeconds(double.Parse(parts[2], CultureInfo.InvariantCulture));
        }

        // ffmpeg ends its progress lines with '\r' and the others with '\n', so both end a line.
        private static IEnumerable<string> ReadLines(TextReader reader)
        {
            var line = new StringBuilder();
            int c;
            while ((c = reader.Read()) != -1)
            {
                if (c == '\r' || c == '\n')
                {
                    if (line.Length > 0)
                    {
                        yield return line.ToString();
                        line.Clear();
                    }
                }
                else
                {
                    line.Append((char)c);
                }
            }
            if (line.Length > 0)
            {
                yield return line.ToString();
            }
        }

        // Keeps the last run of lines that are neither indented (banner, stream details) nor
        // progress: when ffmpeg fails, those are its error lines.
        private static void KeepMessageLines(List<string> messageLines, string line)
        {
            if (line.StartsWith(" ") || TimePattern.IsMatch(line))
            {
                messageLines.Clear();
            }
            else
            {
                messageLines.Add(line);
            }
        }

        private static string Message(List<string> messageLines, int exitCode)
        {
            return messageLines.Count > 0 ? string.Join(Environment.NewLine, messageLines) : "ffmpeg exited with code " + exitCode;
        }
    }
}
