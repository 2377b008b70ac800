/*
 * A timed state machine that advances in unscaled time. The constructor gathers the units within
 * the radius from ComboInfo, moves them to the effects camera layer, counts them as combo kills
 * and builds a shuffled dash list. Update_Static then waits 2.5 s, prepares the targets to die,
 * teleports the player from target to target at shrinking intervals with a rising zoom, and dashes
 * back to the start. After clearing the dash effects and waiting 1.2 s, it damages every living
 * target and empties the static slot.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Rapidly dash between all nearby enemies, killing them all instantly
**/
public class Combo_SuperSlash {

    /// <summary>
    /// Cleared at the end of DamageAllTargets, and by Init_Static for each battle.
    /// </summary>
    public static Combo_SuperSlash instance;

    /// <summary>
    /// The spot the player teleports back to after the last dash.
    /// </summary>
    private Vector3 playerInitialPosition;

    /// <summary>
    /// The targets are gathered only once, in the constructor; the Init and DamageAllTargets states
    /// walk this list.
    /// </summary>
    private List<ITargetable> targetList;
    /// <summary>
    /// The dash order, repeated and shuffled copies of targetList, consumed from the front by
    /// GetNextTarget.
    /// </summary>
    private List<ITargetable> attackList;
    private int targetCount;
    private Vector3 lastDir;

    /// <summary>
    /// A single countdown shared by every state; each state sets or extends it before handing over
    /// to the next.
    /// </summary>
    private float nextTargetTimer;
    /// <summary>
    /// The time each dash lasts, shrinking as the combo goes on.
    /// </summary>
    private float nextTargetTimerAmount;

    private State state;
    private enum State {
        Init,
        WaitingForNextTarget,
        AttackTarget,
        AttackTarget_Slide,
        ClearLastDash,
        DamageAllTargets
    }

    public Combo_SuperSlash(ComboInfo comboInfo) {
        instance = this;

        playerInitialPosition = Player.instance.GetPosition();

        // Here the effect value is a single float, used as the gathering radius around the player.
        targetList = Unit.GetUnitsInsideAoeArea(Player.instance.GetPosition(), (float) comboInfo.GetEffect(Player.Combo.SuperSlash), true);
        foreach (ITargetable valid in targetList) {
            if (valid is Unit) {
                Unit valid_Unit = (Unit)valid;
                valid_Unit.ChangeLayerToEffectsCamera();
            }
        }
        // Combo kills are credited for every gathered unit up front, before any damage is dealt.
        GameState_Stats.AddStats(GameState_Stats.Type.ComboKills, targetList.Count);
        attackList = new List<ITargetable>(targetList);
        // Copies of the target list are appended until there are at least 30 entries: 4 targets
        // give 4, 8, …, 32. An empty list stays empty, which the Count > 0 test relies on to avoid
        // looping forever.
        while (attackList.Count > 0 && attackList.Count < 30) {
            attackList.AddRange(targetList);
        }
        if (attackList.Count > 0) {
            // Makes 100 swaps of index 0 with a random index; the guard skips this when the list
            // is empty.
            for (int i = 0; i < 100; i++) {
                int random = UnityEngine.Random.Range(0, attackList.Count);
                ITargetable tempTarget = attackList[0];
                attackList[0] = attackList[random];
                attackList[random] = tempTarget;
            }
        }
        nextTargetTimerAmount = .75f;
        nextTargetTimer = 2.5f;
        targetCount = 0;

        state = State.Init;
    }

    public static bool IsActive() {
        return instance != null;
    }

    public static void Init_Static() {
        instance = null;
    }

