using UnityEngine;

/// <summary>
/// Runs the coroutines that post GBLXAPIInterface's statements. GBLXAPIInterface makes one
/// on first use and keeps it across scenes.
/// </summary>
public class GBLXAPIRunner : MonoBehaviour
{
}
