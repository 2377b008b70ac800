/*
 * A single timed dash-recharge bonus: while it is active, GetDashRechargeModifier returns
 * effects[0] in place of 1, for effects[1] seconds measured in the Combo_RefreshTimer time type.
 * Update_Static ticks it, fills the window's bar and pulses the red and green of the player
 * material, faster in the last second. Ending the bonus restores white and hides the window.
 */
using UnityEngine;

/*
 * Instantly refreshes Dash, temporary increased Dash recharge speed
**/
public class Combo_Refresh {

    public static Combo_Refresh instance;

    private float timer;
    private float timerMax;

    private float[] effects;

    private Material playerMaterial;
    private Color matColor;
    private float colorFloat;
    private float colorSpeed;

    /// <summary>
    /// Starting a refresh replaces any active one, which first resets the colour and hides the
    /// window before this one shows it again.
    /// </summary>
    public Combo_Refresh(Material playerMaterial, ComboInfo comboInfo) {
        if (instance != null) {
            instance.DestroySelf();
        }
        instance = this;

        effects = comboInfo.GetEffect(Player.Combo.Refresh) as float[];

        this.playerMaterial = playerMaterial;
        matColor = new Color(1f, 1f, 1f);
        colorFloat = 1f;
        colorSpeed = 1.5f;

        playerMaterial.color = matColor;

        timerMax = effects[1];
        timer = timerMax;
        Window_Combo_Refresh.Show();
    }

    public static bool IsActive() {
        return instance != null;
    }

    public static float GetDashRechargeModifier() {
        if (IsActive()) {
            return instance.effects[0];
        } else {
            return 1f;
        }
    }

    private void Update() {
        timer -= TimeScaleManager.GetDeltaTime(TimeScaleManager.TimeType.Combo_RefreshTimer);
        Window_Combo_Refresh.RefreshBar(timer / timerMax);

        // Unscaled time keeps the pulse independent of the time scale. The value climbs from 0 to
        // 1 and then wraps to 0, so at a speed of 1.5 one cycle takes about 0.67 real seconds.
        colorFloat += Time.unscaledDeltaTime * colorSpeed;
        if (colorFloat > 1f) {
            colorFloat = 0f;
        }
        matColor.r = colorFloat;
        matColor.g = colorFloat;
        
        // In the last second the cycle speeds up to 7 per second, about 0.14 s per cycle.
        if (timer <= 1f) {
            colorSpeed = 7f;
        }

        if (timer <= 0f) {
            DestroySelf();
        }

        // After DestroySelf this writes the colour that DestroySelf just reset to white, so the
        // player stays white.
        playerMaterial.color = matColor;
    }

    private void DestroySelf() {
        matColor.r = 1f;
        matColor.g = 1f;
        instance = null;
        playerMaterial.color = matColor;
        Window_Combo_Refresh.Hide();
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
