/*
 * Uses MenuView's animated banner unchanged and declares no members of its own.
 */
using UnityEngine;

public class HowToPlayMenuView : MenuView {

}
