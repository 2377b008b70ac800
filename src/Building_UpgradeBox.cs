/*
 * A crate that is destroyed not by hit points but by pressing a randomly rolled sequence of four
 * X/Y buttons in order. Setup rolls the sequence, builds a row of button icons with highlight
 * rings under one child transform, and fades out a short glow. Damage removes the front button on
 * a matching press, broadcasts the hit through Multiplayer_Both, and kills the crate when none
 * remain; Damage_Multiplayer makes the same change without sending. Multicast delegates built per
 * icon let highlight toggles and input-device changes reach every icon, and the nested class
 * carries an upgrade as one byte for networking.
 */
using CodeMonkey.Utils;
using myUtils;
using myNameSpace;
using System.Collections.Generic;
using UnityEngine;

/*
 * Target building made of multiple health buttons
**/
public class Building_UpgradeBox : Building {

    /// <summary>
    /// Serialises an upgrade as a single byte: upgrade value 3 saves as [3], and the byte-array
    /// constructor reads it back from index 0. The enum value must fit in a byte, and the array
    /// needs at least one element.
    /// </summary>
    public class Network_ExtraData_UpgradeBoxSpawn : Multiplayer.Network_ExtraData {
        public GameHandlerLogic_Multiplayer_Defense.Upgrade upgrade;
        public Network_ExtraData_UpgradeBoxSpawn(GameHandlerLogic_Multiplayer_Defense.Upgrade upgrade) {
            this.upgrade = upgrade;
        }

        public Network_ExtraData_UpgradeBoxSpawn(Multiplayer.Network_ExtraData extraData) {
            byteArr = extraData.byteArr;
            upgrade = (GameHandlerLogic_Multiplayer_Defense.Upgrade)byteArr[0];
        }

        public override byte[] Save() {
            List<byte> saveBytes = new List<byte>();
            saveBytes.Add((byte)upgrade);
            return saveBytes.ToArray();
        }
    }


    /// <summary>
    /// The front of the list is the next button to press; entries are only ever removed from index
    /// 0.
    /// </summary>
    private List<Player.GamepadButton> healthButtonList;
    private Transform healthButtonsTrans;
    private MyUtils.DelVoid singleOnChangeInput;
    private MyUtils.DelVoid showHighlights;
    private MyUtils.DelVoid hideHighlights;

    protected bool damagedByAnyHealthButton = false;
    private bool b_HealthButtonsHighlighted = false;

    public override void Setup(bool m_isEnemy) {
        healthMax = GameHandler.overmapNode.GetCapturePointTentHealth();
        attackerPositionOffset = new Vector3(0f, 8f);
        base.Setup(m_isEnemy);

        this.type = Type.UpgradeBox;

        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = SpriteHolder.instance.s_Crate;

        Player.GamepadButton[] buttonPossibilities = new Player.GamepadButton[] { Player.GamepadButton.X, Player.GamepadButton.Y };
        healthButtonList = new List<Player.GamepadButton>();
        // Each of the four slots picks X or Y independently, so all-X or all-Y sequences are
        // possible.
        for (int i = 0; i < 4; i++) {
            healthButtonList.Add(buttonPossibilities[UnityEngine.Random.Range(0, buttonPossibilities.Length)]);
        }

        // Container for the icons. UpdateVisualHealthButtons and FlashWrongHealthButton walk its
        // children, and SetVisualDead removes the whole row by destroying it.
        healthButtonsTrans = new GameObject().transform;
        healthButtonsTrans.parent = transform;
        healthButtonsTrans.localScale = Vector3.one;
        healthButtonsTrans.localPosition = new Vector3(0, 0);
        SetupVisualHealthButtons();


        // Glow
        Transform glow = transform.Find("Glow");
        // The glow is destroyed after 1 s, once both tweens (0.9 s and 0.7 s) have finished.
        FunctionTimer.NewFunc(delegate () { Destroy(glow.gameObject); }, 1f);
        Color glowColor = new Color(1, 1, 1, 1);
        // Alpha starts at 1.3, above the displayable maximum, so the glow stays fully opaque until
        // the tweened value drops below 1.
        LeanTween.value(gameObject, 1.3f, 0f, 0.9f).setOnUpdate((float f) => {
            glowColor.a = f;
            glow.GetComponent<SpriteRenderer>().color = glowColor;
        });
        Vector3 glowScale = glow.localScale;
        // Only the x scale shrinks, so the glow collapses horizontally.
        LeanTween.value(gameObject, glowScale.x, 0f, 0.7f).setOnUpdate((float f) => {
            glowScale.x = f; glow.localScale = glowScale;
        });
    }

