/*
 * Drives the post-battle results window: it reads the static totals in MapResults and GameState,
 * fills the text fields, animates the title, ticks the experience bar up to the player's current
 * experience, and lays out one row per hero with the panel resized to fit. The component acts as a
 * singleton: Awake caches the child lookups, stores itself in the static instance field and hides
 * itself, and the static Show later calls Show_Instance to fill and reveal the window. Holding the
 * Counter button while the window is active loads the Overmap scene. On victory a white flash,
 * looping glows and confetti are added. When the Twitch bot is enabled, chat viewers can claim one
 * bonus gold or experience drop each before two countdowns run out.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Window_MapResults : MonoBehaviour {
	
	
    /// <summary>
    /// Assigned only in Awake, and only when Overmap.AlreadyRanInit() is true. Show and IsVisible
    /// dereference it, so they rely on that Awake having run.
    /// </summary>
    public static Window_MapResults instance;

    /// <summary>
    /// Prefab cloned once per hero row in Show_Instance and positioned by anchoredPosition.
    /// </summary>
    public Transform pfWindow_MapResults_Hero;
    /// <summary>
    /// Prefab for the floating "+amount name" text created by each accepted Twitch drop. It needs a
    /// RectTransform and a Text component.
    /// </summary>
    public Transform pfUIPopup;
	
    private Text titleText;
    private Text friendlyKillsText;
    private Text friendlyDeathsText;
    private Text enemyKillsText;
    private Text enemyDeathsText;
    private Text playerKillsText;
    private Text playerDeathsText;
    private Text friendlyArmySoldierAmountText;
    private Text enemyArmySoldierAmountText;
    private Text goldScavengedText;
    private Transform info;
    private Transform friendlyContainer;
    private Transform enemyContainer;
    private Transform friendlyHeroContainer;
    private Transform enemyHeroContainer;
    private Transform backButtonOver;
    /// <summary>
    /// Hold progress of the back button, from 0 up to about 1. Update uses it as the vertical scale
    /// of the Button_B_Over overlay, so the overlay fills as the button is held.
    /// </summary>
    private float backButtonSize;


    // Twitch Bot bonus drops
    private float twitch_goldTimer, twitch_experienceTimer;
    /// <summary>
    /// Length in seconds of each bonus countdown. Each accepted drop shortens its countdown by 0.5
    /// seconds.
    /// </summary>
    private float twitch_goldTimerMax, twitch_experienceTimerMax;
    /// <summary>
    /// Running bonus totals. They are added to the MapResults amounts in the labels and shown as
    /// the final value when the countdown ends.
    /// </summary>
    private int twitchGold, twitchExperience;
    /// <summary>
    /// Viewers who have already claimed a drop. Both handlers add the name to both lists, so each
    /// viewer gets one drop of either kind per showing.
    /// </summary>
    private List<string> twitchGold_UsernameList, twitchExperience_UsernameList;

    /// <summary>
    /// Holds the same delegate that was added to onChangeLanguage, so OnDestroy can remove exactly
    /// that one. It stays null if Awake returned early.
    /// </summary>
    private MyUtils.DelVoid updateTextHandler;

    private void Awake() {
        
        // If this returns early, no references are cached and instance is left unassigned.
        if (!Overmap.AlreadyRanInit()) return;
        // Sets the font and the upper-cased localized text of each static label. Stat labels get a
        // trailing colon.
        MyUtils.DelVoid UpdateText = () => {
            transform.Find("Label_Kills")                                             .GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_Deaths")                                            .GetComponent<Text>().font = Localization.GetFont();
            transform.Find("FriendlyContainer").Find("Friendly").Find("Text")         .GetComponent<Text>().font = Localization.GetFont();
            transform.Find("EnemyContainer")   .Find("Enemy")   .Find("Text")         .GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Info")             .Find("ComboPoints")    .Find("Label") .GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Info")             .Find("UpgradePoints")  .Find("Label") .GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Info")             .Find("PlayerLevel")     .Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Info")             .Find("PlayerExperience").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Info")             .Find("GoldScavenged")  .Find("Label") .GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_Kills")                                             .GetComponent<Text>().text = Localization.GetString(Localization.Key.Kills         ).ToUpper();
            transform.Find("Label_Deaths")                                            .GetComponent<Text>().text = Localization.GetString(Localization.Key.Deaths        ).ToUpper();
            transform.Find("FriendlyContainer").Find("Friendly").Find("Text")         .GetComponent<Text>().text = Localization.GetString(Localization.Key.FriendlyUnits ).ToUpper();
            transform.Find("EnemyContainer")   .Find("Enemy")   .Find("Text")         .GetComponent<Text>().text = Localization.GetString(Localization.Key.EnemyUnits    ).ToUpper();
            transform.Find("Info")             .Find("ComboPoints")    .Find("Label") .GetComponent<Text>().text = Localization.GetString(Localization.Key.ComboPoints   ).ToUpper() + ":";
            transform.Find("Info")             .Find("UpgradePoints")  .Find("Label") .GetComponent<Text>().text = Localization.GetString(Localization.Key.UpgradePoints ).ToUpper() + ":";
            transform.Find("Info")             .Find("PlayerLevel")     .Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Level         ).ToUpper() + ":";
            transform.Find("Info")             .Find("PlayerExperience").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Experience    ).ToUpper() + ":";
            transform.Find("Info")             .Find("GoldScavenged")  .Find("Label") .GetComponent<Text>().text = Localization.GetString(Localization.Key.Gold          ).ToUpper() + ":";
        };
        UpdateText();
        // Re-runs the label refresh whenever the language changes; it is unsubscribed in
        // OnDestroy.
        Localization.onChangeLanguage += UpdateText;
        updateTextHandler = UpdateText;
        instance = this;
        // Resets the window's position relative to its parent, so it shows at the parent's origin
        // wherever it was placed in the scene.
        transform.localPosition = Vector3.zero;

        titleText = transform.Find("TitleText").GetComponent<Text>();
        friendlyContainer = transform.Find("FriendlyContainer");
        enemyContainer = transform.Find("EnemyContainer");
        friendlyKillsText  = friendlyContainer.Find("Friendly") .Find("KillsText") .GetComponent<Text>();
        friendlyDeathsText = friendlyContainer.Find("Friendly") .Find("DeathsText").GetComponent<Text>();
        enemyKillsText     = enemyContainer.   Find("Enemy")    .Find("KillsText") .GetComponent<Text>();
        enemyDeathsText    = enemyContainer.   Find("Enemy")    .Find("DeathsText").GetComponent<Text>();
        playerKillsText    = friendlyContainer.Find("Player")   .Find("KillsText") .GetComponent<Text>();
        playerDeathsText   = friendlyContainer.Find("Player")   .Find("DeathsText").GetComponent<Text>();

        friendlyArmySoldierAmountText = transform.Find("FriendlyArmy").Find("SoldierAmountText").GetComponent<Text>();
        enemyArmySoldierAmountText    = transform.Find("EnemyArmy")   .Find("SoldierAmountText").GetComponent<Text>();

        info = transform.Find("Info");
        goldScavengedText = info.Find("GoldScavenged").Find("Text").GetComponent<Text>();

        backButtonOver = transform.Find("Button_B").Find("Button_B_Over");

        friendlyHeroContainer = friendlyContainer.Find("HeroContainer");
        enemyHeroContainer    = enemyContainer.   Find("HeroContainer");
        
        // Set Player Name
        friendlyContainer.Find("Player").Find("Text").GetComponent<Text>().text = GameState.playerInfo.playerName;

        // The window starts inactive. Unity skips Update on inactive objects, and Start (which
        // subscribes OnChangeInput) runs only once the object is first activated by Show.
        Hide_Instance();
    }

    private void OnChangeInput() {
        // Shows the sprite for the Counter action, the same action Update checks for the
        // hold-to-leave gesture.
        transform.Find("Button_B").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Counter);
    }

    private void Start() { InputHandler.onChangeInput += OnChangeInput; }

    /// <summary>
    /// While Counter is held, progress grows at 2 per second, so about half a second of holding
    /// reaches 1 and loads "Overmap". Releasing the button at any point resets progress to 0.
    /// </summary>
    private void Update() {
        if (InputHandler.GetButton(InputHandler.ButtonAction.Counter)) {
            backButtonSize+=Time.deltaTime * 2f;
            if (backButtonSize >= 1f) {
                Loader.Load("Overmap");
            }
        } else {
            backButtonSize=0f;
        }
        backButtonOver.localScale = new Vector3(1, backButtonSize);
    }


    /// <summary>
    /// Fills the window from MapResults each time it is shown, rebuilding any hero rows and
    /// animations left from an earlier showing.
    /// </summary>
    private void Show_Instance() {
        OnChangeInput();
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(myNameSpace.Sound.Open_Map);
        
        // Clears the death and combo slowdowns, so scaled-time animations such as the experience
        // tick run at normal speed behind the results.
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Player_Dead);
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);
        Player.StopSoundFootsteps();

        if (MapResults.friendlyWin) {
            Sound_Manager.PlaySound(myNameSpace.Sound.Victory);
            titleText.font = Localization.GetFont(Localization.Key.Victory);
            titleText.text = Localization.GetString(Localization.Key.Victory).ToUpper();
            Color endColor   = MyUtils.GetColor255(  0, 149, 255, 255);
            Color startColor = MyUtils.GetColor255(255, 255, 255, 255);
            titleText.color = startColor;
            // The title turns from white to the victory color over 0.5 seconds, starting after a
            // 0.5-second delay.
            LeanTween.textColor(titleText.GetComponent<RectTransform>(), endColor, 0.5f).setDelay(0.5f);
            
            // Three chained scale tweens with delays of 0, 0.03 and 0.06 seconds stretch the
            // window vertically, then widen it, then ease it back to normal size.
            LeanTween.scale(gameObject, new Vector3(1f, 1.3f), 0.03f).setEase(LeanTweenType.linear);
            LeanTween.scale(gameObject, new Vector3(1.3f, 1.15f), 0.03f).setEase(LeanTweenType.linear).setDelay(0.03f);
            LeanTween.scale(gameObject, new Vector3(1f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuint).setDelay(0.06f);
        } else {
            Sound_Manager.PlaySound(myNameSpace.Sound.Defeat);
            titleText.font = Localization.GetFont(Localization.Key.Defeat);
            titleText.text = Localization.GetString(Localization.Key.Defeat).ToUpper();
            Color endColor   = MyUtils.GetColor255(156,  0,  0, 255);
            Color startColor = MyUtils.GetColor255(255, 255, 255, 255);
            titleText.color = startColor;
            // On defeat the color fade starts at once, and the window does not get the scale
            // effect.
            LeanTween.textColor(titleText.GetComponent<RectTransform>(), endColor, 0.5f);
        }
        
        friendlyKillsText.text  = "" + MapResults.friendlyKills;
        friendlyDeathsText.text = "" + MapResults.friendlyDeaths;
        enemyKillsText.text     = "" + MapResults.enemyKills;
        enemyDeathsText.text    = "" + MapResults.enemyDeaths;
        playerKillsText.text    = "" + MapResults.playerKills;
        playerDeathsText.text   = "" + MapResults.playerDeaths;
        // Army sizes read as "start -> end", for example "50 -> 32".
        friendlyArmySoldierAmountText.text = "" + MapResults.friendlyArmyStart + " -> " + MapResults.friendlyArmyEnd;
        enemyArmySoldierAmountText   .text = "" + MapResults.enemyArmyStart    + " -> " + MapResults.enemyArmyEnd   ;
        goldScavengedText.text = "+" + MapResults.goldScavengedAmount;
        info.Find("PlayerExperience").Find("Text").GetComponent<Text>().text = "+" + MapResults.experienceGained;
        info.Find("PlayerLevel").Find("Text").GetComponent<Text>().text = "" + GameState.playerInfo.level;

        info.Find("UpgradePoints").Find("Text").GetComponent<Text>().text = "" + GameState.playerInfo.upgradePoints;
        info.Find("ComboPoints")  .Find("Text").GetComponent<Text>().text = "" + GameState.comboInfo.comboPoints;
        
        MapResults.ExperienceAnim experienceAnim = MapResults.experienceAnim;
        // Number of level-ups during this battle. A zero gain leaves the "Add" field empty rather
        // than showing "+0".
        int levelDeltaAdd = experienceAnim.lastLevel - experienceAnim.startLevel;
        info.Find("PlayerLevel")   .Find("Add").GetComponent<Text>().text = levelDeltaAdd ==0?"":"+" + levelDeltaAdd;
        info.Find("UpgradePoints") .Find("Add").GetComponent<Text>().text = experienceAnim.upgradePoints ==0?"":"+" + experienceAnim.upgradePoints;
        info.Find("ComboPoints")   .Find("Add").GetComponent<Text>().text = experienceAnim.comboPoints ==0?"":"+" + experienceAnim.comboPoints;
        // The multiply by 1f makes this a float division. For example, 30 experience of a 120
        // maximum gives a bar scale of 0.25.
        Vector3 experienceBarSize = new Vector3(experienceAnim.startLevelExp * 1f / GameState.playerInfo.GetExperienceMax(experienceAnim.startLevel), 1f);
        info.Find("ExperienceBar").Find("ExperienceBar").Find("Bar").localScale = experienceBarSize;
        info.Find("ExperienceBar").Find("Experience").GetComponent<Text>().text = "" + experienceAnim.startLevelExp + "/" + GameState.playerInfo.GetExperienceMax(experienceAnim.startLevel);
        // Levels are stored zero-based and shown one-based. This overwrites the value written a
        // few lines above, so the label starts at the level held before the battle.
        info.Find("PlayerLevel").Find("Text").GetComponent<Text>().text = "" + (experienceAnim.startLevel+1);
              
        info.Find("ExtraMessage").GetComponent<Text>().font = Localization.GetFont();
        info.Find("ExtraMessage").GetComponent<Text>().text = experienceAnim.extraMessage;

        float experience = experienceAnim.startLevelExp;
        int   experienceMax = GameState.playerInfo.GetExperienceMax(experienceAnim.startLevel);
        int   level = experienceAnim.startLevel;
        float timer = .5f;
        float timerInc = .04f;
        // The more experience was gained, the faster the bar ticks. For example, 150 gained gives
        // 0.03 seconds per point, and 350 gained gives 0.01. Every run also waits 0.5 seconds
        // before the first tick.
        if (MapResults.experienceGained >= 100) timerInc = .03f;
        if (MapResults.experienceGained >= 200) timerInc = .02f;
        if (MapResults.experienceGained >= 300) timerInc = .01f;
        // At max level the bar stays at its starting state and no tick animation is created.
        if (GameState.playerInfo.IsMaxLevel(level)) {
            info.Find("PlayerLevel").Find("Text").GetComponent<Text>().text = "" + (level+1);
            info.Find("ExperienceBar").Find("ExperienceBar").Find("Bar").localScale = experienceBarSize;
            info.Find("ExperienceBar").Find("Experience").GetComponent<Text>().text = "" + experience + "/" + experienceMax;
        } else {
            // Runs each frame until it returns true. The local level and experience count up one
            // point at a time until they reach the live GameState values, so later Twitch
            // experience drops extend the animation.
            FunctionUpdater.NewFunc(() => {
                // Stops the animation once the counted level reaches the max, even if the player's
                // experience is higher.
                if (GameState.playerInfo.IsMaxLevel(level)) return true;

                if (level < GameState.playerInfo.level || (level == GameState.playerInfo.level && experience < GameState.playerInfo.experience)) {
                    // Uses scaled time, unlike the Twitch countdowns, so a slowed time scale also
                    // slows the tick.
                    timer -= Time.deltaTime;
                    if (timer <= 0) {
                        timer += timerInc;
                        experience += 1;
                        Sound_Manager.PlaySound(myNameSpace.Sound.ExperienceTick);
                        // Experience rises by exactly 1 per tick, so it hits the maximum exactly.
                        // It then resets to 0, the level goes up, and the next level's maximum is
                        // fetched.
                        if (experience >= experienceMax) {
                            Sound_Manager.PlaySound(myNameSpace.Sound.Ding);
                            experience = 0f;
                            level++;
                            info.Find("PlayerLevel").Find("Text").GetComponent<Text>().text = "" + (level+1);
                            experienceMax = GameState.playerInfo.GetExperienceMax(level);
                        }
                        experienceBarSize.x = experience / experienceMax;
                        info.Find("ExperienceBar").Find("ExperienceBar").Find("Bar").localScale = experienceBarSize;
                        info.Find("ExperienceBar").Find("Experience").GetComponent<Text>().text = "" + experience + "/" + experienceMax;
                    }
                }
                return false;
            }, "");
        }
            
        // Clears hold progress, so a button held before the window opened does not carry over.
        backButtonSize = 0f;
        backButtonOver.localScale = new Vector3(1, backButtonSize);

        // Removes rows left from an earlier showing before the friendly heroes are listed.
        MyUtils.DestroyChildren(friendlyHeroContainer);
        int n = 0;
        foreach (MapResults.HeroStats heroStats in MapResults.heroStatsList) {
            if (!heroStats.overmapHero.IsEnemy()) {
                Transform heroTransform = Instantiate(pfWindow_MapResults_Hero);
                heroTransform.SetParent(friendlyHeroContainer, false);
                // Rows stack downward 23 units apart, so n ends equal to the number of friendly
                // heroes.
                Vector2 heroPos = new Vector2(0, -23*n);
                heroTransform.GetComponent<RectTransform>().anchoredPosition = heroPos;
                heroTransform.Find("Name").GetComponent<Text>().text = heroStats.overmapHero.heroInfo.GetName();
                heroTransform.Find("KillsText").GetComponent<Text>().text = "" + heroStats.kills;
                heroTransform.Find("DeathsText").GetComponent<Text>().text = "" + heroStats.deaths;
                n++;
            }
        }
        
        // The enemy block moves up 23 units per friendly row. For example, 2 friendly heroes place
        // it at y = 110 - 46 = 64.
        enemyContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 110-23*n);
        MyUtils.DestroyChildren(enemyHeroContainer);
        n = 0;
        foreach (MapResults.HeroStats heroStats in MapResults.heroStatsList) {
            if (heroStats.overmapHero.IsEnemy()) {
                Transform heroTransform = Instantiate(pfWindow_MapResults_Hero);
                heroTransform.SetParent(enemyHeroContainer, false);
                Vector2 heroPos = new Vector2(0, -23*n);
                heroTransform.GetComponent<RectTransform>().anchoredPosition = heroPos;
                heroTransform.Find("Name").GetComponent<Text>().text = heroStats.overmapHero.heroInfo.GetName();
                heroTransform.Find("KillsText").GetComponent<Text>().text = "" + heroStats.kills;
                heroTransform.Find("DeathsText").GetComponent<Text>().text = "" + heroStats.deaths;
                n++;
            }
        }

        Vector2 anchor = enemyContainer.GetComponent<RectTransform>().anchoredPosition;

        // Info sits 100 units below the enemy block plus 23 per enemy row, and the button sits 209
        // below that. Example: enemy y 64 with 1 enemy hero gives info y = -59 and button y =
        // -268, so the background height is 345 + 268 + 30 = 643.
        anchor.y += -100-23*n;
        info.GetComponent<RectTransform>().anchoredPosition = anchor;
        anchor.x = 217;
        anchor.y += -209;
        transform.Find("Button_B").GetComponent<RectTransform>().anchoredPosition = anchor;
        transform.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(502, 345 + Mathf.Abs(anchor.y) + 30);


        if (MapResults.friendlyWin) {
            // Victory, Showing White BG
            transform.Find("BackgroundWhite").gameObject.SetActive(true);
            // The white layer is 15 units larger than the background. It fades from opaque to
            // transparent over 0.3 seconds after a 0.1-second delay, which gives a quick flash.
            transform.Find("BackgroundWhite").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(15, 15);
            Color invColor = new Color(1, 1, 1, 0f);
            Color itemColor = new Color(1, 1, 1, 1f);
            LeanTween.value(gameObject, itemColor, invColor, .3f).setDelay(.1f).setOnUpdateColor((Color c) => {
                transform.Find("BackgroundWhite").GetComponent<Image>().color = c;
            });
            SetupBackgroundGlow();
            SpawnConfetti();
        } else {
            // Defeat
            transform.Find("BackgroundWhite").gameObject.SetActive(false);
            transform.Find("BackgroundGlow").gameObject.SetActive(false);
        }



        // Twitch Bot bonus drops
        if (TwitchIrc_Single.IsEnabled()) {
            // Resets all bonus state at each showing. Each countdown lasts 35 seconds plus a third
            // of the player's level, so level 9 gives 38 seconds.
            twitchGold = 0;
            twitchExperience = 0;
            twitch_goldTimer = 0;
            twitch_experienceTimer = 0;
            twitch_goldTimerMax = 35 + (GameState.playerInfo.level/3f);
            twitch_experienceTimerMax = 35 + (GameState.playerInfo.level/3f);
            twitchGold_UsernameList = new List<string>();
            twitchExperience_UsernameList = new List<string>();
            transform.Find("Twitch_ExperienceDrop").gameObject.SetActive(true);
            transform.Find("Twitch_GoldDrop").gameObject.SetActive(true);
            TwitchIrc_Single.onGoldDrop += OnGoldDrop;
            TwitchIrc_Single.onExperienceDrop += OnExperienceDrop;

            FunctionUpdater.NewFunc(() => {
                // Unscaled time keeps the countdown independent of the game's time scale. The bar
                // shrinks from full toward empty as the timer nears its maximum.
                twitch_goldTimer += Time.unscaledDeltaTime;
                transform.Find("Twitch_GoldDrop").Find("Bar").Find("BarIn").localScale = new Vector3(1 - twitch_goldTimer/twitch_goldTimerMax, 1);
                // When time runs out, the label shows the final bonus total, the bar is hidden,
                // and gold drops are no longer accepted. The experience countdown below mirrors
                // this for experience.
                if (twitch_goldTimer >= twitch_goldTimerMax) {
                    transform.Find("Twitch_GoldDrop").Find("Label").GetComponent<Text>().text = "BONUS GOLD\n+" + twitchGold;
                    transform.Find("Twitch_GoldDrop").Find("Bar").gameObject.SetActive(false);
                    TwitchIrc_Single.onGoldDrop -= OnGoldDrop;
                    return true;
                } else return false;
            }, "");

            FunctionUpdater.NewFunc(() => {
                twitch_experienceTimer += Time.unscaledDeltaTime;
                transform.Find("Twitch_ExperienceDrop").Find("Bar").Find("BarIn").localScale = new Vector3(1 - twitch_experienceTimer/twitch_experienceTimerMax, 1);
                if (twitch_experienceTimer >= twitch_experienceTimerMax) {
                    transform.Find("Twitch_ExperienceDrop").Find("Label").GetComponent<Text>().text = "BONUS EXPERIENCE\n+" + twitchExperience;
                    transform.Find("Twitch_ExperienceDrop").Find("Bar").gameObject.SetActive(false);
                    TwitchIrc_Single.onExperienceDrop -= OnExperienceDrop;
                    return true;
                } else return false;
            }, "");

        } else {
            transform.Find("Twitch_ExperienceDrop").gameObject.SetActive(false);
            transform.Find("Twitch_GoldDrop").gameObject.SetActive(false);
        }

    }


    /// <summary>
    /// Accepts one gold drop per viewer. A name already in the gold list is ignored, and the
    /// experience handler adds each name to this list too.
    /// </summary>
    private void OnGoldDrop(TwitchIrc.TwitchTags twitchTags) {
        if (twitchGold_UsernameList.IndexOf(twitchTags.username) != -1) return;

        twitchGold_UsernameList.Add(twitchTags.username);
        twitchExperience_UsernameList.Add(twitchTags.username);

        int goldAmount = 1;
        // Subscribers, moderators and turbo users get 2 gold and a larger popup font (30 instead
        // of 22). Everyone else gets 1 gold.
        bool isSpecial = twitchTags.subscriber || twitchTags.mod || twitchTags.turbo;
        if (twitchTags.subscriber || twitchTags.mod || twitchTags.turbo) goldAmount = 2;

        Transform popup = Instantiate(pfUIPopup);
        popup.SetParent(transform.Find("Twitch_GoldDrop"), false);
        RectTransform rectTransform = popup.GetComponent<RectTransform>();
        // Each popup starts at a random horizontal offset between -30 and 40 so that simultaneous
        // popups overlap less.
        Vector2 pos = new Vector2(UnityEngine.Random.Range(-30f,40f), 0);
        rectTransform.anchoredPosition = pos;

        Text text = popup.GetComponent<Text>();
        text.text = "+" + goldAmount + " " + twitchTags.GetUseableName();
        Color color = MyUtils.GetColor255(255, 185, 0, 255);
        text.color = color;

        text.fontSize = isSpecial ? 30 : 22;

        float timer = 0f;
        // The popup rises 90 units per second. From 3.5 seconds its alpha drops by 2 per second,
        // losing about 1 by the 4-second mark, when it is destroyed and the updater ends.
        FunctionUpdater.NewFunc(() => {
            timer += Time.unscaledDeltaTime;
            pos.y += 90 * Time.unscaledDeltaTime;
            rectTransform.anchoredPosition = pos;
            if (timer >= 3.5f) {
                color.a -= Time.unscaledDeltaTime * 2f;
                text.color = color;
            }
            if (timer >= 4f) {
                Destroy(popup.gameObject);
                return true;
            } else return false;
        }, "");

        // Each accepted drop shortens the gold countdown by half a second.
        twitch_goldTimerMax -= 0.5f;
        Debug.Log("Twitch Gold Drop: +" + goldAmount + " " + twitchTags.GetUseableName());
        GameState.AddGold(goldAmount);
        twitchGold += goldAmount;
        // The gold label shows the gold scavenged on the map plus all bonus gold so far.
        goldScavengedText.text = "+" + (MapResults.goldScavengedAmount + twitchGold);
    }

    /// <summary>
    /// Mirrors OnGoldDrop for experience. It uses a blue popup and grants the amount through
    /// AddExperience. The raised player experience also becomes the new target for the running bar
    /// animation.
    /// </summary>
    private void OnExperienceDrop(TwitchIrc.TwitchTags twitchTags) {
        if (twitchExperience_UsernameList.IndexOf(twitchTags.username) != -1) return;

        twitchGold_UsernameList.Add(twitchTags.username);
        twitchExperience_UsernameList.Add(twitchTags.username);

        int amount = 1;
        bool isSpecial = twitchTags.subscriber || twitchTags.mod || twitchTags.turbo;
        if (twitchTags.subscriber || twitchTags.mod || twitchTags.turbo) amount = 2;

        Transform popup = Instantiate(pfUIPopup);
        popup.SetParent(transform.Find("Twitch_ExperienceDrop"), false);
        RectTransform rectTransform = popup.GetComponent<RectTransform>();
        Vector2 pos = new Vector2(UnityEngine.Random.Range(-30f,40f), 0);
        rectTransform.anchoredPosition = pos;

        Text text = popup.GetComponent<Text>();
        text.text = "+" + amount + " " + twitchTags.GetUseableName();
        Color color = MyUtils.GetColor255(81, 140, 255, 255);
        text.color = color;

        text.fontSize = isSpecial ? 30 : 22;

        float timer = 0f;
        FunctionUpdater.NewFunc(() => {
            timer += Time.unscaledDeltaTime;
            pos.y += 90 * Time.unscaledDeltaTime;
            rectTransform.anchoredPosition = pos;
            if (timer >= 3.5f) {
                color.a -= Time.unscaledDeltaTime * 2f;
                text.color = color;
            }
            if (timer >= 4f) {
                Destroy(popup.gameObject);
                return true;
            } else return false;
        }, "");
        twitch_experienceTimerMax -= 0.5f;
        Debug.Log("Twitch Experience Drop: +" + amount + " " + twitchTags.GetUseableName());

        GameState.playerInfo.AddExperience(amount, false);
        twitchExperience += amount;
        // The experience label shows the battle's gain plus all bonus experience so far.
        info.Find("PlayerExperience").Find("Text").GetComponent<Text>().text = "+" + (MapResults.experienceGained + twitchExperience);
    }

    /// <summary>
    /// Detaches from the static events so they do not keep calling into a destroyed window.
    /// </summary>
    private void OnDestroy() {
        // Removing a handler that was never added does nothing in C#, so this also runs safely
        // when Twitch was disabled or the countdowns already ended.
        TwitchIrc_Single.onGoldDrop -= OnGoldDrop;
        TwitchIrc_Single.onExperienceDrop -= OnExperienceDrop;
        InputHandler.onChangeInput -= OnChangeInput;
        // updateTextHandler is null when Awake returned before subscribing.
        if (updateTextHandler != null) Localization.onChangeLanguage -= updateTextHandler;
    }


    private void SpawnConfetti() {
        Window_Confetti.Show();
    }

    /// <summary>
    /// Sizes the glow area 130 by 135 units larger than the background. It then starts eight glows
    /// in four pairs that share a path; the second glow of each pair is offset 1.5 seconds into the
    /// 3-second cycle so the two alternate.
    /// </summary>
    private void SetupBackgroundGlow() {
        transform.Find("BackgroundGlow").gameObject.SetActive(true);
        transform.Find("BackgroundGlow").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(130, 135);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_1"), 0f,   new Vector2( 156, -96), new Vector2( 230, -149), 60, 30);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_2"), 1.5f, new Vector2( 156, -96), new Vector2( 230, -149), 60, 30);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_3"), 0f,   new Vector2(-232,-156), new Vector2(-182, -93), 150, 120);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_4"), 1.5f, new Vector2(-232,-156), new Vector2(-182, -93), 150, 120);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_5"), 0f,   new Vector2( 230, 143), new Vector2( 187,  95), 330, 300);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_6"), 1.5f, new Vector2( 230, 143), new Vector2( 187,  95), 330, 300);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_7"), 0f,   new Vector2(-180,  95), new Vector2(-234, 143), 250, 220);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_8"), 1.5f, new Vector2(-180,  95), new Vector2(-234, 143), 250, 220);
    }

    /// <summary>
    /// Restarts one glow's motion every 3 seconds. Each cycle moves the glow from posStart to
    /// posEnd and turns it from angleStart to angleEnd over 2 seconds. It also fades the glow in
    /// over 0.8 seconds and back out from 1.2 to 2 seconds, so it is invisible for the last second.
    /// </summary>
    private void SetupBackgroundGlowSingle(Transform glow, float skipTimerTo, Vector2 posStart, Vector2 posEnd, float angleStart, float angleEnd) {
        Vector3 euler = Vector3.zero;
        // The color copy keeps the image's RGB. The alpha tweens change only its alpha before
        // writing the color back.
        Color glowColor = glow.GetComponent<Image>().color;
        RectTransform rectTransform = glow.GetComponent<RectTransform>();
        FunctionPeriodic functionPeriodic = FunctionPeriodic.NewFunc(() => {
            LeanTween.value(gameObject, posStart, posEnd, 2f).setOnUpdateVector2((Vector2 vec) => {
                rectTransform.anchoredPosition = vec;
            });
            LeanTween.value(gameObject, angleStart, angleEnd, 2f).setOnUpdate((float _f) => {
                euler.z = _f;
                glow.localEulerAngles = euler;
            });
            LeanTween.value(gameObject, 0f, 1f, 0.8f).setOnUpdate((float _f) => {
                glowColor.a = _f;
                glow.GetComponent<Image>().color = glowColor;
            });
            LeanTween.value(gameObject, 1f, 0f, 0.8f).setDelay(1.2f).setOnUpdate((float _f) => {
                glowColor.a = _f;
                glow.GetComponent<Image>().color = glowColor;
            });
        }, (FunctionPeriodic.DelDestroy)null, 3f);
        // Moves the periodic timer forward by skipTimerTo, which sets this glow's phase relative
        // to the others.
        functionPeriodic.SkipTimerTo(skipTimerTo);
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Requires instance to be assigned, meaning the window's Awake ran with the Overmap
    /// initialised.
    /// </summary>
    public static void Show() {
        instance.Show_Instance();
    }

    /// <summary>
    /// Reports whether the window object itself is active.
    /// </summary>
    public static bool IsVisible() {
        return instance.gameObject.activeSelf;
    }
    
}
