/*
 * Shows a promotional panel of other titles: one large featured image plus up to three thumbnails
 * per page. The entries come from a static list that starts as a built-in default set and can be
 * replaced by a list fetched over HTTP. Start localizes the label and subscribes to language
 * changes, then Setup wires the hover and next-page buttons, fills the first page and starts the
 * download coroutine until one download succeeds. The coroutine merges the fetched records with
 * the known entries and rebuilds the page. While carouselActive is set, Update advances the
 * featured entry every six unscaled seconds until a hover or a next-page click stops the timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class CalneVelWidget : MonoBehaviour
{
    private const string thisGameName = "Hyper Knights";
    private const string referral = "hk";
    /// <summary>
    /// Seconds since the last automatic advance; zeroed on every page rebuild, so each change gets
    /// a full six seconds.
    /// </summary>
    private float timer = 0f;
    /// <summary>
    /// Index into the whole list, not into the current page; Update derives the page from it as
    /// selectedCarousel / 3.
    /// </summary>
    private int selectedCarousel = 0;
    /// <summary>
    /// Page p covers list indexes 3p to 3p+2.
    /// </summary>
    private int pageIndex = 0;
    /// <summary>
    /// Only ever cleared here, by hovering the featured image or by a next-page click, so automatic
    /// rotation stops for the life of the instance.
    /// </summary>
    private bool timedCarousel = true;
    /// <summary>
    /// Static so that after one successful download, widgets created later skip the fetch; a failed
    /// request leaves it false so the next Setup tries again.
    /// </summary>
    private static bool alreadyDownloaded = false;
    /// <summary>
    /// Shared by all instances; it is null only until the first Setup assigns the default set.
    /// </summary>
    private static List<CalneVelWidget_Game> CalneVelWidget_Games = null;
    /// <summary>
    /// Read only in Update; while it is false the timer neither counts nor advances.
    /// </summary>
    public static bool carouselActive = false;
    /// <summary>
    /// Kept in a field so OnDestroy removes the same delegate instance that Start added.
    /// </summary>
    private MyUtils.DelVoid DelCalneVelWidget_Label;

    /// <summary>
    /// The featured slot uses img and the thumbnails use imgSmall; a discount above zero shows a
    /// "-N%" sale badge.
    /// </summary>
    private class CalneVelWidget_Game {
        public string name;
        public string url;
        public Texture2D img;
        public Texture2D imgSmall;
        public int discount;

        public CalneVelWidget_Game(string name,string url,Texture2D img,Texture2D imgSmall,int discount){
            this.name = name;
            this.url = url;
            this.img = img;
            this.imgSmall = imgSmall;
            this.discount = discount;
        }
    }

    void Start()
    {
        // Sets the font as well as the text, because a change of language may need a different
        // font.
        DelCalneVelWidget_Label = delegate
        {
            transform.Find("Label_MoreGames").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_MoreGames").GetComponent<Text>().text = Localization.GetString(Localization.Key.MoreCalneVelStudiosGames);
        };

        DelCalneVelWidget_Label();

        Localization.onChangeLanguage += DelCalneVelWidget_Label;

        Setup();
    }

    void OnDestroy()
    {
        // Guards against a widget that is destroyed before Start has assigned the delegate.
        if (DelCalneVelWidget_Label != null)
        {
            Localization.onChangeLanguage -= DelCalneVelWidget_Label;
        }
    }

    void Update () {
        if (!carouselActive) {
            return;
        }
        if(timedCarousel){
            timer += Time.unscaledDeltaTime;
            if(timer >= 6f){
                timer = 0;
                // Example with four entries: at 2 the index steps to 3, page 3/3=1 differs from 0,
                // so page 1 is built; the next step wraps 4%4=0 and returns to page 0.
                selectedCarousel = (selectedCarousel+1) % (CalneVelWidget_Games.Count);
                int prevPageIndex = selectedCarousel / 3;
                if(prevPageIndex != pageIndex){
                    pageIndex = prevPageIndex;
                    // The rebuild features the first entry of the new page, which is the entry
                    // just selected, and zeroes the timer.
                    CalneVelWidget_SetupGameArray(CalneVelWidget_Games);
                }

                CalneVelWidget_DisplayGame(CalneVelWidget_Games[selectedCarousel]);
            }
        }
    }

    void Setup(){
        Transform mAnchor = transform;

        GameObject objDescription = mAnchor.Find("VisualGame_Over").gameObject;
        objDescription.SetActive(false);

        // Hovering shows the overlay and stops rotation; moving the pointer out only hides the
        // overlay again.
        mAnchor.Find("VisualGame").GetComponent<CalneVelWidget_Button_UI>().MouseOverOnceFunc = () => {
            objDescription.SetActive(true);

            timedCarousel = false;
        };
        mAnchor.Find("VisualGame").GetComponent<CalneVelWidget_Button_UI>().MouseOutOnceFunc = () => {
            objDescription.SetActive(false);
        };

        //next page
        mAnchor.Find("NextGames").GetComponent<CalneVelWidget_Button_UI>().ClickFunc = () => {
            if(CalneVelWidget_Games.Count > 3){
                // Example: seven entries give CeilToInt(7/3.0)=3 pages, so pageIndex cycles
                // 0,1,2,0; with three or fewer entries the click does nothing.
                pageIndex = (pageIndex+1) % Mathf.CeilToInt(CalneVelWidget_Games.Count*1.0f/3);
                CalneVelWidget_SetupGameArray(CalneVelWidget_Games);

                timedCarousel = false;
            }
        };
        // Stays hidden until the download coroutine ends, which shows it only when the list has
        // more than three entries.
        mAnchor.Find("NextGames").gameObject.SetActive(false);


        // The defaults are built once per process; later instances reuse whatever the static list
        // holds, including a downloaded set.
        if(CalneVelWidget_Games == null){
            //DEFAULT SET
            List<CalneVelWidget_Game> games = new List<CalneVelWidget_Game>{
                new CalneVelWidget_Game(
                    "Blueprint Tycoon",
                    "http://www.product-one.example/",
                    (Texture2D)Resources.Load("CalneVelWidget/BlueprintTycoon"),
                    (Texture2D)Resources.Load("CalneVelWidget/BlueprintTycoon_Small"),
                    0
                ),
                new CalneVelWidget_Game(
                    "Game Corp DX",
                    "http://www.studio-portal.example/",
                    (Texture2D)Resources.Load("CalneVelWidget/GameCorpDX"),
                    (Texture2D)Resources.Load("CalneVelWidget/GameCorpDX_Small"),
                    0
                ),
                new CalneVelWidget_Game(
                    "Survivor Squad Gauntlets",
                    "http://www.product-three.example/edition2/",
                    (Texture2D)Resources.Load("CalneVelWidget/SurvivorSquadGauntlets"),
                    (Texture2D)Resources.Load("CalneVelWidget/SurvivorSquadGauntlets_Small"),
                    0
                ),
                new CalneVelWidget_Game(
                    "Survivor Squad",
                    "http://www.product-three.example/index2.html",
                    (Texture2D)Resources.Load("CalneVelWidget/SurvivorSquad"),
                    (Texture2D)Resources.Load("CalneVelWidget/SurvivorSquad_Small"),
                    0
                )
            };

            CalneVelWidget_Games = games;
        }
        CalneVelWidget_SetupGameArray(CalneVelWidget_Games);
        selectedCarousel = 0;

        //DOWNLOAD UPDATED SET
        if(!alreadyDownloaded){
           StartCoroutine(CalneVelWidget_Download());
        }
    }

    /// <summary>
    /// Expects newline-separated records whose '#'-separated fields are name, link, image base name
    /// and discount; a record with fewer than four fields is skipped.
    /// </summary>
    IEnumerator CalneVelWidget_Download() {
        string url = "http://www.studio-portal.example/widget";

    	// Start download
        WWW www = new WWW(url);

        // Wait for download to complete
        yield return www;
        List<CalneVelWidget_Game> downloadedList = null;
        // On error downloadedList stays null, so the current list is kept.
        if (www.error != null)
        {
        	Debug.Log("Could not contact Endless Widget");
        } else {
            Debug.Log("Endless Widget Downloaded");
            alreadyDownloaded = true;

            downloadedList = new List<CalneVelWidget_Game>();
            string[] split = www.text.Split(new string[] { "\n" }, StringSplitOptions.None);

            foreach(string splitThis in split){
                string[] content = splitThis.Split(new string[] { "#" }, StringSplitOptions.None);
                if(content.Length >= 4){
                    bool found = false;
                    // A known entry is matched by name and reused with its loaded textures, with
                    // only its discount updated; known entries missing from the response drop out
                    // of the new list.
                    for(int i = 0; i < CalneVelWidget_Games.Count; i++){
                        CalneVelWidget_Game game = CalneVelWidget_Games[i];
                        if(game.name==content[0]){//already exists
                            found = true;
                            if(game.discount!=int.Parse(content[3])){
                                game.discount = int.Parse(content[3]);
                            }
                            downloadedList.Add(game);
                        }
                    }
                    // An unknown name becomes a new entry, except the record whose name equals
                    // thisGameName.
                    if(!found && content[0]!=thisGameName){
                        // Starts as a 1x1 texture; if the request fails it keeps that size, and
                        // the entry is still added.
                        Texture2D img = new Texture2D(1,1,TextureFormat.ARGB32,true);
                        // Both images are awaited in turn, so each new entry costs two sequential
                        // requests before the next record is parsed.
                        WWW wwwImage = new WWW("http://www.studio-portal.example/Widget/" + content[2] + ".png");
                        yield return wwwImage;
                        if(wwwImage.error == null)//recover failures silently
                            wwwImage.LoadImageIntoTexture(img);

                        Texture2D imgSmall = new Texture2D(1,1,TextureFormat.ARGB32,true);
                        wwwImage = new WWW("http://www.studio-portal.example/Widget/" + content[2] + "_Small.png");
                        yield return wwwImage;
                        if(wwwImage.error == null)//recover failures silently
                            wwwImage.LoadImageIntoTexture(imgSmall);

                        downloadedList.Add(new CalneVelWidget_Game(
                            content[0],
                            content[1],
                            img,
                            imgSmall,
                            int.Parse(content[3])
                        ));
                    }
                }
            }

        }

        // An empty result, for example a response with no valid records, keeps the current list
        // even though alreadyDownloaded is already true.
        if(downloadedList!=null && downloadedList.Count>0){
            CalneVelWidget_Games = downloadedList;
        }

        
        // Runs after both outcomes, so a failed download also reveals the button when the default
        // set has more than three entries.
        transform.Find("NextGames").gameObject.SetActive(CalneVelWidget_Games.Count > 3);

        CalneVelWidget_SetupGameArray(CalneVelWidget_Games);
        selectedCarousel = 0;
    }

    /// <summary>
    /// Fills the thumbnail slots for pageIndex, then features the page's first entry and zeroes the
    /// timer; with four entries page 1 shows index 3 in slot 0 and leaves slots 1 and 2 hidden.
    /// </summary>
    void CalneVelWidget_SetupGameArray(List<CalneVelWidget_Game> games){
        Transform mAnchor = transform;

        // All three slots are hidden first so that slots past the end of the list stay hidden.
        mAnchor.Find("VisualGame_Small_" + 0).gameObject.SetActive(false);
        mAnchor.Find("VisualGame_Small_" + 1).gameObject.SetActive(false);
        mAnchor.Find("VisualGame_Small_" + 2).gameObject.SetActive(false);

        int indexTemp = 0;
        for(int i = pageIndex*3; i < pageIndex*3 + 3; i++){
            if(i >= games.Count)
                break;
            // Declared inside the loop, so each click handler captures its own entry.
            CalneVelWidget_Game game = games[i];

            mAnchor.Find("VisualGame_Small_" + indexTemp).GetComponent<Image>().sprite = Sprite.Create(game.imgSmall,new Rect(0.0f,0.0f,game.imgSmall.width,game.imgSmall.height),new Vector2(0.5f,0.5f));
            mAnchor.Find("VisualGame_Small_" + indexTemp).gameObject.SetActive(true);
            mAnchor.Find("VisualGame_Small_" + indexTemp).GetComponent<CalneVelWidget_Button_UI>().ClickFunc = () => { 
                CalneVelWidget_DisplayGame(game);
            };

            
            Transform saleTr = mAnchor.Find("VisualGame_Small_" + indexTemp).Find("Sale");
            if(game.discount > 0){
                saleTr.gameObject.SetActive(true);
                saleTr.Find("Discount").GetComponent<Text>().text = "-" + game.discount + "%";
            } else {
                saleTr.gameObject.SetActive(false);
            }

            indexTemp++;
        }

        CalneVelWidget_DisplayGame(games[pageIndex*3]);

        timer = 0f;
    }

    /// <summary>
    /// Shows the entry in the large slot, sets its sale badge and rebinds the click to open the
    /// entry's link.
    /// </summary>
    void CalneVelWidget_DisplayGame(CalneVelWidget_Game game){
        Transform mAnchor = transform;
        Transform visualGame = mAnchor.Find("VisualGame");
        Transform saleTr = visualGame.Find("Sale");

        visualGame.GetComponent<Image>().sprite = Sprite.Create(game.img,new Rect(0.0f,0.0f,game.img.width,game.img.height),new Vector2(0.5f,0.5f));
        if(game.discount > 0){
            saleTr.gameObject.SetActive(true);
            saleTr.Find("Discount").GetComponent<Text>().text = "-" + game.discount + "%";
        } else {
            saleTr.gameObject.SetActive(false);
        }
        
        visualGame.GetComponent<CalneVelWidget_Button_UI>().ClickFunc = () => { 
            // Only absolute http or https links are opened, with "?r=" and the referral code
            // appended; any other link makes the click do nothing.
            if(IsWebUrl(game.url)){
                Application.OpenURL(game.url + "?r="+referral);
            }
        };
    }

    /// <summary>
    /// Returns false for null, empty or relative strings and for any scheme other than http or
    /// https.
    /// </summary>
    private static bool IsWebUrl(string url){
        Uri uri;
        if(string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri)){
            return false;
        }
        return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
    }

    
}
