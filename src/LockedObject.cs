using System.Collections;
using UnityEngine;

public class LockedObject : MonoBehaviour, IColoredObject
{
    public SwitchColor KeyColor;

    [SerializeField]
    private bool chainActions;

    [SerializeField]
    private bool destroyOnUnlock;

    public bool Locked { get; private set; }

    private ISwitchActionable[] switchActions;
    private CubeRotationControl rotationControl;
    private LockController lockController;

    private void Awake()
    {
        Locked = true;
        rotationControl = DIGUtil.FindParentWithName(transform.parent, "Cube").GetComponent<CubeRotationControl>();
        lockController = ElterenUtil.GetLockController();
        switchActions = GetComponents<ISwitchActionable>();
    }

    public void Restore(bool activated)
    {
        Locked = !activated; //we only receive a call to restore if the activation was turned on

        var unlockAnimation = GetComponent<LockedSwitchAnimation>();
        if (unlockAnimation != null && activated)
        {
            unlockAnimation.Activate();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        if (!Locked)
        {
            return;
        }

        var playerKeyInventory = other.GetComponent<PlayerKeyInventory>();
        if (playerKeyInventory == null)
        {
            return;
        }

        if (playerKeyInventory.HasKey(KeyColor))
        {
            Locked = false; //remove the lock
            if (destroyOnUnlock && !chainActions)
            {
                Destroy(gameObject); //remove the lock, destroy the object (chained actions destroy it once they are done)
            }
            playerKeyInventory.RemoveKey(KeyColor); //remove the key from the inventory
            Activate();
        }
        else //shake cube here
        {
            rotationControl.ShakeCube();
        }
    }

    public void Activate()
    {
        StartCoroutine(ActivateActionables());
    }

    private IEnumerator ActivateActionables()
    {
        if (chainActions)
        {
            lockController.Lock();
            // this will yield and complete each action fully before triggering the next. Use this if the actions are meant to play in sync.
            for (int i = 0; i < switchActions.Length; i++)
            {
                var action = switchActions[i];
                action.Activate();

                yield return null; // wait a single frame to ensure the action has completed

                while (!action.ActionComplete())
                {
                    yield return null;
                }
            }
            lockController.Unlock();
            if (destroyOnUnlock)
            {
                Destroy(gameObject); //remove the lock, destroy the object
            }
            yield break;
        }
        for (int i = 0; i < switchActions.Length; i++)
        {
            switchActions[i].Activate();
        }
    }

    public Color Color
    {
        get
        {
            return KeyColor != null ? KeyColor.color : Color.white;
        }
    }
}
