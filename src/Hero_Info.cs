/*
 * Holds a knight's lasting stats and turns them into, and back from, one delimited save string.
 * Level and the four per-stat level additions are the inputs. SetupAll turns them into health,
 * speed, the invulnerability cone and respawn time, and passes defense and attack on to each
 * Hero_ActionInfo in actionInfoList. Gaining experience raises the level through a fixed table and
 * adds new actions with SetupHeroActions. The name and skeleton are only made the first time they
 * are asked for, from Twitch, Steam friends or a generated pool. Static factories build preset
 * enemy heroes, and Save and the string constructor must keep the same field order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
 * Information about a Hero
 * Level
 * Status
 * Skills
 * */
public class Hero_Info {

    /// <summary>
    /// Not saved as an object; Save writes its index in Overmap.heroList, and loading resolves it
    /// later. When set, it supplies the sprite sheets and the squad size.
    /// </summary>
    [System.NonSerialized] public Overmap_Hero overmapHero;

    public enum NameType {
        Generated,
        SteamFriends,
        Twitch,
        FullKnight,
        RegularSkeleton,
    }

    /// <summary>
    /// Null until GetSkeleton builds one, or until a save with a skeleton is loaded; Save writes an
    /// empty field while it is null.
    /// </summary>
    private ISkeleton skeleton;
    public int experience;          // Current Exp towards next Level
    public int level;
    public int levelHealth;         // Level addition from Health Buttons
    public int levelDefense;        // Level additions from Defense
    public int levelSpeed;          // Level additions from Speed
    public int levelAttack;         // Level additions from Attack
    protected string Name;   // Name of the Hero
    protected NameType nameType; // Origin of the Hero name

    public int health;
    public int heroHealthSize;
	public int healthAmountPerCombo;
    public float speed;
    public bool isEnemy;

    /// <summary>
    /// Set by SetupInvulnAngle from level plus levelDefense, for example 145 degrees at a combined
    /// value of 9.
    /// </summary>
    public int invulnAngle;             // Angle invincibility (cone invinsibility)
    public int invulnAngleRandomRange;
    public float invulnAngleRefreshTimer; // Once per X seconds, refreshes the invulnAngle by move

    public float respawnTimer; // Respawn timer in secs

    public int squadMaxUnitAmount; // Grant access to more units

    public Damage_Info damageInfo;

    /* Hero Actions */
    public List<Hero_ActionInfo> actionInfoList;
    /* Hero Actions */

    public Hero_Info() { }

    /// <summary>
    /// Builds a fresh hero with an empty name, so the first GetName call picks one. The action list
    /// starts empty, so callers add actions before Setup for them to receive defense and attack
    /// scaling.
    /// </summary>
    public Hero_Info(Overmap_Hero overmapHero, bool isEnemy) {
        this.overmapHero = overmapHero;
        this.isEnemy = isEnemy;
        Name = string.Empty;
        nameType = NameType.Generated;
        
        // Player damage is 10 and hero and building damage are 5, set over the six values passed
        // to the constructor.
        damageInfo = new Damage_Info(1, 1, 1, 1, 1, 1);
        damageInfo.player = 10;
        damageInfo.hero = 5;
        damageInfo.building = 5;

        actionInfoList = new List<Hero_ActionInfo>();
    }

