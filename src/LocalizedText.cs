using TMPro;
using UnityEngine;

/// <summary>
/// Localizes a TextMeshProUGUI Component with the associated corresponding name in LocalizationManager.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    public string key;

    public TextMeshProUGUI text;

    private void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    void Start()
    {
        RefreshText();
    }

    public void RefreshText()
    {
        text.text = LocalizationManager.Instance.Get(key);
    }
}
