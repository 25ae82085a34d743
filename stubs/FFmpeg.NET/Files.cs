// Stand-in for the FFmpeg.NET library, which runs this machine's ffmpeg through a process.
// This file: the media files, the metadata and the conversion options the program uses.
using System.IO;

namespace FFmpeg.NET
{
    public abstract class MediaFile
    {
        protected MediaFile(string path)
        {
            FileInfo = new FileInfo(path);
        }

        public FileInfo FileInfo { get; }
    }

    public class InputFile : MediaFile
    {
        public InputFile(string path) : base(path)
        {
        }
    }

    public class OutputFile : MediaFile
    {
        public OutputFile(string path) : base(path)
        {
        }
    }

    public class MetaData
    {
        public MetaData(VideoData videoData)
        {
            VideoData = videoData;
        }

        public VideoData VideoData { get; }
    }

    public class VideoData
    {
        public VideoData(string frameSize)
        {
            FrameSize = frameSize;
        }

        /// <summary>Width and height of the first video stream, as "640x480".</summary>
        public string FrameSize { get; }
    }

    public class ConversionOptions
    {
        public Enums.VideoCodec VideoCodec { get; set; }
        public Enums.VideoCodecProfile VideoCodecProfile { get; set; }
        public Enums.VideoFormat VideoFormat { get; set; }
        public Enums.VideoSize VideoSize { get; set; }

        /// <summary>Put on the ffmpeg command line as written, just before the output path.</summary>
        public string ExtraArguments { get; set; }
    }
}

namespace FFmpeg.NET.Enums
{
    // Each name is the one ffmpeg takes for -c:v and -f.
    public enum VideoCodec
    {
        libx264
    }

    // Default adds no -profile:v argument.
    public enum VideoCodecProfile
    {
        Default
    }

    public enum VideoFormat
    {
        mp4
    }

    // Default adds no -s argument: ffmpeg keeps the size the filters give.
    public enum VideoSize
    {
        Default
    }
}
