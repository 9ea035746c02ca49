/*
 * Subclass that adds nothing to MenuView's animated banner show and hide.
 */
using UnityEngine;

public class CreditsMenuView : MenuView {
}
