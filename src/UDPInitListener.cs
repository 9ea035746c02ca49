/*
 * A MonoBehaviour whose Start and Update bodies are empty.
 */
using UnityEngine;

public class UDPInitListener : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
