/*
 * Shows a scrolling strip of trending Workshop thumbnails on the main menu. If no download has
 * succeeded yet, Awake and Show start a coroutine. It fetches the browse page, cuts image
 * addresses out of its HTML, and loads each image into a static list shared across instances. Once
 * a download succeeds, alreadyDownloaded stops further downloads. Show and the end of a download
 * both rebuild the strip, whose items scroll left and wrap around. Pressing Menu_Next while the
 * options window is hidden opens the Workshop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_WorkshopShowcase : MonoBehaviour {

    private static Window_WorkshopShowcase instance;

    /// <summary>
    /// Static so the thumbnails and the download flag survive this window being destroyed and a new
    /// one created.
    /// </summary>
    private static List<Texture2D> workshopThumbnailList = new List<Texture2D>();
    private static bool alreadyDownloaded = false;

    public Transform pfWindow_WorkshopShowcase_Single;

    private Transform container;
    private MyUtils.DelVoid languageUpdate;

    private void Awake() {
        instance = this;

        languageUpdate = delegate () {
            transform.Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.BrowseWorkshop).ToUpper();
        };
        languageUpdate();
        Localization.onChangeLanguage += languageUpdate;

        container = transform.Find("Container_Mask").Find("Container");
        // Clears anything left in the container so that only generated thumbnails appear.
        MyUtils.DestroyChildren(container);

        if (!alreadyDownloaded) {
            StartCoroutine(WorkshopShowcase_Download());
        }



        Hide();
    }

    private void OnChangeInput() {
        transform.Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
    }

    /// <summary>
    /// Subscribed in Start and removed in OnDestroy. The icon shows whatever sprite InputHandler
    /// returns for Menu_Next.
    /// </summary>
    private void Start() {
        OnChangeInput();
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= languageUpdate;
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void PrintThumbnails() {
        MyUtils.DestroyChildren(container);
        float thumbnailWidth = 96f;
        float margin = 12f;
        // Width of one full cycle. With 5 thumbnails it is 5 × (96 + 12) = 540.
        float totalWidth = workshopThumbnailList.Count * (thumbnailWidth + margin);
        for (int i = 0; i < workshopThumbnailList.Count; i++) {
            Transform singleWorkshopItem = Instantiate(pfWindow_WorkshopShowcase_Single);
            singleWorkshopItem.SetParent(container, false);
            Vector2 startPos = new Vector2((thumbnailWidth + margin) * i, 0);
            Vector2 pos = startPos;
            RectTransform rectTransform = singleWorkshopItem.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = startPos;
            singleWorkshopItem.Find("Image").GetComponent<RawImage>().texture = workshopThumbnailList[i];

            // Each item moves left 100 units per second. Once it passes -430 it jumps right by
            // totalWidth (with 5 items, -430.5 becomes 109.5), so the strip loops. The delegate
            // returns true once the item is destroyed, for example by DestroyChildren on the next
            // rebuild.
            FunctionUpdater.NewFunc(delegate () {
                if (rectTransform == null) {
                    return true;
                }
                pos = pos + new Vector2(-100f, 0) * Time.deltaTime;
                if (pos.x < -430f) {
                    pos += new Vector2(totalWidth, 0);
                }
                rectTransform.anchoredPosition = pos;
                return false;
            }, string.Empty);

            
        }
        
    }

    private void Update() {
        if (!Window_Options.IsVisible()) {
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
                Analytics.CustomEvent("mainMenu_workshopShowcase");
                SteamManager.ShowWorkshop();
            }
        }
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        PrintThumbnails();
        if (!alreadyDownloaded) {
            StartCoroutine(WorkshopShowcase_Download());
        }
    }

    private IEnumerator WorkshopShowcase_Download() {
        string url = "http://steamcommunity.com/workshop/browse/?appid=YOUR_STEAM_APP_ID&browsesort=trend&section=readytouseitems&actualsort=trend&p=1&days=7";
        Debug.Log("Downloading Workshop Showcase...");
        WWW www = new WWW(url);


        yield return www;

        // The list is replaced before the error check. A failed request therefore leaves it empty
        // and alreadyDownloaded false, so the next Show tries again.
        workshopThumbnailList = new List<Texture2D>();
        if (www.error != null) { 
            Debug.Log("Could not contact Steam Workshop Showcase");
        }
        else { 
            Debug.Log("Steam Workshop Showcase downloaded");
            alreadyDownloaded = true;
            string htmlCode = www.text;

            int cycleProtection = 0;
            // Each pass cuts the text past the next preview image tag and its src=" attribute,
            // then takes everything up to the closing quote as the image address. cycleProtection
            // caps this at 100 images.
            while (htmlCode.IndexOf("<img class=\"workshopItemPreviewImage") != -1 && cycleProtection < 100) {
                cycleProtection += 1;
                string textToFind = "<img class=\"workshopItemPreviewImage";
                htmlCode = htmlCode.Substring(htmlCode.IndexOf(textToFind) + textToFind.Length);
                textToFind = "src=\"";
                htmlCode = htmlCode.Substring(htmlCode.IndexOf(textToFind) + textToFind.Length);
                string imageUrl = htmlCode.Substring(0, htmlCode.IndexOf("\""));
                Texture2D img = new Texture2D(1, 1, TextureFormat.ARGB32, true);
                WWW wwwImage = new WWW(imageUrl);
                yield return wwwImage;
                // A failed image still adds its blank 1x1 texture, so each found tag produces one
                // thumbnail.
                if (wwwImage.error == null) {
                    wwwImage.LoadImageIntoTexture(img); // Texture Data is now set.
                }
                workshopThumbnailList.Add(img);
            }

            // If the window is hidden, the strip is built on the next Show instead.
            if (gameObject.activeSelf) {
                PrintThumbnails();
            }
        }
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Static entry points forward to the instance set in Awake.
    /// </summary>
    public static void Hide() {
        instance.Hide_Instance();
    }

    public static void Show() {
        instance.Show_Instance();
    }

}
