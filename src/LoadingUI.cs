/*
 * Sets up the loading screen with a localized, upper-cased "...loading" label, and shows the bar
 * only for asynchronous loads. Each LateUpdate, it stretches the inner bar's x scale to Loader's
 * progress value.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour
{

    private void Awake()
    {

        this.transform.Find("Loading_Label").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("Loading_Label").GetComponent<Text>().text = (Localization.GetString(Localization.Key.Loading) + "...").ToUpper();
        this.transform.Find("Loading_Bar").gameObject.SetActive(Loader.loadAsync);
    }

    private void LateUpdate()
    {
        if (Loader.loadAsync)
        {
            this.transform.Find("Loading_Bar").Find("BarIn").localScale = new Vector3(Loader.GetLoadingProgress(), 1f, 1f);
        }
    }
}
