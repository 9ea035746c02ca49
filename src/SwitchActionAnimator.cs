/*
 * Forwards activation and deactivation to every ISwitchAnimation found on this object and its
 * children in Awake, and always reports its action as already complete.
 */
using UnityEngine;

public class SwitchActionAnimator : MonoBehaviour, ISwitchActionable
{
    private ISwitchAnimation[] animations;

    private void Awake()
    {
        animations = GetComponentsInChildren<ISwitchAnimation>();
    }

    public void Activate() {
        for (int i = 0; i < animations.Length; i++)
        {
            animations[i].Activate();
        }
    }

    public void Deactivate() {
        for (int i = 0; i < animations.Length; i++)
        {
            animations[i].Deactivate();
        }
    }

    public bool ActionComplete() {
        return true;
    }
}
