/*
 * Shows one child panel at a time and steps forward or back through them, wrapping at both ends.
 */
using UnityEngine;

public class PanelRotator : MonoBehaviour {

    int currentIndex;

    GameObject[] panels;

	void Awake () {
        panels = new GameObject[transform.childCount];
	}

	void Start () {
        currentIndex = 0;
        for (int i = 0; i < transform.childCount; i++) {
            panels[i] = transform.GetChild(i).gameObject;
            // Only the first child starts visible.
            panels[i].SetActive(i == 0);
        }
	}

    public void ShowNextPanel() {
        panels[currentIndex].SetActive(false);
        currentIndex = (currentIndex + 1) % panels.Length;
        panels[currentIndex].SetActive(true);
    }

    public void ShowPreviousPanel() {
        panels[currentIndex].SetActive(false);
        // The C# remainder keeps the sign, so from index 0 this gives -1, which the next line
        // wraps to the last panel: with 3 panels, 0 becomes 2.
        currentIndex = (currentIndex - 1) % panels.Length;
        if (currentIndex < 0) currentIndex = panels.Length - 1;
        panels[currentIndex].SetActive(true);

    }
}
