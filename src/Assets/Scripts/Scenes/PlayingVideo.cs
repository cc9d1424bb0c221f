/*
 * Prepares the VideoPlayer on this object and waits frame by frame until it is ready. It then
 * shows the player's texture in the RawImage and tells the parent RecipesMenu which recipe index
 * finished loading. StartClip and StopClip play and stop the clip, and Preload must run first for
 * frames to appear in the image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class PlayingVideo : MonoBehaviour
{
    private RawImage image;
    private VideoPlayer videoPlayer;
    VideoSource videoSource;
    int indexOfTheRecipe;

    void Awake()
    {
        image = GetComponent<RawImage>();
        videoPlayer = GetComponent<VideoPlayer>();
    }

    public void Preload(int indexOfTheRecipe)
    {
        this.indexOfTheRecipe = indexOfTheRecipe;
        StartCoroutine(preload());
    }

    public void StartClip()
    {
        StartCoroutine(playVideo());
    }

    public void StopClip()
    {
        videoPlayer.Stop();
    }

    System.Collections.IEnumerator playVideo()
    {
        videoPlayer.Play();
        yield return null;
    }

    System.Collections.IEnumerator preload()
    {
        videoPlayer.source = VideoSource.VideoClip;
        videoPlayer.Prepare();

        while (!videoPlayer.isPrepared)
        {
            yield return null;
        }

        image.texture = videoPlayer.texture;
        GetComponentInParent<RecipesMenu>().PreloadDone(indexOfTheRecipe);
    }
}