    private void Update() {
        switch (state) {
        // After 2.5 s every gathered unit that is still valid is told to prepare to die from the
        // combo.
        case State.Init:
            nextTargetTimer -= Time.unscaledDeltaTime;
            if (nextTargetTimer <= 0f) {
                foreach (ITargetable target in targetList) {
                    if (target == null || target.IsDead() || target.GetTransform() == null) {
                        continue;
                    }
                    if (target is Unit) {
                        Unit target_Unit = (Unit)target;
                        target_Unit.PrepareToDieFromCombo();
                    }
                }

                state = State.WaitingForNextTarget;
            }
            break;
        // The timer is already at or below 0 when Init hands over, so this state moves on the next
        // frame.
        case State.WaitingForNextTarget:
            nextTargetTimer -= Time.unscaledDeltaTime;
            if (nextTargetTimer <= 0f) {
                state = State.AttackTarget;
            }
            break;
        case State.AttackTarget:
            // The list is empty once every dash is spent, or from the start when no targets were
            // gathered; the player then dashes back to the start.
            if (attackList.Count == 0) {
                // Dash back to initial position
                Transform dash = GameObject.Instantiate(SpriteHolder.instance.t_pfEffect_SuperSlash_Dash);
                dash.GetComponent<Effect_SuperSlash_Dash>().Setup(Player.instance.GetPosition(), playerInitialPosition, nextTargetTimerAmount);
                nextTargetTimer = .2f;
                state = State.ClearLastDash;
                Player.instance.TeleportTo(playerInitialPosition);
                Player.instance.SuperSlash_BackToInitialPosition();
                Sound_Manager.PlaySound(myNameSpace.Sound.Dash, Player.instance.GetPosition());
            } else {
                // Adding to the timer rather than setting it carries over the previous frame's
                // overshoot.
                nextTargetTimer += nextTargetTimerAmount;
                ITargetable damageTarget = GetNextTarget();

                // GetNextTarget can return a null or dead final entry; the dash then points
                // straight up and the player stays in place.
                Vector3 dirToTarget = new Vector3(0f, 1f);
                Vector3 teleportPosition = Player.instance.GetPosition();
                if (damageTarget != null && !damageTarget.IsDead()) {
                    dirToTarget = (damageTarget.GetPosition() - Player.instance.GetPosition()).normalized;
                    // The player lands 10 units beyond the target along the approach.
                    teleportPosition = damageTarget.GetPosition() + dirToTarget * 10f;
                }
                lastDir = dirToTarget;

                Transform dash = GameObject.Instantiate(SpriteHolder.instance.t_pfEffect_SuperSlash_Dash);
                dash.GetComponent<Effect_SuperSlash_Dash>().Setup(Player.instance.GetPosition(), teleportPosition, nextTargetTimerAmount);

                Player.instance.TeleportTo(teleportPosition);
                Player.instance.SuperSlash_Slide(dirToTarget);
                Sound_Manager.PlaySound(myNameSpace.Sound.Dash, Player.instance.GetPosition());

                // Each dash shortens the next one by 0.05, with a floor of 0.03: the 1st dash
                // lasts 0.75 s, the 15th 0.05 s, and every later one 0.03 s.
                nextTargetTimerAmount -= .05f;
                if (nextTargetTimerAmount < .03f) {
                    nextTargetTimerAmount = .03f;
                }

                // Enhance zoom visual effects as the combo progresses
                if (targetCount == 4) {
                    GameHandler.SetCameraMoveSpeedModifier(5f);
                    GameHandler.SetZoom(50f);
                }
                if (targetCount == 7) {
                    GameHandler.SetCameraMoveSpeedModifier(5.5f);
                    GameHandler.SetZoom(60f);
                }
                if (targetCount == 10) {
                    GameHandler.SetCameraMoveSpeedModifier(6f);
                    GameHandler.SetZoom(70f);
                }
                if (targetCount == 14) {
                    GameHandler.SetCameraMoveSpeedModifier(6f);
                    GameHandler.SetZoom(80f);
                }

                targetCount++;
                state = State.AttackTarget_Slide;
            }
            break;
        case State.AttackTarget_Slide:
            // Slides the player 20 units per real second along the last dash direction until the
            // dash's time runs out.
            Player.instance.TeleportTo(Player.instance.GetPosition() + lastDir * 20f * Time.unscaledDeltaTime); // Super high speed
            nextTargetTimer -= Time.unscaledDeltaTime;
            if (nextTargetTimer <= 0f) {
                state = State.AttackTarget;
            }
            break;
        case State.ClearLastDash:
            nextTargetTimer -= Time.unscaledDeltaTime;
            if (nextTargetTimer <= 0f) {
                // This runs 0.2 s after the dash back. The sheathe sounds play 0.5 s later, and
                // the final damage comes 1.2 s later.
                Effect_SuperSlash_Dash.AllDashesSpawned();
                nextTargetTimer = 1.2f;
                FunctionTimer.NewTimer(() => {
                    Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Sheathe, Player.instance.GetPosition());
                    Sound_Manager.PlaySound(myNameSpace.Sound.BulletTime_Out, Player.instance.GetPosition()); 
                }, .5f, true);
                state = State.DamageAllTargets;
            }
            break;
        case State.DamageAllTargets:
            nextTargetTimer -= Time.unscaledDeltaTime;
            if (nextTargetTimer <= 0f) {
                // Each gathered target still alive takes combo damage and leaves no static dead
                // body.
                foreach (ITargetable target in targetList) {
                    if (target.IsDead()) {
                        continue;
                    }

                    int testPopInt = 5;
                    List<Player.GamepadButton> targetHealthButtonList = target.GetHealthButtonList();
                    if (targetHealthButtonList != null) {
                        testPopInt = targetHealthButtonList.Count;
                    }

                    if (target is Unit) {
                        (target as Unit).SetSpawnStaticDeadBody(false);
                    }

                    target.DamagePlayerCombo(Player.Combo.SuperSlash);
                }

				Steamworks_Stats.TryAchievement("useSuperSlash");

                Player.instance.SuperSlash_EnemiesDamaged();
                GameHandler.FootstepsSoundResume();
                // Emptying the slot ends the Update_Static calls.
                instance = null;
            }
            break;
        }
    }

    /// <summary>
    /// Takes entries from the front, skipping null, dead or transformless ones while more entries
    /// remain. The last entry taken can still be invalid, which the caller checks. The caller must
    /// make sure attackList is not empty.
    /// </summary>
    private ITargetable GetNextTarget() {
        ITargetable target = attackList[0];
        attackList.RemoveAt(0);
        while ((target == null || target.IsDead() || target.GetTransform() == null) && attackList.Count > 0) {
            target = attackList[0];
            attackList.RemoveAt(0);
        }
        return target;
    }

    public static void Update_Static() {
        if (instance != null) {
            instance.Update();
        }
    }
}
