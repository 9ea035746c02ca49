/*
 * Invokes its event when a collider tagged "Player" enters; PlayerMenuMover reads menu and node to
 * build its map.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerTrigger : MonoBehaviour {
    public MainMenu.MenusEnum menu;
    public UnityEvent TriggerEnterEvent;

    public PathfindingNode node;

    public void OnTriggerEnter(Collider collider) {
        if (collider.tag == "Player") {
            TriggerEnterEvent.Invoke();
        }
    }

}
