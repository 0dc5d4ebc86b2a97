/*
 * Holds the speech boxes. Init creates a left box (true) and a right box (false) through UIManager
 * when none are assigned, then hides every box.
 */
using UnityEngine;

public class UISpeechController : MonoBehaviour
{
    public UISpeechBox[] speechBoxes;

    public GameObject boxAnchor;

    public void Init()
    {
        if (speechBoxes.Length == 0)
        {
            speechBoxes = new UISpeechBox[2];

            speechBoxes[0] = UIManager.instance.GetSpeechBox(this, true);
            speechBoxes[1] = UIManager.instance.GetSpeechBox(this, false);
        }

        for (int i = 0; i < speechBoxes.Length; i++)
        {
            speechBoxes[i].gameObject.SetActive(false);
        }
    }
}
