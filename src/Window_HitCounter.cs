/*
 * Drives the in-battle HUD strip: a hit counter that falls back to zero three seconds after the
 * last hit, a health bar whose backing pulses at or below 40% health, rows of dash and special
 * bars that are built at runtime, and a flashing "insufficient bars" message. Game code calls the
 * static methods, and each one forwards to the single instance that Awake registers. Awake
 * registers that instance only once Overmap init has already run. The special-bar count is kept in
 * a static field, so it can be set before the window exists; Awake reads it when it first builds
 * the bars. Timed effects run through FunctionUpdater callbacks keyed by name, so they can be
 * stopped later.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_HitCounter : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake only after the Overmap init check passes. Every static wrapper except
    /// SetSpecialBarsMax dereferences it without a null check.
    /// </summary>
    public static Window_HitCounter instance;

    /// <summary>
    /// Read by BuildSpecialsBars on every build. One bar by default.
    /// </summary>
    private static int specialBarsMax = 1;

    private int hitCounter;
    /// <summary>
    /// Seconds left before the count resets. Each hit sets it to 3, Update counts it down, and the
    /// timer bar is scaled by it.
    /// </summary>
    private float hitCounterDropTimer;
    private Transform hitCounterTimerBar = null;

    // Health
    private Transform hpBar;

    // Dash Bar
    private Transform dashRechargeBar;
    private Text dashCountText;

    // Special Bar
    private Transform[] specialsBars;

    private Transform[] dashBars;

    /// <summary>
    /// Tracks whether the pulse updater is registered, so crossing the low-health threshold
    /// registers it once and leaving it stops it once.
    /// </summary>
    private bool healthBarFlashing;

    /// <summary>
    /// If a window is live, its bars are rebuilt at once. Otherwise the new value is used when the
    /// next window's Awake builds them.
    /// </summary>
    public static void SetSpecialBarsMax(int max) {
        specialBarsMax = max;
        if (instance != null) {
            instance.BuildSpecialsBars();
        }
    }

    private void Awake() {
        // Returning here leaves instance and every cached bar reference unassigned.
        if (!Overmap.AlreadyRanInit()) {
            return;
        }
        instance = this;
        hitCounter = 0;
        hitCounterDropTimer = 0;
        hitCounterTimerBar = transform.Find("HitCounterBar");

        hpBar = transform.Find("HPBar");

        dashCountText = transform.Find("DashCountText").GetComponent<Text>();
        dashRechargeBar = transform.Find("DashBar");

        BuildSpecialsBars();
        BuildDashBars();

        // The message objects stay hidden until ShowBarMessage turns them on.
        transform.Find("InsufficientBars").gameObject.SetActive(false);
        transform.Find("InsufficientBarsText").gameObject.SetActive(false);

        healthBarFlashing = false;
    }

    private void Update() {
        // The countdown only runs while a hit window is open. When it crosses zero, the count and
        // timer are cleared together.
        if (hitCounterDropTimer > 0) {
            hitCounterDropTimer -= Time.deltaTime;
            if (hitCounterDropTimer <= 0) {
                ResetHitCounter_Instance();
            }
        }
        // Timer bar width is the fraction of the 3-second window left: 1.5 s gives x scale 0.5,
        // and 0 leaves the bar empty.
        hitCounterTimerBar.localScale = new Vector3(hitCounterDropTimer / 3f, 1f);
    }

    private void BuildSpecialsBars()
    {
        int barCount = specialBarsMax;
        // Bars share a 200-unit strip. With gaps, width = (200 - 6*(n-1)) / n: for 3 bars that is
        // (200-12)/3 ≈ 62.67. One bar has no gap and fills all 200.
        float barWidth = 200f / barCount;
        float barOffset = 0f;

        int offsetCount = barCount - 1;

        if (offsetCount > 0)
        {
            barOffset = 6f;
            barWidth = (200f - (barOffset * offsetCount)) / barCount;
        }

        // A rebuild clears the earlier bars from the container first.
        Transform barsContainerTransform = transform.Find("SpecialsBarsContainer");
        MyUtils.DestroyChildren(barsContainerTransform);
        // The array is replaced, so any Transforms held from an earlier build no longer match
        // specialsBars.
        specialsBars = new Transform[barCount];
        for (int i = 0; i < barCount; i++)
        {

            // Each bar is an empty parent holding a grey back and a coloured fill. Both are
            // left-pivoted, so scaling the fill's x shrinks it toward the left edge.
            GameObject barGobj = new GameObject("Bar", typeof(RectTransform));
            GameObject barBackGobj = new GameObject("BarBack", typeof(RectTransform), typeof(Image));
            barBackGobj.transform.SetParent(barGobj.transform, false);

            RectTransform barBackRect = barBackGobj.GetComponent<RectTransform>();
            barBackRect.pivot = new Vector2(0, .5f);
            barBackRect.anchoredPosition = new Vector2(0, 0);
            barBackGobj.GetComponent<Image>().color = MyUtils.GetColor255(80f, 80f, 80f, 255);
            barBackRect.sizeDelta = new Vector2(barWidth, 10);

            GameObject barInGobj = new GameObject("BarIn", typeof(RectTransform), typeof(Image));
            barInGobj.transform.SetParent(barGobj.transform, false);
            RectTransform barInRect = barInGobj.GetComponent<RectTransform>();
            barInRect.pivot = new Vector2(0, .5f);
            barInRect.anchoredPosition = new Vector2(0, 0);
            barInGobj.GetComponent<Image>().color = MyUtils.GetColor255(0, 139f, 255f, 255);
            barInGobj.GetComponent<Image>().sprite = SpriteHolder.instance.s_BlueBar;
            barInRect.sizeDelta = new Vector2(barWidth, 10);

            barGobj.transform.SetParent(barsContainerTransform, false);
            // Bar i sits at i*(width+gap): for 3 bars that gives 0, 68.67 and 137.33, so the last
            // one ends at 200.
            barGobj.GetComponent<RectTransform>().anchoredPosition = new Vector2((barWidth * i) + (barOffset * i), 0);
            // The parent gets zero size; its two children carry the visible width.
            barGobj.GetComponent<RectTransform>().sizeDelta = new Vector2(0,0);

            specialsBars[i] = barGobj.transform;
        }
    }

    private void BuildDashBars() {
        // Four dash bars give width (200 - 18)/4 = 45.5, placed at 0, 51.5, 103 and 154.5.
        int barCount = 4;
        float barWidth = 200f / barCount;
        float barOffset = 0f;

        int offsetCount = barCount - 1;

        if (offsetCount > 0) {
            barOffset = 6f;
            barWidth = (200f - (barOffset * offsetCount)) / barCount;
        }

        // Unlike the specials, this container is not cleared first. In this class BuildDashBars is
        // called only from Awake.
        Transform barsContainerTransform = transform.Find("DashBarsContainer");
        dashBars = new Transform[barCount];
        for (int i = 0; i < barCount; i++) {

            GameObject barGobj = new GameObject("Bar", typeof(RectTransform));
            GameObject barBackGobj = new GameObject("BarBack", typeof(RectTransform), typeof(Image));
            barBackGobj.transform.SetParent(barGobj.transform, false);

            RectTransform barBackRect = barBackGobj.GetComponent<RectTransform>();
            barBackRect.pivot = new Vector2(0, .5f);
            barBackRect.anchoredPosition = new Vector2(0, 0);
            barBackGobj.GetComponent<Image>().color = MyUtils.GetColor255(80f, 80f, 80f, 255);
            barBackRect.sizeDelta = new Vector2(barWidth, 10);

            GameObject barInGobj = new GameObject("BarIn", typeof(RectTransform), typeof(Image));
            barInGobj.transform.SetParent(barGobj.transform, false);
            RectTransform barInRect = barInGobj.GetComponent<RectTransform>();
            barInRect.pivot = new Vector2(0, .5f);
            barInRect.anchoredPosition = new Vector2(0, 0);
            barInGobj.GetComponent<Image>().color = MyUtils.GetColor255(0, 139f, 255f, 255);
            barInGobj.GetComponent<Image>().sprite = SpriteHolder.instance.s_YellowBar;
            barInRect.sizeDelta = new Vector2(barWidth, 10);

            barGobj.transform.SetParent(barsContainerTransform, false);
            barGobj.GetComponent<RectTransform>().anchoredPosition = new Vector2((barWidth * i) + (barOffset * i), 0);
            barGobj.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);

            dashBars[i] = barGobj.transform;
        }
    }

    /// <summary>
    /// The static entry points give callers access without a reference to the window, and each
    /// assumes instance is set.
    /// </summary>
    public static void AddHitCounter(int amount)
    {
        instance.AddHitCounter_Instance(amount);
    }

    private void AddHitCounter_Instance(int amount)
    {
        hitCounter += amount;
        // Every hit restarts the full 3-second window, however much time was left.
        hitCounterDropTimer = 3f;
        transform.Find("HitCounterText").GetComponent<Text>().text = "" + hitCounter;
    }

    public static void ResetHitCounter()
    {
        instance.ResetHitCounter_Instance();
    }

    private void ResetHitCounter_Instance()
    {
        hitCounter = 0;
        hitCounterDropTimer = 0;
        transform.Find("HitCounterText").GetComponent<Text>().text = "" + hitCounter;
    }

    public static void UpdateHealthBar(int health, int healthMax)
    {
        instance.UpdateHealthBar_Instance(health, healthMax);
    }

    private void UpdateHealthBar_Instance(int health, int healthMax)
    {
        // The bar pulses when health is positive and at most 40% of max: 40/100 pulses, 41/100
        // does not, and 0 does not.
        if (health > 0 && health * 1f / healthMax <= .4f) {
            if (!healthBarFlashing) {
                healthBarFlashing = true;
                transform.Find("HPBarBackFlashing").gameObject.SetActive(true);

                Image hpBarBack = transform.Find("HPBarBackFlashing").GetComponent<Image>();
                // The color and state locals are captured by the lambda and persist between frames
                // for as long as the updater runs.
                Color color = new Color(1f,1f,1f,0f);
                hpBarBack.color = color;
                int state = 0;

                // Alpha moves 4 per unscaled second, so it goes 0→1 in 0.25 s and back in another
                // 0.25 s. Using unscaled time keeps it pulsing when timeScale is 0.
                FunctionUpdater.NewFunc(() => {
                    if (state == 0) {
                        color.a += Time.unscaledDeltaTime * 4f;
                        if (color.a >= 1f) {
                            state = 1;
                            color.a = 1f;
                        }
                    }
                    else {
                        color.a -= Time.unscaledDeltaTime * 4f;
                        if (color.a <= 0f) {
                            state = 0;
                            color.a = 0f;
                        }
                    }
                    hpBarBack.color = color;
                    // Returning false keeps the callback registered until StopFunc is called with
                    // the same name.
                    return false;
                }, "Window_HitCounter_HealthBarFlashing");
            }
        }
        else {
            if (healthBarFlashing) {
                healthBarFlashing = false;
                // The name must match the one passed to NewFunc above.
                FunctionUpdater.StopFunc("Window_HitCounter_HealthBarFlashing");
                transform.Find("HPBarBackFlashing").gameObject.SetActive(false);
            }
        }
        // The x scale is the health fraction: 30/120 gives 0.25.
        hpBar.localScale = new Vector3(health * 1f / healthMax,1f);
    }

    /// <summary>
    /// Updates the dash bars.
    /// Works 'bar by bar', can only fill in 1 at a time.
    /// </summary>
    /// <param name="dashCount">Dash count.</param>
    /// <param name="dashRechargeTimer">Dash recharge timer.</param>
    /// <param name="maxTimer">Max timer.</param>
    public static void UpdateDashBar(int dashCount, float dashRechargeTimer, float maxTimer)
    {
        instance.UpdateDashBar_Instance(dashCount, dashRechargeTimer, maxTimer);
    }

    /// <summary>
    /// filledBars is expected to lie between 0 and 4. Example: 2 with timer 0.5 of 2 gives bars 0–1
    /// full, bar 2 at scale 0.25, and bar 3 empty.
    /// </summary>
    private void UpdateDashBar_Instance(int filledBars, float timer, float timerMax) {
        for (int i = 0; i < filledBars; i++) {
            dashBars[i].Find("BarIn").localScale = new Vector3(1f, 1f);
            dashBars[i].Find("BarIn").GetComponent<Image>().color = new Color(1f, 1f, 1f);
        }
        for (int i = filledBars; i < dashBars.Length; i++) {
            dashBars[i].Find("BarIn").localScale = new Vector3(0f, 1f);
            dashBars[i].Find("BarIn").GetComponent<Image>().color = new Color(.7f, .7f, .7f);
        }
        // Only the bar right after the filled ones shows recharge progress. At 4 filled, no bar is
        // partial.
        if (filledBars < 4) {
            Transform barTransform = dashBars[filledBars];
            barTransform.Find("BarIn").localScale = new Vector3(timer / timerMax, 1f);
            barTransform.Find("BarIn").GetComponent<Image>().color = new Color(.6f, .6f, .6f);
        }
    }

    public static void UpdateSpecialsBar(int filledBars, int totalBars, int counter, int counterMax) {
        instance.UpdateSpecialsBar_Instance(filledBars, totalBars, counter, counterMax);
    }

    /// <summary>
    /// Same pattern as the dash bars, except the partial fill is counter/counterMax, for example
    /// 3/10 gives scale 0.3.
    /// </summary>
    private void UpdateSpecialsBar_Instance(int filledBars, int totalBars, int counter, int counterMax)
    {
        for (int i = 0; i < filledBars; i++)
        {
            specialsBars[i].Find("BarIn").localScale = new Vector3(1f, 1f);
            specialsBars[i].Find("BarIn").GetComponent<Image>().color = new Color(1f,1f,1f);
        }
        for (int i = filledBars; i < specialsBars.Length; i++)
        {
            specialsBars[i].Find("BarIn").localScale = new Vector3(0f, 1f);
            specialsBars[i].Find("BarIn").GetComponent<Image>().color = new Color(.7f, .7f, .7f);
        }
        // totalBars decides whether a partial bar is drawn, so callers are expected to keep it
        // equal to the built bar count.
        if (filledBars < totalBars)
        {
            Transform barTransform = specialsBars[filledBars];
            barTransform.Find("BarIn").localScale = new Vector3(counter * 1f / counterMax, 1f);
            barTransform.Find("BarIn").GetComponent<Image>().color = new Color(.7f, .7f, .7f);
        }
    }
    
    public static void ShowBarMessage(string msg) {
        instance.ShowBarMessage_Instance(msg);
    }

    public static void ShowInsufficientBars(int amount) {
        // The required amount is inserted into the localized string, and the result is upper-cased
        // before display.
        ShowBarMessage(Localization.GetString(Localization.Key.RequiresXXBars, "" + amount).ToUpper());
    }

    private void ShowBarMessage_Instance(string msg) {
        transform.Find("InsufficientBars").gameObject.SetActive(true);
        transform.Find("InsufficientBarsText").gameObject.SetActive(true);
        // The font is reapplied on each show, so a language change since the last message is
        // picked up.
        transform.Find("InsufficientBarsText").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("InsufficientBarsText").GetComponent<Text>().text = msg;

        Image image = transform.Find("InsufficientBars").GetComponent<Image>();
        Color colorRed = new Color(1f, 1f, 1f, 1f);
        Color colorBlack = new Color(0f, 0f, 0f, 1f);

        image.color = colorBlack;

        // The state machine flashes six times: a 0.05 s wait, then each on phase lasts 0.03 s and
        // each off phase 0.02 s, ending black. It then holds for 2 s and hides, about 2.33 s in
        // total.
        float timer = .05f;
        int state = 0;
        FunctionUpdater.NewFunc(() => {
            switch (state) {
                case 0:
                case 2:
                case 4:
                case 6:
                case 8:
                case 10:
                    timer -= Time.unscaledDeltaTime;
                    if (timer <= 0) {
                        image.color = colorRed;
                        timer = .03f;
                        state++;
                    }
                    break;
                case 1:
                case 3:
                case 5:
                case 7:
                case 9:
                case 11:
                    timer -= Time.unscaledDeltaTime;
                    if (timer <= 0) {
                        image.color = colorBlack;
                        timer = .02f;
                        state++;
                    }
                    break;
                case 12:
                    // This step only loads the hold time. It overwrites the 0.02 s set in the last
                    // off phase.
                    timer = 2f;
                    state++;
                    break;
                case 13:
                    timer -= Time.unscaledDeltaTime;
                    if (timer <= 0) {
                        transform.Find("InsufficientBars").gameObject.SetActive(false);
                        transform.Find("InsufficientBarsText").gameObject.SetActive(false);
                        // Returning true ends the updater once both message objects are hidden.
                        return true;
                    }
                    break;

            }
            return false;
        }, "InsufficientBars");
    }

}
