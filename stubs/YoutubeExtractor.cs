// Stands in for the YoutubeExtractor library (DownloadUrlResolver, VideoInfo, VideoType) and the video site
// behind it, which can't be had here: a watch address of the site (youtube.com/watch?v=ID, youtu.be/ID) is
// answered with a fixed set of that video's streams (MP4 at 360 and 720, WebM at 360, a mobile one at 144),
// each with a download URL of that video id that needs no decryption; nothing is fetched. A URL that is not
// a watch address of the site is refused with ArgumentException.
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;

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
            string id = null;
            if (Uri.TryCreate(videoUrl.Trim(), UriKind.Absolute, out Uri uri))
            {
                if (uri.Host == "youtu.be")
                {
                    id = uri.AbsolutePath.Trim('/');
                }
                else if ((uri.Host == "youtube.com" || uri.Host.EndsWith(".youtube.com")) && uri.AbsolutePath == "/watch")
                {
                    id = HttpUtility.ParseQueryString(uri.Query)["v"];
                }
            }
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("URL is not a valid youtube URL!");
            }
            return new List<VideoInfo>
            {
                Stream(id, 18, VideoType.Mp4, 360),
                Stream(id, 22, VideoType.Mp4, 720),
                Stream(id, 43, VideoType.WebM, 360),
                Stream(id, 17, VideoType.Mobile, 144),
            };
        }

        static VideoInfo Stream(string id, int format, VideoType type, int resolution)
        {
            return new VideoInfo { DownloadUrl = "https://video.youtube.com/videoplayback?id=" + id + "&itag=" + format, VideoType = type, Resolution = resolution };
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
