/*
 * Plays a story video, then loads nextScene when the player reaches the loop point or Stop is
 * called. At start, background music stops and the video's audio follows the music mute flag. A
 * covering canvas fades out after half a second and fades back in before an early exit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

public class StoryVideoPlayer : MonoBehaviour 
{
    private VideoPlayer videoPlayer;
    public CanvasGroup canvasGroup;
    [SerializeField] private string nextScene = Constants.SCENE_STORY_VIEWER;

    void Start() 
	{
        BackgroundMusicManager.Stop();

        videoPlayer = GetComponent<VideoPlayer>();
        videoPlayer.loopPointReached += EndReached;
        videoPlayer.SetDirectAudioMute(0, BackgroundMusicManager.muted);
        
        canvasGroup.alpha = 1;
        StartCoroutine(InitialFadeOut());
    }

    private IEnumerator InitialFadeOut()
    {
        yield return new WaitForSeconds(0.5f);
        yield return UITweens.FadeCanvasOut(canvasGroup);
    }
	
    void EndReached(VideoPlayer vp)
    {
        LoadNextLevel();
    }

    public void Stop()
    {
        StartCoroutine(StopCR());
    }

    private IEnumerator StopCR()
    {
        // Forced to 0 so the fade-in always starts fully transparent, even while the opening
        // fade-out is still running.
        canvasGroup.alpha = 0;
        yield return UITweens.FadeCanvasIn(canvasGroup);
        LoadNextLevel();
    }

    private void LoadNextLevel()
    {
        BackgroundMusicManager.Stop();
        SceneLoader.Instance.LoadScene(nextScene);
    }
}
