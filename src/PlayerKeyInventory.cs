/*
 * Tracks which key colors a player holds and mirrors them on the PlayerIcon found on the same
 * GameObject. The first key brings an inactive icon on screen and marks it active, while null keys
 * and duplicate colors are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerKeyInventory : MonoBehaviour
{
    private PlayerIcon playerIcon;
    private List<SwitchColor> keys = new List<SwitchColor>();

    void Awake()
    {
        playerIcon = GetComponent<PlayerIcon>();
    }

    public void AddKey(ObjectKey key)
    {
        if (key == null || keys.Contains(key.KeyColor))
        {
            return;
        }

        keys.Add(key.KeyColor);

        if (!playerIcon.IsActive)
        {
            playerIcon.AddPlayerIcon();
            playerIcon.SetAsActive();
        }
        playerIcon.AddKey(key);
    }

    public void RemoveKey(SwitchColor key)
    {
        playerIcon.RemoveKey(key);
        keys.Remove(key);
    }

    public bool HasKey(SwitchColor key)
    {
        return keys.Contains(key);
    }
	
	public void ClearKeys()
	{
		for (int i = 0; i < keys.Count; i++ )
		{
			playerIcon.RemoveKey(keys[i]);
		}
		keys.Clear();
	}
}
