// Stand-in for the FFmpeg.NET library, which runs this machine's ffmpeg through a process.
// This file: the arguments of the Engine's events and the exception for a failed ffmpeg run.
using System;

namespace FFmpeg.NET
{
    public class FFmpegException : Exception
    {
        public FFmpegException(string message, int exitCode, Exception innerException = null)
            : base(message, innerException)
        {
            ExitCode = exitCode;
        }

        /// <summary>ffmpeg's exit code, or -1 when ffmpeg could not be started.</summary>
        public int ExitCode { get; }
    }
}

namespace FFmpeg.NET.Events
{
    public class ConversionProgressEventArgs : EventArgs
    {
        public ConversionProgressEventArgs(TimeSpan processedDuration, TimeSpan totalDuration)
        {
            ProcessedDuration = processedDuration;
            TotalDuration = totalDuration;
        }

        public TimeSpan ProcessedDuration { get; }
        public TimeSpan TotalDuration { get; }
    }

    public class ConversionDataEventArgs : EventArgs
    {
        public ConversionDataEventArgs(MediaFile input, MediaFile output)
        {
            Input = input;
            Output = output;
        }

        public MediaFile Input { get; }
        public MediaFile Output { get; }
    }

    public class ConversionCompleteEventArgs : EventArgs
    {
        public ConversionCompleteEventArgs(MediaFile input, MediaFile output)
        {
            Input = input;
            Output = output;
        }

        public MediaFile Input { get; }
        public MediaFile Output { get; }
    }

    public class ConversionErrorEventArgs : EventArgs
    {
        public ConversionErrorEventArgs(FFmpegException exception, MediaFile input, MediaFile output)
        {
            Exception = exception;
            Input = input;
            Output = output;
        }

        public FFmpegException Exception { get; }
        public MediaFile Input { get; }
        public MediaFile Output { get; }
    }
}
