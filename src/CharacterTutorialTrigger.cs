/*
 * Shows an animated tutorial hint on a character's icon while a player is in this trigger. The
 * hint stops when the icon button is clicked or the player leaves, and leaving also disables the
 * trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterTutorialTrigger : MonoBehaviour
{
    public GameObject tutorialIcon;
    
    public Animator animator;

    private Button playerIcon;

    private void Start()
    {
        if (tutorialIcon != null)
        {
            animator = tutorialIcon.GetComponent<Animator>();
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        CharacterTrigger charTrigger = GetComponent<CharacterTrigger>();
        // Uses the first character of a sibling CharacterTrigger, which must list at least one;
        // otherwise uses the object that entered. One without a PlayerIcon shows no hint.
        GameObject player = charTrigger != null ? charTrigger.playerCharacters[0].gameObject : collider.gameObject;
        if (player.GetComponent<PlayerIcon>() == null)
        {
            return;
        }
        playerIcon = player.GetComponent<PlayerIcon>().PlayerIconGO.GetComponent<Button>();
        playerIcon.onClick.AddListener(StopTutorial);

        if (animator != null)
        {
            tutorialIcon.transform.SetParent(player.GetComponent<PlayerIcon>().PlayerIconGO.transform, false);
            animator.SetBool("tutorialStart", true);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        StopTutorial();
        if (playerIcon != null)
        {
            playerIcon.onClick.RemoveListener(StopTutorial);
        }
        gameObject.SetActive(false);
    }

    private void StopTutorial()
    {
        if (animator != null)
        {
            animator.SetBool("tutorialStart", false);
        }
    }
}
