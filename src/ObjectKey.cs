/*
 * Collectible key that spins about its local Z axis by a fixed step every frame. When a
 * Player-tagged collider with a key inventory enters, the key adds itself to that inventory and
 * destroys its object.
 */
using UnityEngine;

public class ObjectKey : MonoBehaviour, IColoredObject
{
    private const float ROTATION_SPEED = 1.0f;

    public Sprite keyIcon;
    public SwitchColor KeyColor;

    public Color Color
    {
        get
        {
            return KeyColor != null ? KeyColor.color : Color.white;
        }
    }

    /// <summary>
    /// Start runs as an endless coroutine; it ends only when the object is destroyed.
    /// </summary>
    private System.Collections.IEnumerator Start()
    {
        while (true)
        {
            transform.Rotate(0, 0, ROTATION_SPEED);

            yield return null;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        var playerKeyInventory = other.GetComponent<PlayerKeyInventory>();
        // A player already holding this color leaves the key in the world.
        if (playerKeyInventory == null || playerKeyInventory.HasKey(KeyColor))
        {
            return;
        }

        playerKeyInventory.AddKey(this);

        Destroy(gameObject);
    }
}
