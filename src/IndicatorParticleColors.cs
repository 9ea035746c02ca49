/*
 * Holds particle colours for four environments, built from hex strings, and exposes the component
 * through a static Instance.
 */
using UnityEngine;

public class IndicatorParticleColors : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this field, so with several instances it points to whichever woke
    /// last. It is null before any has woken.
    /// </summary>
    private static IndicatorParticleColors instance;
    public static IndicatorParticleColors Instance => instance;

    public Color forestColor = DIGUtil.HexToColor("F2F17E");
    public Color caveColor = DIGUtil.HexToColor("36F2B0");
    public Color castleColor = DIGUtil.HexToColor("EDDF8C");
    public Color desertColor = DIGUtil.HexToColor("008000");

    private void Awake()
    {
        instance = this;
    }
}
