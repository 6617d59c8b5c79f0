/*
 * Component holding a YouTube video id or URL that calls LoadYoutubeInTexture once in Start.
 */
using UnityEngine;
using YoutubeExtractor;

public class YoutubeEasyMovieTexture : MonoBehaviour {
    public string youtubeVideoIdOrUrl;
    void Start()
    {
        LoadYoutubeInTexture();
    }
    public void LoadYoutubeInTexture()
    {
    }


}
