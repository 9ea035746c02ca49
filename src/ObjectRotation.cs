using UnityEngine;

public class ObjectRotation : MonoBehaviour
{
    // Variables
    private Vector3 rotation;
    [Range(-2, 2)]
    public float rotationX;
    [Range(-2, 2)]
    public float rotationY;
    [Range(-2, 2)]
    public float rotationZ;
    public bool localRotation;

    // Start is called before the first frame update
    void Start()
    {
        rotation = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        // Set rotation for this frame
        rotation.x += rotationX;
        rotation.y += rotationY;
        rotation.z += rotationZ;
        // Perform rotation
        if (localRotation == true)
            this.transform.localEulerAngles = rotation;
        else
            this.transform.eulerAngles = rotation;
    }
}
