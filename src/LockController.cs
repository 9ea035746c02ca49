using UnityEngine;

public class LockController : MonoBehaviour
{
    private int lockedCounter = 0;

    public bool IsLocked
    {
        get { return lockedCounter > 0; }
    }

    void Start()
    {
        ClearAllLocks();
    }

    //Clear all locks
    public void ClearAllLocks()
    {
        lockedCounter = 0;
    }

    //Add a lock
    public void Lock()
    {
        lockedCounter += 1;
    }

    //Remove a lock, min value 0
    public void Unlock()
    {
        lockedCounter = Mathf.Max(lockedCounter - 1, 0);
    }
}