    /// <summary>
    /// Reads fields by fixed position, matching the array order in Save; index 11 (the overmap
    /// hero) is handled last, through LinkReferences.
    /// </summary>
    public Hero_Info(string save) {
        string[] content = MyUtils.SplitString(save, "#HEROINFO#");

        // Saves at or below version 1.04c have their skeleton text rewritten before it is parsed.
        if (GameHandler.IsOldOrEqualVersion(VersionInfo.versionLoaded, "1.04c")) {
            content[0] = Skeleton.FixOldSkeletonSaves_V014c(content[0]);
        }
        skeleton = Skeleton.LoadSkeleton(content[0]);
        health = int.Parse(content[1]);
        heroHealthSize = int.Parse(content[2]);
        healthAmountPerCombo = int.Parse(content[3]);
        // Booleans are stored as "1" or "0"; any other text loads as false.
        isEnemy = content[4] == "1";
        invulnAngle = int.Parse(content[5]);
        invulnAngleRandomRange = int.Parse(content[6]);
        invulnAngleRefreshTimer = MyUtils.Load_Float(content[7], 1000f);
        respawnTimer = MyUtils.Load_Float(content[8], 1000f);

        damageInfo = Damage_Info.Load(content[9]);

        actionInfoList = MyUtils.Load_List<Hero_ActionInfo>(content[10], Hero_ActionInfo.Load, "#HEROACTIONINFOLIST#");

        Name = content[12];

        squadMaxUnitAmount = int.Parse(content[13]);

        level = int.Parse(content[14]);
        levelHealth = int.Parse(content[15]);
        levelDefense = int.Parse(content[16]);
        levelSpeed = int.Parse(content[17]);
        levelAttack = int.Parse(content[18]);
        speed = float.Parse(content[19]);
        MyUtils.StringArrPushIfIndex(20, ref content, "Generated");
        nameType = MyUtils.GetEnumFromString<NameType>(content[20]);

        /*
         * Version Upgrade Checks
         * */
        foreach (string versionStr in GameHandler.GetPreviousSaveVersions()) {
            // Old save, needs updating!
            switch (versionStr) {
                case "0.08":
                    Debug.Log("0.08 - Added building damage to Knights");
                    damageInfo.building = 5;
                    break;
                case "0.11":
                    Debug.Log("0.11 - Adding hero actions");
                    if (Name != "Village Captain") {
                        SetupHeroActions();
                    }
                    break;
                case "0.13":
                    Debug.Log("0.13 - Removing duplicate actions");
                    List<Hero_ActionInfo> newHeroActinoInfoList = new List<Hero_ActionInfo>();
                    foreach (Hero_ActionInfo heroActionInfo in actionInfoList) {
                        bool duplicate = false;
                        foreach (Hero_ActionInfo heroActionInfoTest in newHeroActinoInfoList) {
                            if (heroActionInfoTest.type == heroActionInfo.type) {
                                duplicate = true;
                                break;
                            }
                        }
                        if (!duplicate) {
                            newHeroActinoInfoList.Add(heroActionInfo);
                        }
                    }
                    string str = "Hero Actions: ";
                    foreach (Hero_ActionInfo heroActionInfo in actionInfoList) {
                        str += heroActionInfo.type + "; ";
                    }
                    Debug.Log(str);
                    actionInfoList = newHeroActinoInfoList;
                    str = "New Hero Actions: ";
                    foreach (Hero_ActionInfo heroActionInfo in actionInfoList) {
                        str += heroActionInfo.type + "; ";
                    }
                    Debug.Log(str);
                    break;
            }
        }

        // SetupAll recomputes every derived stat from the loaded levels, so the loaded health,
        // speed and timers are overwritten. overmapHero is still null here, so SetupAll would
        // reset the squad to 10; the saved value is put back afterwards.
        int loadedSquadMaxUnitAmount = squadMaxUnitAmount;
        SetupAll();
        squadMaxUnitAmount = loadedSquadMaxUnitAmount;

        // The overmap hero lookup runs only when LinkReferences is invoked, against whatever
        // Overmap.heroList holds then. "-1" means the hero had no overmap hero.
        SaveLoad.LinkReferences += () => {
            if (content[11] != "-1") {
                overmapHero = MyUtils.Load_Index<Overmap_Hero>(Overmap.heroList, content[11]);
            }
        };
    }

