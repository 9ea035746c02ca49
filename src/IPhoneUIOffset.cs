/*
 * Component with no members, so adding it changes nothing at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class IPhoneUIOffset : MonoBehaviour {
}
