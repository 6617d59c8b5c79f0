// Stands in for the YoutubeExtractor library (DownloadUrlResolver, VideoInfo, VideoType). No video site
// is reachable from here, so resolving fails as the library does offline: a URL that is not a video
// site's is refused with ArgumentException, any other fails to load with WebException.
using System;
using System.Collections.Generic;
using System.Net;

namespace YoutubeExtractor
{
    public static class DownloadUrlResolver
    {
        public static IEnumerable<VideoInfo> GetDownloadUrls(string videoUrl, bool decryptSignature = true)
        {
            if (videoUrl == null)
            {
                throw new ArgumentNullException(nameof(videoUrl));
            }
            if (!Uri.TryCreate(videoUrl.Trim(), UriKind.Absolute, out Uri uri)
                || !(uri.Host == "youtu.be" || uri.Host == "youtube.com" || uri.Host.EndsWith(".youtube.com")))
            {
                throw new ArgumentException("URL is not a valid youtube URL!");
            }
            throw Unreachable(uri.Host);
        }

        // Decrypting loads the site's player script.
        public static void DecryptDownloadUrl(VideoInfo videoInfo)
        {
            if (videoInfo.RequiresDecryption)
            {
                throw Unreachable("youtube.com");
            }
        }

        static WebException Unreachable(string host)
        {
            return new WebException("The remote name could not be resolved: '" + host + "'", WebExceptionStatus.NameResolutionFailure);
        }
    }

    public class VideoInfo
    {
        public string DownloadUrl { get; internal set; }

        public bool RequiresDecryption { get; internal set; }

        public int Resolution { get; internal set; }

        public VideoType VideoType { get; internal set; }
    }

    public enum VideoType
    {
        Mobile,
        Flash,
        Mp4,
        WebM,
        Unknown
    }
}
