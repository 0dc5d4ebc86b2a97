/*
 * Waits half a second, starts loading the Main scene asynchronously, then cycles a dotted
 * "LOADING" label. The label changes every second from one dot to two to three, then back to one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class UIInit : MonoBehaviour
{
    public UILabel loadingLabel;

	void Start()
    {
        StartCoroutine(WaitLoading());
	}

    IEnumerator WaitLoading()
    {
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadSceneAsync("Main");

        string suffix = ".";
        while (true)
        {
            yield return new WaitForSeconds(1f);
            loadingLabel.text = "LOADING" + suffix;
            if (suffix == "...")
                suffix = string.Empty;
            suffix += ".";
        }
    }
}
