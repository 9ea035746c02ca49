/*
 * When a Player-tagged collider enters, switches background music to this playlist, then
 * deactivates itself so it fires only once.
 */
using UnityEngine;

public class PlaylistSwapTrigger : MonoBehaviour
{
    [SerializeField] private AudioClip[] playlist;

    public void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            BackgroundMusicManager.Stop();
            BackgroundMusicManager.Play(playlist);
            gameObject.SetActive(false);
        }
    }

}
