/*
 * Relies entirely on MenuView's banner behaviour and adds nothing of its own.
 */
using UnityEngine;

public class StoryMenuView : MenuView {

}
