/*
 * A single timed SuperSelf state: the constructor ends any earlier one, tints the player red,
 * registers a TimeScaleManager effect and shows its window. Update_Static counts down in the
 * Combo_SuperSelfTimer time type, and AddKill adds to a kill tally and raises OnAddKill. Ending
 * it, by timeout or by Cancel, restores the material, calls Player.Combo_SuperSelf_End, removes
 * the time effect, hides the window and raises OnSuperSelfOver.
 */
using UnityEngine;

/*
 * Run at full movement or attack speed for a limited time
**/
public class Combo_SuperSelf {

    public static Combo_SuperSelf instance;

    public delegate void DelOnAddKill(int amount);
    public DelOnAddKill OnAddKill;
    public MyUtils.DelVoid OnSuperSelfOver;

    private float timer;
    private float timerMax;

    private Material playerMaterial;
    private Color matColor;
    private float colorFloat;
    private float colorSpeed;

    private int kills;

    public Combo_SuperSelf(Material playerMaterial, float timerMax) {
        if (instance != null) {
            instance.DestroySelf();
        }
        instance = this;
        kills = 0;

        this.playerMaterial = playerMaterial;
        matColor = new Color(1f, 0f, 0f);
        colorFloat = 1f;
        colorSpeed = 1.5f;

        playerMaterial.color = matColor;

        this.timerMax = timerMax;
        timer = timerMax;

        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Combo_SuperSelf, false);
        Window_Combo_SuperSelf.Show();
    }

    /// <summary>
    /// Reads the static instance directly, so it must be called only while SuperSelf is active. The
    /// achievement is tried on every call once the tally reaches 30 or more.
    /// </summary>
    public static void AddKill(int amount) {
        instance.kills += amount;

        if (instance.kills >= 30)
        {
            Steamworks_Stats.TryAchievement("kill30UnitsSuperSelf");
        }

        if (instance.OnAddKill != null) instance.OnAddKill(amount);
    }

    public static bool IsActive() {
        return instance != null;
    }

    /// <summary>
    /// The effect speeds the player up through unscaled time (Player.Update), and timerMax is its
    /// duration, so the dash recharge itself is not scaled.
    /// </summary>
    public static float GetDashRechargeModifier() {
        if (IsActive()) {
            return 1f;
        } else {
            return 1f;
        }
    }

    public static void Cancel() {
        if (instance != null) {
            instance.Cancel_Instance();
        }
    }
    /// <summary>
    /// Zeroing the timer makes the next Update run the full teardown, instead of ending SuperSelf
    /// at once.
    /// </summary>
    private void Cancel_Instance() {
        timer = 0f;
    }

    private void Update() {
        timer -= TimeScaleManager.GetDeltaTime(TimeScaleManager.TimeType.Combo_SuperSelfTimer);
        Window_Combo_SuperSelf.RefreshBar(timer / timerMax);

        // Green and blue are written before the wrap, so they run from 0.5 to just above 1 and
        // then drop back to 0.5. The tint pulses between pink and white, one cycle about 0.33 s at
        // a speed of 1.5.
        colorFloat += Time.unscaledDeltaTime * colorSpeed;
        matColor.g = colorFloat;
        matColor.b = colorFloat;
        if (colorFloat > 1f) {
            colorFloat = .5f;
        }

        if (timer <= 1f) {
            colorSpeed = 7f;
        }

        if (timer <= 0f) {
            DestroySelf();
        }

        playerMaterial.color = matColor;
    }

    /// <summary>
    /// The slot is emptied before the callbacks run, so IsActive is already false inside
    /// Combo_SuperSelf_End and OnSuperSelfOver.
    /// </summary>
    private void DestroySelf() {
        matColor.g = 1f;
        matColor.b = 1f;
        instance = null;
        playerMaterial.color = matColor;
        Player.instance.Combo_SuperSelf_End();
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_SuperSelf);
        Window_Combo_SuperSelf.Hide();
        if (OnSuperSelfOver != null) {
            OnSuperSelfOver();
        }
    }

    public static void Init_Static() {
        instance = null;
    }

    public static void Update_Static() {
        if (instance != null) {
            instance.Update();
        }
    }
}
