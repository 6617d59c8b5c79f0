/*
 * Plays a video with timed subtitles, then loads the next scene. Start goes straight to that scene
 * when a "played" preference exists for the current subtitle name, unless forcedToPlay is set.
 * Otherwise it loads the subtitles in a coroutine, resolves the video address and starts playback.
 * Update shows subtitles by elapsed clock time, ends after 90 seconds, and lets input skip ahead.
 * LoadNextLevel records the video as played and changes scene, and it runs only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using YoutubeExtractor;
using TMPro;

public class MoviePlayer : MonoBehaviour
{
    private static bool forcedToPlay;
    public Renderer movieRenderer;
    public VideoPlayer movieTexture;
    public TextMeshPro[] subtitlesText;
    private SrtInfo currentSubtitle;
    private float moviePlayed;

    private string subTitleName
    {
        get
        {
            return PlayerPreferences.GetString("subtitletoplay", null);
        }
    }

    private string pvideoName;
    private string videoName
    {
        get
        {
            if (pvideoName == null)
            {
                // The resolved address is cached, but a null result is looked up again on the next
                // read, because the cache check is on null.
                pvideoName = RequestVideo(PlayerPreferences.GetString("videotoplay", null), 360);
            }
            return pvideoName;
        }
    }

    public string nextLevelName
    {
        get
        {
            return PlayerPreferences.GetString("sceneaftervideo", "MultiplayerLoader");
        }
    }

    /// <summary>
    /// Returns a value that isn't http, such as a local path, null or empty, unchanged. For an http
    /// address it asks the resolver for the streams and picks the MP4 at the given resolution. It
    /// decrypts that stream's address when needed and returns it, or returns null when no stream
    /// matches.
    /// </summary>
    public string RequestVideo(string urlOrId, int quality)
    {
        if (string.IsNullOrEmpty(urlOrId) || !urlOrId.StartsWith("http"))
        {
            return urlOrId;
        }

        // Sets a process-wide certificate callback for the resolver's HTTPS requests, replacing
        // any earlier one.
        System.Net.ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;


        Debug.Log("for url:" + urlOrId);
        IEnumerable<VideoInfo> videos = DownloadUrlResolver.GetDownloadUrls(urlOrId, false);
        VideoInfo videoToDownload = null;

        // With no MP4 stream at the asked resolution, null is returned, as for no stored video.
        videoToDownload = (from info in videos
            where info.VideoType == VideoType.Mp4 &&
                  info.Resolution == quality
            select info).FirstOrDefault();
        if (videoToDownload == null)
        {
            return null;
        }

        Debug.Log("trying to play in "+quality+"! You can force another quallity when call the video.");

        if (videoToDownload.RequiresDecryption)
        {
            DownloadUrlResolver.DecryptDownloadUrl(videoToDownload);
        }

        Debug.Log("The mp4 is: " + videoToDownload.DownloadUrl);
        return videoToDownload.DownloadUrl;

    }

    /// <summary>
    /// Rejects a certificate outright when it is missing or the host name doesn't match. For other
    /// errors it rebuilds the chain once for each status other than RevocationStatusUnknown,
    /// checking revocation online over the whole chain with a one minute timeout, and it fails if
    /// any rebuild fails. If every status is RevocationStatusUnknown, or there are none, the
    /// certificate is accepted.
    /// </summary>
    private bool MyRemoteCertificateValidationCallback(System.Object sender,
System.Security.Cryptography.X509Certificates.X509Certificate certificate,
System.Security.Cryptography.X509Certificates.X509Chain chain,
System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {

        bool isOk = true;

        // A certificate for another host or no certificate at all is never accepted.
        if ((sslPolicyErrors & (System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch | System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
        {
            return false;
        }

        // If there are errors in the certificate chain,
        // look at each error to determine the cause.
        if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
        {
            for (int i = 0; i < chain.ChainStatus.Length; i++)
            {
                if (chain.ChainStatus[i].Status != System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.NoFlag;
                    bool chainIsValid = chain.Build((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate);
                    if (!chainIsValid)
                    {
                        isOk = false;
                    }
                }
            }
        }
        return isOk;
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // A saved "played<subtitle name>" key means this video has already been seen; forcedToPlay
        // overrides it.
        if (!forcedToPlay && PlayerPreferences.HasKey("played" + subTitleName))
        {
            LoadNextLevel();
            return;
        }
        else
        {

            StartCoroutine(LoadSubtitle());

            if (movieTexture != null)
            {
                if (MyInputManager.isOculus)
                {
                    movieTexture.transform.position = new Vector3(0, 0, -690.61f);
                }
                movieTexture.gameObject.SetActive(true);
                
                string video = videoName;
                if (video == null)
                {
                    // With no playable address, the scene is left after half a second. startTime
                    // stays unset, so Update never runs subtitle timing.
                    Invoke("LoadNextLevel", 0.5f);
                    return;
                }
                movieTexture.url = video;
                movieTexture.Play();
                MyInputManager.OnSubtitle += OnSubtitle;
                Debug.Log("starting movieplayer");
            }
        }
        // The subtitle timing and the 90 second limit count from here; neither early return
        // reaches this line.
        startTime = DateTime.Now;
    }

    List<SrtInfo> subtitles = new List<SrtInfo>();

    IEnumerator LoadSubtitle()
    {
        Debug.LogError("loadingn subtitles");
        // The file is read from <streaming assets>/<subtitle name>-<language code>.txt.
        String file = (Application.streamingAssetsPath + "/" + subTitleName + "-" + i18n.GetLanguageCode() + ".txt");

        Debug.LogError("loading subtitle file:" + file);

        subtitles = new List<SrtInfo>();
        {
            WWW moview;
            if (!file.Contains("://")) {
                moview = new WWW("file:///" + file);
            } else {
                moview = new WWW(file);
            }

            yield return moview;

            if (string.IsNullOrEmpty(moview.error)) {

                string[] content = moview.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

                //we exclude the first '1' result
                List<String> toAdd = new List<string>();
                // Parsing starts at index 1 to skip the first block's number. A blank line closes
                // the block gathered so far, and the extra i++ skips the line after it, which is
                // the next block's number. Example: "1", "00:00:01,000 --> 00:00:03,500", "Hi",
                // "", "2", ... yields one block [time line, "Hi"] and resumes after "2".
                for (int i = 1; i < content.Length; i++) {
                    if (content[i].Trim().Length == 0) {
                        //end of one line
                        if (toAdd.Count > 0) {
                            subtitles.Add(new SrtInfo(toAdd));
                            toAdd.Clear();
                            i++;
                        }
                    } else {
                        toAdd.Add(content[i]);
                    }
                }

                if (toAdd.Count > 0) {
                    subtitles.Add(new SrtInfo(toAdd));
                }

                Debug.Log("loaded subtitles:"+subtitles.Count);

            } else {
                // On a load error the list stays empty, so the video plays without subtitles.
                Debug.LogError("failed:" + moview.error);
            }
        }
    }


    DateTime startTime = DateTime.MinValue;
    public void OnSubtitle(string text)
    {
        foreach (TextMeshPro t in subtitlesText)
        {
            t.SetText(text);
        }
    }

    void Update()
    {
        if (startTime != DateTime.MinValue)
        {
            TimeSpan elapsedSpan = (DateTime.Now - startTime);

            // At 90000 ms the scene changes, whatever the video's length.
            if (elapsedSpan.TotalMilliseconds > 90000){
                LoadNextLevel();
            } else if (subtitles.Count>0 ){
                // Subtitles are used front to back. An expired one clears the text and is dropped,
                // then the next one is shown once its start time passes. Only the first text line,
                // subs[0], is sent, and currentSubtitle stops it being sent again each frame.
                if (subtitles[0].endTime <= elapsedSpan.TotalMilliseconds)
                {
                    MyInputManager.Subtitle("");
                    subtitles.RemoveAt(0);
                }

                if (subtitles.Count > 0 && subtitles[0] != currentSubtitle && subtitles[0].startTime <= elapsedSpan.TotalMilliseconds)
                {
                    
                    MyInputManager.Subtitle(subtitles[0].subs[0]);
                    currentSubtitle = subtitles[0];
                }
            }
        }

        moviePlayed += Time.deltaTime;
        if (MyInputManager.IsBackPressed() || Input.GetMouseButtonUp(0) ||
            Input.touchCount > 0 || 
            MyInputManager.videoTouched ||
            MyInputManager.isFirePressed())
        {
            if (!loadNextCalled)
            {
                if (null != movieTexture)
                {                                 
                    movieTexture.Stop();
                }
                LoadNextLevel();
            }
        }
    }
    bool loadNextCalled = false;
    /// <summary>
    /// The loadNextCalled guard stops the timeout, an input skip and the delayed Invoke from saving
    /// and loading twice. The played flag is saved before the scene changes.
    /// </summary>
    public void LoadNextLevel()
    {
        if (loadNextCalled)
        {
            return;
        }
        loadNextCalled = true;
        Debug.LogError("saving for movie:played" + subTitleName);
        PlayerPreferences.SetInt("played" + subTitleName, 1);
        PlayerPreferences.Save();
        Debug.LogError("video done, loading next scene:"+nextLevelName);
        SceneManager.LoadScene(nextLevelName);
    }

    class SrtInfo
    {
        public double startTime;
        public double endTime;
        public List<string> subs;

        public SrtInfo(List<string> input)
        {
            // A time line "00:00:01,000 --> 00:00:03,500" splits into start, arrow and end. The
            // comma becomes a dot, so TimeSpan.Parse reads "00:00:01.000", giving a start of 1000
            // ms and an end of 3500 ms.
            var times = input[0].Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            startTime = TimeSpan.Parse(times[0].Replace(',','.')).TotalMilliseconds;
            endTime = TimeSpan.Parse(times[2].Replace(',', '.')).TotalMilliseconds;

            subs = new List<string>();
            for (int i = 1; i < input.Count; i++)
            {
                subs.Add(input[i]);
            }

        }
    }
}