    // Get Hero skeleton / skin
    public ISkeleton GetSkeleton() {
        // Builds a skeleton on first use. If the name is still the generated kind and the new
        // skeleton is a full knight with a known sprite, the readable sprite name replaces the
        // hero name.
        if (skeleton == null) {
            // Doesn't have a Skeleton
            // Probably a save data from when Skeleton wasn't saved with the Hero_Info
            // Generate new skeleton
            Debug.Log("Building Hero_Info.Skeleton...");
            skeleton = Skeleton.GetNewSkeleton(isEnemy, true);

            if (nameType == NameType.Generated && skeleton is SkeletonFullKnight) {
                // Use FullKnight name
                GameSettings.SpriteStruct fullKnightSpriteStruct = GameSettings.GetFullKnightSpriteStruct((skeleton as SkeletonFullKnight).fullKnightSpriteName);
                if (fullKnightSpriteStruct != null) {
                    Name = fullKnightSpriteStruct.nameReadable;
                    nameType = NameType.FullKnight;
                }
            }
        }
        return skeleton;
    }

    /// <summary>
    /// Stores the name as given; an empty string makes the next GetName call choose a new one.
    /// </summary>
    public void SetName(string Name, NameType nameType) {
        this.Name = Name;
        this.nameType = nameType;
    }

    public NameType GetNameType() {
        return nameType;
    }

    /// <summary>
    /// Chooses a name once, then returns the stored one. With Twitch on, it takes a Twitch username
    /// or falls back to a generated unique name. Otherwise it tries random Steam friend names until
    /// one is unique on the overmap or none are left, and then falls back the same way. nameType
    /// records which source won.
    /// </summary>
    public string GetName() {
        if (Name == string.Empty) {
            // Doesn't have a name
            Debug.Log("Building Hero_Info.Name...");

            if (TwitchIrc_Single.IsEnabled()) {
                // Twitch integration, use Twitch names
                string givenName = TwitchIrc_Single.GetKnightUsername();
                if (givenName == null) {
                    // No usernames left or unavailable
                    nameType = NameType.Generated;
                    givenName = GetRandomHeroNameUnique();
                } else {
                    nameType = NameType.Twitch;
                }
                Name = givenName;
                return Name;
            } else {
                // No Twitch integration

                // Check Steam
                string givenName = null; // Name to give this Knight
                // Each name that is not unique is dropped and another is drawn. givenName is null
                // after the loop unless a unique one was found.
                while (SteamManager.HasRandomSteamFriendName()) {
                    givenName = SteamManager.GetRandomSteamFriendName();
                    // Check uniqueness
                    if (Overmap.IsHeroNameUnique(givenName)) {
                        // Unique
                        break;
                    } else {
                        // Not Unique, find another one
                        givenName = null;
                    }
                }
                if (givenName == null) {
                    // No names left or unavailable
                    nameType = NameType.Generated;
                    givenName = GetRandomHeroNameUnique();
                } else {
                    // Set name
                    nameType = NameType.SteamFriends;
                }
                Name = givenName;
                return Name;
            }

        }
        return Name;
    }

