/*
 * Inherits all menu behaviour from MenuView without overriding anything.
 */
using UnityEngine;

public class MoreMenuView : MenuView {

}