    protected override void SetMaxHealth() {
        healthMax = 20;
        health = healthMax;
        UpdateVisualHealth();
    }

    protected override void UpdateVisualHealth() {
        base.UpdateVisualHealth();

        float healthPercent = (float)health / (float)healthMax;
    }
    protected override void SetVisualDead() {
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = SpriteHolder.instance.s_Crate_Destroyed;
        Destroy(healthButtonsTrans.gameObject);
    }

    public override float GetSize() {
        return 5f;
    }

    public override int GetPriority() {
        return 50;
    }

    public override bool CanBeTargeted() {
        return false;
    }

    public override bool CanBeTargetedByPlayer() {
        return true;
    }


    public override List<Player.GamepadButton> GetHealthButtonList() {
        return healthButtonList;
    }

    public override bool Damage(Player.GamepadButton gamepadButton, ITargetable attacker) {
        if (IsDead()) return false;

        // GamepadButton.All matches whatever button is at the front. A wrong press leaves the list
        // unchanged.
        if (healthButtonList[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            lastAttacker = attacker;
            healthButtonList.RemoveAt(0);

            // Sent for each accepted local hit, before the death check.
            Multiplayer_Both.Send_BuildingData(new Network_BuildingDamagePlayer(this, attacker));

            if (healthButtonList.Count <= 0) {
                Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition(), null);
                DamagedToDeath();
            } else {
                Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition(), null);
                // Pushed away from the local player's position with strength 3 on every hit that
                // does not finish the crate.
                Knockback(Player.instance.GetPosition(), 3f);
            }

            // Runs after RemoveAt, so the faded count includes this press.
            UpdateVisualHealthButtons();

            return true;
        }
        FlashWrongHealthButton();
        Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition(), null);
        return false;
    }

    public override bool Damage_Multiplayer(Player.GamepadButton gamepadButton, ITargetable attacker) {
        if (IsDead()) return false;

        // Same list change, sounds and knockback as Damage, but with no network message.
        if (healthButtonList[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            lastAttacker = attacker;
            healthButtonList.RemoveAt(0);
            if (healthButtonList.Count <= 0) {
                Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition(), null);
                DamagedToDeath();
            } else {
                Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition(), null);
                Knockback(Player.instance.GetPosition(), 3f);
            }

            UpdateVisualHealthButtons();

            return true;
        }
        FlashWrongHealthButton();
        Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition(), null);
        return false;
    }

    protected void SetupVisualHealthButtons() {
        int i = 0;

        singleOnChangeInput = null;
        showHighlights = null;
        hideHighlights = null;

        // Icons are placed 5 units apart in list order, so child order matches list order, which
        // UpdateVisualHealthButtons relies on.
        foreach (Player.GamepadButton gamepadButton in healthButtonList) {
            InputHandler.ButtonAction inputButton;
            GameObject healthButton = new GameObject("HealthButton", typeof(SpriteRenderer));
            healthButton.transform.parent = healthButtonsTrans;
            healthButton.transform.localScale = new Vector3(4f, 4f);
            healthButton.transform.localPosition = new Vector3(i * 5, 0);
            SpriteRenderer spriteRenderer = healthButton.GetComponent<SpriteRenderer>();


            GameObject goHighlight = new GameObject("Highlight", typeof(SpriteRenderer));
            goHighlight.transform.parent = healthButton.transform;
            goHighlight.transform.localScale = new Vector3(1.3f, 1.3f);
            goHighlight.transform.localPosition = Vector3.zero;

            SpriteRenderer highlightSpriteRenderer = goHighlight.GetComponent<SpriteRenderer>();
            highlightSpriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_Circle : SpriteHolder.instance.s_KeyboardSquare;
            // The ring normally sits at 10140, below its icon at 10150. showHighlights lifts the
            // pair to 10240/10250, which places a wrong-press flash at 10245 between them.
            highlightSpriteRenderer.sortingOrder = 10140;


            showHighlights += delegate {
                // Unity objects compare equal to null once destroyed, and the ring or the whole
                // row may already be gone when this runs.
                if (goHighlight != null) {
                    goHighlight.SetActive(true);
                    highlightSpriteRenderer.sortingOrder = 10240;
                    spriteRenderer.sortingOrder = 10250;
                }
            };

            hideHighlights += delegate {
                if (goHighlight != null) {
                    goHighlight.SetActive(false);
                }
            };

            switch (gamepadButton) {
                // Anything other than Y, A or B maps to Attack_X; the rolled list only holds X and
                // Y.
                default:
                case Player.GamepadButton.X: inputButton = InputHandler.ButtonAction.Attack_X; break;
                case Player.GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
                case Player.GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
                case Player.GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
            }

            singleOnChangeInput += delegate {
                if (spriteRenderer != null) {
                    // When damagedByAnyHealthButton is set, every icon shows the combined XY
                    // sprite instead of its own button.
                    if (damagedByAnyHealthButton) {
                        spriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_GamepadButton_XY : SpriteHolder.instance.keyboardXY;
                    } else {
                        spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
                    }
                }
                if (highlightSpriteRenderer != null) {
                    highlightSpriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_Circle : SpriteHolder.instance.s_KeyboardSquare;
                }
            };

            spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
            spriteRenderer.sortingOrder = 10150;

            i++;
        }

        // Centres the row: four icons at 0, 5, 10 and 15, scaled by 1.2, span 18 units, and the
        // offset is -((4-1)*5/2)*1.2 = -9; y 11.5 lifts the row above the crate.
        healthButtonsTrans.localPosition = new Vector3(-((i - 1) * 5 / 2f) * 1.2f, 11.5f);
        healthButtonsTrans.localScale = new Vector3(1.2f, 1.2f, 1.2f);


        // Highlights start hidden until ShowHighlightHealthButtons is called.
        hideHighlights();
        // Subscribed here and removed in OnDestroy; the null checks in the delegates
        // handle objects that are gone.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void OnChangeInput() {
        if (singleOnChangeInput != null) singleOnChangeInput();
    }

    public override void ShowHighlightHealthButtons() {
        b_HealthButtonsHighlighted = true;
        showHighlights();
    }

    public override void HideHighlightHealthButtons() {
        b_HealthButtonsHighlighted = false;
        hideHighlights();
    }

    protected void UpdateVisualHealthButtons() {
        int i = 0;
        // Buttons are removed from the front, so the first removedButtons children are the cleared
        // ones: 4 icons with 1 left gives 3 faded to 20% alpha.
        int removedButtons = healthButtonsTrans.childCount - healthButtonList.Count;
        foreach (Transform healthButtonTransform in healthButtonsTrans) {
            if (i < removedButtons) {
                healthButtonTransform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.2f);

                Transform highlight = healthButtonTransform.Find("Highlight");
                if (highlight != null) {
                    // Destroying the ring makes later showHighlights calls skip this icon through
                    // its null check.
                    Destroy(highlight.gameObject);
                }
            }
            i++;
        }
    }

    protected void FlashWrongHealthButton() {
        foreach (Transform healthButtonTransform in healthButtonsTrans) {
            // Full alpha marks an icon not yet cleared, so the first one found is the button
            // expected next. The break limits the flash to that icon, and when none are left
            // nothing flashes.
            if (healthButtonTransform.GetComponent<SpriteRenderer>().color.a >= 1f) {
                GameObject flash = new GameObject("HealthButton_Flash", typeof(SpriteRenderer));
                flash.transform.parent = healthButtonTransform;
                flash.transform.localScale = new Vector3(1.5f, 1.5f);
                flash.transform.localPosition = Vector3.zero;
                SpriteRenderer spriteRenderer = flash.GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = SpriteHolder.instance.s_White;
                spriteRenderer.sortingOrder = 10245;

                Color color = new Color(1, 0, 0, 1);
                FunctionUpdater.NewFunc(delegate () {
                    // The flash can vanish with its parent row, for example when the crate dies,
                    // so the updater stops itself.
                    if (flash == null) {
                        return true;
                    }

                    // The flash fades at 4 alpha per second, so it lasts about 0.25 s; returning
                    // true stops the updater.
                    color.a -= 4f * Time.deltaTime;
                    spriteRenderer.color = color;
                    if (color.a <= 0) {
                        Destroy(flash);
                        return true;
                    }

                    return false;
                }, string.Empty);
                break;
            }
        }
    }

}