    /// <summary>
    /// An empty name never matches, not even an empty compare string, and unlike GetName this does
    /// not trigger choosing a name.
    /// </summary>
    public bool NameEquals(string compare) {
        if (Name == string.Empty) return false;
        return Name == compare;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    /// <summary>
    /// Constant: every hero counts as having a squad.
    /// </summary>
    public bool HasSquad() {
        return true;
    }

    /// <summary>
    /// Prefers the linked overmap hero's sheet. Without one it uses the skeleton, building it if
    /// needed.
    /// </summary>
    public Texture2D GetSkeletonSpriteSheet() {
        if (overmapHero != null) {
            return overmapHero.GetSkeletonSpriteSheet();
        }
        return GetSkeleton().GetSkeletonSpriteSheet();
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        if (overmapHero != null) {
            return overmapHero.GetSkeletonSpriteSheetOvermap();
        }
        return GetSkeleton().GetSkeletonSpriteSheetOvermap();
    }

    /*
     * Experience
     * */
    private static int[] experiencePerLevel = new int[] {
        100,    // 0->1
        170,    // 1->2
        250,    // 2->3
        300,    // 3->4
        350,    // 4->5
        400,    // 5->6
        450,    // 6->7
        500,    // 7->8
        550,    // 8->9
        600,    // 9->10
    };

    /// <summary>
    /// Only friendly heroes that have a Hero_Info gain the experience; enemy heroes are skipped.
    /// </summary>
    public static void AddExperienceToFriendlyHeroes(int xp) {
        foreach (Overmap_Hero hero in Overmap.heroList) {
            if (!hero.IsEnemy() && hero.heroInfo != null) {
                hero.heroInfo.AddExperience(xp);
            }
        }
    }

    /// <summary>
    /// experiencePerLevel[level] is the cost of the next level, and level stops at 9. Example:
    /// level 0 with 50 experience, plus 250, gives 300. Paying 100 leaves 200 at level 1, paying
    /// 170 leaves 30 at level 2, and 30 is below 250, so it stops. Each level-up reruns
    /// SetupHeroActions and notifies the overmap hero. At level 9 new experience is ignored.
    /// </summary>
    public void AddExperience(int xp) {
        if (level >= 9) {
            // At cap
            return;
        }
        experience += xp;
        // Try level up
        while (experience >= experiencePerLevel[level] && level < 9) {
            // Leftover experience carries over toward the next level. The log shows level+1, a
            // one-based display level.
            experience -= experiencePerLevel[level];
            level++;
            Debug.Log("Knight Level Up: " + Name + " -> " + (level + 1));

            // Re-setup Hero Actions
            SetupHeroActions();

            // Trigger overmapHero event sequence
            if (overmapHero != null) {
                overmapHero.HeroLevelUp();
            }
        }
    }

    /// <summary>
    /// Combines the base level and the stat's own additions over 18, so level 9 with 9 additions
    /// gives 1.
    /// </summary>
    public float GetLevelHealthNorm() {
        return (level + levelHealth) / 18f;
    }

    public float GetLevelDefenseNorm() {
        return (level + levelDefense) / 18f;
    }

    public float GetLevelSpeedNorm() {
        return (level + levelSpeed) / 18f;
    }

    public float GetLevelAttackNorm() {
        return (level + levelAttack) / 18f;
    }

    public void PrintInfo() {
        string actionStr = string.Empty;
        foreach (Hero_ActionInfo heroInfo in actionInfoList) {
            actionStr += heroInfo.type + "; ";
        }
        Debug.Log(Name + ": L" + level + ",H" + levelHealth + ",D" + levelDefense + ",S" + levelSpeed + ",A" + levelAttack + ";\t" + actionStr);
    }

    /*
     * Setup with Levels, used for the OvermapHeroes
     * */
    public void Setup(int level, int levelHealth, int levelDefense, int levelSpeed, int levelAttack) {
        // Stores the levels before SetupAll so that every derived value uses them. Actions already
        // in actionInfoList get their defense and attack scaled here.
        this.level = level;
        this.levelHealth = levelHealth;
        this.levelDefense = levelDefense;
        this.levelSpeed = levelSpeed;
        this.levelAttack = levelAttack;

        SetupAll();
    }

    public void SetupAll() {
        // Each stat uses level plus its own additions; defense also drives the invulnerability
        // cone, and respawn uses level alone. SetupSquadMaxUnitAmount(0) resets the squad, so
        // callers that want another size call it afterwards.
        SetupHealth(level + levelHealth);
        SetupDefense(level + levelDefense);
        SetupInvulnAngle(level + levelDefense);
        SetupSpeed(level + levelSpeed);
        SetupAttack(level + levelAttack);
        SetupSquadMaxUnitAmount(0);
        SetupRespawn(level);
    }

    public void SetupSpeed(int level) {
        // Goes from 48 at 0 to 77 at 18; for example, 9 gives 48 + 14.5 = 62.5.
        speed = 48f + (float)level / 18f * 29f;
    }

    public float GetMovementSpeed_FootstepSoundPitch() {
        // Goes from a pitch of 1.25 at combined speed level 0 to 1.7 at 18, using the current
        // level and levelSpeed rather than the speed field.
        return 1.25f + ((float)(level + levelSpeed) / 18f) * (1.7f - 1.25f);
    }

    /// <summary>
    /// Does nothing to actions added to actionInfoList after this call until it runs again.
    /// </summary>
    public void SetupDefense(int level) {
        foreach (Hero_ActionInfo heroInfo in actionInfoList) {
            heroInfo.SetupDefense(level);
        }
    }

    public void SetupAttack(int level) {
        foreach (Hero_ActionInfo heroInfo in actionInfoList) {
            heroInfo.SetupAttack(level);
        }
    }

    public void SetupRespawn(int level) {
        // 40 seconds at level 0, down to 30 at level 9.
        respawnTimer = 40f - 10f * ((float)level / 9f);
    }

    /// <summary>
    /// With an overmap hero the squad is 60% of its maximum soldier count, rounded; for example, 50
    /// gives 30. Without one, difficulty 0 to 5 gives 10 to 60, and any other value falls to the
    /// default case, giving 10.
    /// </summary>
    public void SetupSquadMaxUnitAmount(int difficulty) {
        if (overmapHero != null) {
            squadMaxUnitAmount = Mathf.RoundToInt(overmapHero.GetMaxSoldierAmount() * 0.6f);
        } else {
            switch (difficulty) {
                default:
                case 0: squadMaxUnitAmount = 10; break;
                case 1: squadMaxUnitAmount = 20; break;
                case 2: squadMaxUnitAmount = 30; break;
                case 3: squadMaxUnitAmount = 40; break;
                case 4: squadMaxUnitAmount = 50; break;
                case 5: squadMaxUnitAmount = 60; break;
            }
        }
    }

    public void SetupHealth(int level) {
        // At 9: health 50 + 100 = 150, heroHealthSize 2 + 1 = 3, healthAmountPerCombo 12 + 9 = 21.
        health = Mathf.RoundToInt(50f + ((float)level) / 18f * 200f);
        heroHealthSize = Mathf.RoundToInt(2f + ((float)level) / 18f * 2f);
        healthAmountPerCombo = Mathf.RoundToInt(12f + ((float)level) / 18f * 18f);
    }

    public void SetupInvulnAngle(int level) {
        // At 9: cone 120 + 25 = 145, random range 30 - 10 = 20, refresh every 10 - 3.75 = 6.25
        // seconds. Higher defense widens the cone, narrows its randomness and refreshes it more
        // often.
        invulnAngle = Mathf.RoundToInt(120f + ((float)level) / 18f * 50f);
        invulnAngleRandomRange = Mathf.RoundToInt(30f + ((float)level) / 18f * -20f);
        invulnAngleRefreshTimer = 10f - ((float)level) / 18f * 7.5f;
    }
    
    /// <summary>
    /// Null results from Spawn are skipped, so the list never holds null entries from these adders.
    /// </summary>
    public void AddHeroActionInfo(Hero_ActionInfo.Type type) {
        Hero_ActionInfo heroActionInfo = Hero_ActionInfo.Spawn(type);
        if (heroActionInfo != null) {
            actionInfoList.Add(heroActionInfo);
        }
    }

    public void AddHeroActionInfo(Hero_ActionInfo heroActionInfo) {
        if (heroActionInfo != null) {
            actionInfoList.Add(heroActionInfo);
        }
    }

    /*
     * Returns a list of Passive Hero actions, to be setup at Hero creation
     * */
    public List<Hero_Action> GetPassiveHeroActionList(Hero hero) {
        // Only passive actions are spawned, with no animation or target; a null spawn is logged
        // and left out.
        List<Hero_Action> passiveHeroActionList = new List<Hero_Action>();
        foreach (Hero_ActionInfo heroInfo in actionInfoList) {
            // Go around all Heroes with their actions
            if (heroInfo.IsPassive()) {
                // This action is passive!
                Hero_Action heroAction = Hero_Action.Spawn(heroInfo, hero, null, null);
                if (heroAction != null) {
                    passiveHeroActionList.Add(heroAction);
                } else {
                    Debug.Log("#### Bug! Null hero action! " + heroInfo.type);
                }
            }
        }
        return passiveHeroActionList;
    }

    /*
     * Spawns a random Hero Action
     * Factors in use timer (IsOnCooldown())
     * */
    public Hero_Action SpawnHeroAction(Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) {
        // Make a copy of the list
        List<Hero_ActionInfo> availableHeroInfoList = new List<Hero_ActionInfo>(actionInfoList);
        // Go around all Actions it has
        for (int i=0; i<availableHeroInfoList.Count; i++) {
            // Works on a copy, so removing unusable and passive entries leaves actionInfoList
            // unchanged. The i-- after RemoveAt keeps the loop from skipping the element that
            // moved into slot i.
            if (!availableHeroInfoList[i].CanUse() || availableHeroInfoList[i].IsPassive()) {
                // Not available right now!
                availableHeroInfoList.RemoveAt(i);
                i--;
            }
        }

        // Pick a random Action
        Hero_ActionInfo heroInfo = availableHeroInfoList[UnityEngine.Random.Range(0, availableHeroInfoList.Count)];

        // Spawn the hero Action
        Hero_Action heroAction = Hero_Action.Spawn(heroInfo, hero, unitAnimation, target);
        // Only a successful spawn is reported back to its info through ActionSpawned.
        if (heroAction != null) {
            // Success spawning
            heroInfo.ActionSpawned(heroAction);
        }

        return heroAction;
    }

    /// <summary>
    /// Base count by level: 0–1 gives 1, 2–4 gives 2, 5–7 gives 3, 8–9 gives 4. Friendly heroes at
    /// level 5 or more get one more, so a friendly level 6 hero gets 4 and an enemy one gets 3.
    /// </summary>
    private int GetTotalActionAmount() {
        int totalHeroActions = 1;
        if (level >= 0 && level <= 1) totalHeroActions = 1;
        if (level >= 2 && level <= 4) totalHeroActions = 2;
        if (level >= 5 && level <= 7) totalHeroActions = 3;
        if (level >= 8 && level <= 9) totalHeroActions = 4;

        // Players have a better action spectrum
        if (!IsEnemy() && level >= 5) {
            totalHeroActions++;
        }

        return totalHeroActions;
    }

    /// <summary>
    /// Existing actions are taken out of the candidate types first, so no type is added twice. The
    /// list is then filled to the total plus one, which for a friendly level 6 hero means 5
    /// actions.
    /// </summary>
    public void SetupHeroActions() {
        int totalHeroActions = GetTotalActionAmount();

        // Create a list of all Hero Actions
        List<Hero_ActionInfo.Type> heroActionTypeList = Hero_ActionInfo.GetAllTypesList(IsEnemy(), level);
        // Go around all the existing hero Actions
        foreach (Hero_ActionInfo actionInfo in actionInfoList) {
            // Remove them from the heroTypeList
            heroActionTypeList.Remove(actionInfo.type);
        }

        // Each pick is removed from the candidates, so later picks cannot repeat it.
        while (actionInfoList.Count < (totalHeroActions + 1)) {
            // Not enough hero actions
            // Pick random action type
            int randomIndex = UnityEngine.Random.Range(0, heroActionTypeList.Count);
            // Add action
            AddHeroActionInfo(heroActionTypeList[randomIndex]);
            // Remove action from data list so it doesn't repeat
            heroActionTypeList.RemoveAt(randomIndex);
        }
    }

    /*
     * Returns the Hero_Info for different types of preset, pre-configured heroes
     * */
    public static Hero_Info GetPresetHero(Preset_Hero presetHero, int difficulty) {
        bool isEnemy = true;
        return GetMiniHeroInfo(presetHero, difficulty, isEnemy);
    }

    public static string GetRandomHeroName() {
        string[] firstName = new string[] {
            "Davos", "Stannis", "Merek", "Ulric", "Tybalt", "Borin", "Terrowin", "Rowan", "Fendrel", "Hadrian",
            "Crewe", "Walter", "Earl", "Geoffrey", "John", "Oliver", "Joseph", "William", "Francis", "Simon",
            "Charles", "Benedict", "Gregory", "Peter", "Henry", "Frederick", "Walter", "Thomas", "Arthur", "Bryce",
            "Donald", "Leofrick", "Rulf", "Robin", "Gavin", "Terryn", "Leo", "Cedric", "Josef", "Quinn",
            "Tristan", "Lance", "Leon", "Nicholas", "Alphonse", "Warren", "Randal", "Urien", "Sam", "Alvin",
            "Calvin", "Kelvin", "Baldwin"
        };
        string[] lastName = new string[] {
            "Mighty", "Strong", "Brave", "Decent", "Loyal", "Just", "Bold", "Honest", "Confident", "Patient",
            "Noble", "Royal", "Fearless", "Defiant", "Careful", "Intrepid", "Benevolent", "Fighter", "Proud", "Free",
            "Gracious", "Resolute", "Violent"
        };
        return firstName[UnityEngine.Random.Range(0, firstName.Length)] + " the " + lastName[UnityEngine.Random.Range(0, lastName.Length)];
    }

    public static string GetRandomHeroNameUnique() {
        const int safetyOverflowLimit = 1000;
        string givenName;
        bool reroll;
        int overflowCounter = 0;
        do {
            givenName = GetRandomHeroName();
            reroll = !Overmap.IsHeroNameUnique(givenName);
            overflowCounter++;
            if (overflowCounter >= safetyOverflowLimit) {
                Debug.LogWarning("Triggered GetRandomHeroNameUnique() overflow safety!");
                break;
            }
        } while (reroll);
        return givenName;
    }

    /*
     * Mini-hero configs
     * */
    public static Hero_Info GetMiniHeroInfo(Preset_Hero presetHero, int difficulty, bool isEnemy) {
        // Every preset is an overmap-less hero starting with FovAttack. The preset actions are
        // added before Setup so they get scaled. Names are set directly, leaving nameType as
        // Generated. A preset with no case here returns with only FovAttack and no Setup call.
        Hero_Info heroInfo = new Hero_Info(null, isEnemy);
        // All heroes have the Fov Attack by default
        heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.FovAttack);
        switch (presetHero) {
            // VillageBase - Just troops, no base to defend
            case Preset_Hero.VillageCaptain:
                // Captain presets use level 0, with difficulty as each stat addition, and a squad
                // from difficulty/2 (integer division, so 3 gives 1, meaning 20 units).
                heroInfo.Name = "Village Captain";
                heroInfo.Setup(
                    0,
                    difficulty,
                    difficulty,
                    difficulty,
                    difficulty
                );
                heroInfo.SetupSquadMaxUnitAmount(difficulty / 2);
                break;
            case Preset_Hero.VillageCount:
                heroInfo.Name = "Village Count";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Inspire);
                heroInfo.Setup(
                    3,
                    difficulty,
                    difficulty,
                    difficulty,
                    difficulty
                );
                heroInfo.SetupSquadMaxUnitAmount(difficulty / 2);
                break;
            case Preset_Hero.VillageKnight:
                heroInfo.Name = "Village Knight";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Inspire);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Healing);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_Regeneration);
                heroInfo.Setup(
                    6,
                    1 + difficulty,
                    1 + difficulty,
                    1 + difficulty,
                    1 + difficulty
                );
                // For example, difficulty 3 gives level 6 with 4 in every stat and a squad of 2 +
                // 1 = 3, meaning 40 units.
                heroInfo.SetupSquadMaxUnitAmount(2 + difficulty / 2);
                break;

            // Outpost - ~100 units
            case Preset_Hero.OutpostCaptain:
                heroInfo.Name = "Outpost Captain";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Mortars);
                heroInfo.Setup(
                    0,
                    difficulty,
                    difficulty,
                    difficulty,
                    difficulty
                );
                heroInfo.SetupSquadMaxUnitAmount(difficulty / 2);
                break;
            case Preset_Hero.OutpostCount:
                heroInfo.Name = "Outpost Count";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_UnitRandomHealthButtons);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Mortars);
                heroInfo.Setup(
                    4,
                    difficulty,
                    difficulty,
                    difficulty,
                    difficulty
                );
                heroInfo.SetupSquadMaxUnitAmount(1 + difficulty / 2);
                break;
            case Preset_Hero.OutpostKnight:
                heroInfo.Name = "Outpost Knight";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_UnitRandomHealthButtons);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Mortars);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Earthshatter);
                heroInfo.Setup(
                    7,
                    1 + difficulty,
                    1 + difficulty,
                    1 + difficulty,
                    1 + difficulty
                );
                heroInfo.SetupSquadMaxUnitAmount(2 + difficulty / 2);
                break;

            // Castle - Most amount of units and buildings
            case Preset_Hero.CastleCaptain:
                heroInfo.Name = "Castle Captain";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Healing);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.Setup(
                    0,
                    difficulty,
                    difficulty,
                    difficulty,
                    difficulty
                );
                // Castle presets all pass 0 here, so their squad is 10 units whatever the
                // difficulty.
                heroInfo.SetupSquadMaxUnitAmount(0);
                break;
            case Preset_Hero.CastleCount:
                heroInfo.Name = "Castle Count";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_Regeneration);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Healing);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.ThrowTraps);
                heroInfo.Setup(
                    5,
                    difficulty,
                    difficulty,
                    difficulty,
                    difficulty
                );
                heroInfo.SetupSquadMaxUnitAmount(0);
                break;
            case Preset_Hero.CastleKnight:
                heroInfo.Name = "Castle Knight";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_Regeneration);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_RiposteWrongButton);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Healing);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.ThrowTraps);
                heroInfo.Setup(
                    9,
                    2 + difficulty,
                    2 + difficulty,
                    2 + difficulty,
                    2 + difficulty
                );
                heroInfo.SetupSquadMaxUnitAmount(0);
                break;
        }
        return heroInfo;
    }

    public enum Preset_Hero {
        // Different variations of a Village, with different house amounts
        VillageCaptain,
        VillageCount,   // Medium House amount, counts as a full size Base
        VillageKnight,
        // Outpost - 10 houses, 2 towers
        OutpostCaptain,
        OutpostCount,   // Full Outpost
        OutpostKnight,
        // Castle - Major base, 25 houses, 3 towers, 1 barracks
        CastleCaptain,
        CastleCount,    // Full Castle
        CastleKnight,
    }

    /// <summary>
    /// Lets Save be passed as a delegate to list-saving helpers.
    /// </summary>
    public static string Save_Static(Hero_Info single) {
        return single.Save();
    }

    /// <summary>
    /// The array index of each entry is the content index the string constructor reads. Adding or
    /// moving a field needs the same change in both places.
    /// </summary>
    public string Save() {
        string[] saveData = new string[] {
            skeleton == null ? string.Empty : skeleton.SaveSkeleton(),
            health + string.Empty,
            heroHealthSize + string.Empty,
            healthAmountPerCombo + string.Empty,
            isEnemy ? "1" : "0",
            invulnAngle + string.Empty,
            invulnAngleRandomRange + string.Empty,
            MyUtils.Save_Float(invulnAngleRefreshTimer, 1000f),
            MyUtils.Save_Float(respawnTimer, 1000f),
            damageInfo.Save(),
            MyUtils.Save_List<Hero_ActionInfo>(actionInfoList, Hero_ActionInfo.Save_Static, "#HEROACTIONINFOLIST#"),
            overmapHero == null ? "-1" : (MyUtils.Save_Index<Overmap_Hero> (Overmap.heroList, overmapHero) + string.Empty),
            Name,
            squadMaxUnitAmount + string.Empty,
            level + string.Empty,
            levelHealth + string.Empty,
            levelDefense + string.Empty,
            levelSpeed + string.Empty,
            levelAttack + string.Empty,
            speed + string.Empty,
            nameType.ToString(),
        };

        // The separator must not appear inside any saved field, or fields would split in the wrong
        // places when loaded.
        return string.Join("#HEROINFO#", saveData);
    }

    /// <summary>
    /// Delegate-friendly wrapper around the string constructor, including its deferred overmap
    /// link.
    /// </summary>
    public static Hero_Info Load(string save) {
        return new Hero_Info(save);
    }
}
