/*
 * Keeps the progress of the challenge modes: a token balance, shared upgrades, and one score and
 * one upgrade set per challenge, all held in static state and written to one binary file. Init
 * must run first: it builds every upgrade and score object and then, if the file exists, loads it.
 * Later calls read or change that state, and SaveAll writes it back as ten 100-byte sections.
 * Upgrade purchases go through the generic PerChallengeUpgrades base, which takes tokens from the
 * shared balance before raising a level.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ChallengesMode {
	
    /// <summary>
    /// Binary save file kept next to the game data; Init reads it and SaveAll overwrites it in
    /// full.
    /// </summary>
    private static string saveFilePath = Application.dataPath + "/challenges.chb";

    /// <summary>
    /// Shared currency for every upgrade purchase; it is stored in the header section just after
    /// the version byte.
    /// </summary>
    private static int upgradeTokens;

	/// <summary>
	/// Order matters here. LoadAll reaches every object through its static instance field, so all
	/// of them are built first. Each construction also resets its upgrade levels to zero, so a
	/// missing file leaves a fresh state.
	/// </summary>
	public static void Init() {
		new MainUpgrades();

		new GameMode_Challenge_SuperSelf.Score();
		new GameMode_Challenge_SuperSelf.Upgrades();

		new GameMode_Challenge_ProvideSupport.Score();
		new GameMode_Challenge_ProvideSupport.Upgrades();

		new GameMode_Challenge_Bleeding.Score();
		new GameMode_Challenge_Bleeding.Upgrades();

		new GameMode_Challenge_ArcherSurround.Score();
		new GameMode_Challenge_ArcherSurround.Upgrades();
        
        //File structure.  | HEADER | MainUpgrades | SuperSelf Score | SuperSelf Upgrades | ...
        if (System.IO.File.Exists(saveFilePath)) {
            byte[] byteArr = System.IO.File.ReadAllBytes(saveFilePath);
            LoadAll(byteArr);
        } else {
            // No save exists
        }
	}

    /// <summary>
    /// Matching is case-insensitive, so "bleeding" or "BLEEDING" both give Challenge.Bleeding. Any
    /// string that matches no member also falls back to Challenge.Bleeding.
    /// </summary>
    public static Challenge GetChallengeFromString(string str) {
        foreach (Challenge c in System.Enum.GetValues(typeof(Challenge))) {
            if (str.ToLower() == c.ToString().ToLower()) {
                return c;
            }
        }
        return Challenge.Bleeding;
    }

    /// <summary>
    /// Any state not listed falls through the default label to the empty medal, the same sprite as
    /// Unplayed.
    /// </summary>
    public static Sprite GetMedalSprite(ChallengeState challengeState) {
        switch (challengeState) {
        default:
        case ChallengeState.Unplayed: return SpriteHolder.instance.s_MedalEmpty;
            case ChallengeState.Bronze: return SpriteHolder.instance.s_MedalBronze;
            case ChallengeState.Silver: return SpriteHolder.instance.s_MedalSilver;
            case ChallengeState.Gold: return SpriteHolder.instance.s_MedalGold;
        }
    }

    /// <summary>
    /// The four listed challenges return the same id; any other value returns -1.
    /// </summary>
    public static int GetDLCAppId(Challenge challenge) {
        switch (challenge) {
        case Challenge.Bleeding: return 694200;
        case Challenge.ArcherSurround: return 694200;
        case Challenge.ProvideSupport: return 694200;
        case Challenge.SuperSelf: return 694200;
        default: return -1;
        }
    }
    
    public static void AddUpgradeTokens(int amount) {
        upgradeTokens += amount;
        Debug.Log("UpgradeTokens += " + amount + "; " + upgradeTokens);
    }

    /// <summary>
    /// A balance equal to the cost is enough. For example, 15 tokens and a cost of 15 leave 0 and
    /// return true. On failure the balance is left unchanged.
    /// </summary>
    public static bool TrySpendUpgradeTokens(int amount) {
        if (upgradeTokens >= amount) {
            upgradeTokens -= amount;
            return true;
        } else {
            return false;
        }
    }

    public static int GetUpgradeTokens() { return upgradeTokens; }

    public static ISkeleton GetISkeleton() {
        return Options.GetChallengesISkeleton();
    }
    
    public class Score {
        /*
         * Parent class for Score classes
         * 1 copy of Score saved per Challenge*/

        public Challenge challenge;
        public ChallengeState challengeState;

		public virtual byte[] Save() { return null; } //Save SaveData

		public virtual void Load(byte[] byteArr) { } //Load from bytes
        
        /// <summary>
        /// Compares the enum's underlying order, Unplayed 0 through Gold 3. For example, a stored
        /// Silver checked against Bronze gives 2 &gt;= 1, which is true.
        /// </summary>
        public bool IsChallengeStateEqualOrBetter(ChallengeState compare) {
            return (int)challengeState >= (int)compare;
        }

        public bool ReachedBronzeBefore() {
            return challengeState == ChallengeState.Bronze || challengeState == ChallengeState.Silver || challengeState == ChallengeState.Gold;
        }
        public bool ReachedSilverBefore() {
            return challengeState == ChallengeState.Silver || challengeState == ChallengeState.Gold;
        }
        public bool ReachedGoldBefore() {
            return challengeState == ChallengeState.Gold;
        }
    }

    public enum Challenge {
        Bleeding,
        ArcherSurround,
        ProvideSupport,
        SuperSelf,
    }

    public enum ChallengeState {
        Unplayed,
        Bronze,
        Silver,
        Gold,
    }
    
    /// <summary>
    /// Upgrade levels are kept per enum value of T, with a default cap of 3 and a token cost that
    /// grows with each level.
    /// </summary>
    public class PerChallengeUpgrades<T> where T : struct {
        /*
         * Parent class for upgrades
         * Has per-level effects and upgrade costs
         * 1 copy per Challenge
         * Workflow:
         * 1. GetMaxUpgradeLevel()
         * 2. Init()
         * 3. [GET]GetLevelEffect()
         * 4. [SET]TryUpgrade()
         * 5. Save() Load()
         * 6. GetUpgradeCost()*/



        //Identifies upgrade
        protected static Dictionary<T, int> levelDic;

        /// <summary>
        /// Init runs on every construction, so building a new instance resets all levels of that T
        /// to zero.
        /// </summary>
        public PerChallengeUpgrades() {
            Init();
        }

        /// <summary>
        /// Both overloads pass a fixed 3 to MyUtils.GetLevelMinMax along with the caller's range
        /// and level.
        /// </summary>
        protected float GetLevelMinMax(float min, float max, int level) {
            return MyUtils.GetLevelMinMax(min, max, level, 3);
        }
        protected int GetLevelMinMax(int min, int max, int level) {
            return MyUtils.GetLevelMinMax(min, max, level, 3);
        }
        public virtual ChallengeState GetUnlockChallengeState(T type) {
            return ChallengeState.Unplayed;
        }

        //Getters
        public T[] GetTypeArr() {
            // The array follows the enum's declared order, which is the same order Save and Load
            // use for bytes.
            return (T[])System.Enum.GetValues(typeof(T));
        }

        public int GetLevel(T type) {
            // Reads the dictionary directly, so a value missing from levelDic throws instead of
            // returning 0.
            return levelDic[type];
        }

        public bool IsAboveZero(T type) {
            return GetLevel(type) > 0;
        }

        /// <summary>
        /// Sums GetMaxUpgradeLevel over every enum value, so overrides count too. MainUpgrades,
        /// with four types capped at 10, gives 40.
        /// </summary>
        public int GetTotalMaxUpgradeLevels() {
            int totalMaxLevels = 0;
            foreach (T type in System.Enum.GetValues(typeof(T))) {
                totalMaxLevels += GetMaxUpgradeLevel(type);
            }
            return totalMaxLevels;
        }

        public int GetTotalUpgradeLevels() {
            int totalLevels = 0;
            foreach (T type in System.Enum.GetValues(typeof(T))) {
                totalLevels += GetLevel(type);
            }
            return totalLevels;
        }

        public bool CanIncreaseUpgradeLevel(T type) {
            return GetLevel(type) < GetMaxUpgradeLevel(type);
        }

        public virtual int GetMaxUpgradeLevel(T type) {
            return 3;
        }

        //Setter
        public bool TryUpgrade(T type) { //Check if succeeded
            // The level is checked against the cap first, so a maxed upgrade never spends tokens.
            if (GetLevel(type) >= GetMaxUpgradeLevel(type)) {
                return false;
            } else {
                int cost = GetUpgradeCost(type);
                // Tokens are taken from the shared static balance, and the level rises only if
                // payment succeeds.
                if (TrySpendUpgradeTokens(cost)) {
                    levelDic[type]++;
					return true;
                } else {
                    return false;
                }
            }
        }
        /// <summary>
        /// By default, levels 0, 1 and 2 cost 5, 10 and 15 to raise. Any other level falls to the
        /// default label and costs 5.
        /// </summary>
        public virtual int GetUpgradeCost(T type) {
            //Return the cost of current level
            switch (GetLevel(type)) {
            default:
            case 0: return 5;
            case 1: return 10;
            case 2: return 15;
            }
        }

        //Save
        private void Init() {//Init all upgrade levels to 0
            // levelDic is a static field of a generic class, so each closed type T has its own
            // dictionary. All instances with the same T share it, and the latest construction
            // replaces it.
            levelDic = new Dictionary<T, int>();
            foreach (T type in System.Enum.GetValues(typeof(T))) {
                levelDic[type] = 0; 
            }
        }
        /// <summary>
        /// Writes one byte per enum value in declared order, so a level must fit in 0 to 255 to
        /// survive the cast.
        /// </summary>
        public byte[] Save() {
            List<byte> byteList = new List<byte>();
            foreach (T type in System.Enum.GetValues(typeof(T))) {
                byteList.Add((byte)levelDic[type]);
            }

            return byteList.ToArray();
        }

        //Load
        public void Load(byte[] byteArr) {
            int byteIndex = 0;
            foreach (T type in System.Enum.GetValues(typeof(T))) {
                levelDic[type] = byteArr[byteIndex];
                byteIndex++;
            }
        }
    }

    /// <summary>
    /// Upgrades shared by all challenges, with a cap of 10 per type and a separate cost formula.
    /// </summary>
    public class MainUpgrades : PerChallengeUpgrades<MainUpgrades.Type> {
        /*
         * Shared upgrades between all challenges*/

        public static MainUpgrades instance;
        public MainUpgrades() {
            // Sets the static reference that SaveAll and LoadAll use, so the object built most
            // recently becomes the one that is saved.
            instance = this;
        }

        /// <summary>
        /// Returns a multiplier that moves 1% per level. At level 5, MovementSpeed and HealthMax
        /// give 1.05, while DashTimer and PassiveCombo give 0.95. Any value not listed uses the
        /// MovementSpeed formula.
        /// </summary>
        public float GetLevelEffect(Type type) {
            int level = GetLevel(type);
            switch (type) {
            default:
            case Type.MovementSpeed: return 1 + level * .01f;
            case Type.HealthMax: return 1 + level * .01f;
            case Type.DashTimer: return 1 - level * .01f;
            case Type.PassiveCombo: return 1 - level * .01f;
            }
        }

        public override int GetMaxUpgradeLevel(Type type) {
            return 10;
        }

        /// <summary>
        /// The cost rises by 2 per level: 15 at level 0 and 33 at level 9. Taking one type from 0
        /// to 10 costs 240 tokens in total.
        /// </summary>
        public override int GetUpgradeCost(Type type) {
            int level = GetLevel(type);
            return 15 + level * 2;
        }

        public string GetUpgradeName(Type type) {
            switch (type) {
            default:
            case Type.MovementSpeed: return Localization.GetString(Localization.Key.Upgrade_Speed);
            case Type.HealthMax: return Localization.GetString(Localization.Key.Upgrade_Health);
            case Type.DashTimer: return Localization.GetString(Localization.Key.Upgrade_DashRecharge);
            case Type.PassiveCombo: return Localization.GetString(Localization.Key.Upgrade_PassiveCombo);
            }
        }

        public enum Type {
            MovementSpeed,
            HealthMax,
            DashTimer,
            PassiveCombo,
        }

    }

    /*
     * Save File Structure
     * 
     * | HEADER | MainUpgradesSave | ScoreSave | UpgradesSave | ScoreSave | UpgradesSave | ...
     * 
     * Each data chunk is interally 100 bytes
     * Save data for all challenge modes is reserved, 
     * accessing data with incorrect indexes while they're empty may lead to out of bounds exceptions!
     * 
     * Format follows -
     * Header | MainUpgrades | SuperSelf Score | SuperSelf Upgrades | ProvideSupport Score | ProvideSupport Upgrades | ...
     * 
     * Updating new save fields is fine, as existing fields don't break
     * However, adding or subtracting save fields in the middle will need the next save file index altered
     *
     */

    public static void SaveAll() {
        // Section i starts at byte i × 100, so, for example, Bleeding Upgrades starts at byte 700.
        // The total file is 10 × 100 = 1000 bytes, and bytes not written stay zero.
        int sectionLength = 100;
        int sectionAmount = 10;
        byte[] byteArr = new byte[sectionAmount * sectionLength];

        //HEADER
        MyUtils.ReplaceInsideArr(byteArr, SaveHeader(), 0 * sectionLength);
        //MainChallenge Upgrades
        MyUtils.ReplaceInsideArr(byteArr, MainUpgrades.instance.Save(), 1 * sectionLength);


        //SuperSelf Score
        MyUtils.ReplaceInsideArr(byteArr, GameMode_Challenge_SuperSelf.Score.instance.Save(), 2 * sectionLength);
        //SuperSelf Upgrades
        MyUtils.ReplaceInsideArr(byteArr, GameMode_Challenge_SuperSelf.Upgrades.instance.Save(), 3 * sectionLength);

        
		//ProviderSupport Score
        MyUtils.ReplaceInsideArr(byteArr, GameMode_Challenge_ProvideSupport.Score.instance.Save(), 4 * sectionLength);
        //ProviderSupport Upgrades
        MyUtils.ReplaceInsideArr(byteArr, GameMode_Challenge_ProvideSupport.Upgrades.instance.Save(), 5 * sectionLength);


        //Bleeding Score
        MyUtils.ReplaceInsideArr(byteArr, GameMode_Challenge_Bleeding.Score.instance.Save(), 6 * sectionLength);
        //Bleeding Upgrades
        MyUtils.ReplaceInsideArr(byteArr, GameMode_Challenge_Bleeding.Upgrades.instance.Save(), 7 * sectionLength);


        //ArcherSurround Score
        MyUtils.ReplaceInsideArr(byteArr, GameMode_Challenge_ArcherSurround.Score.instance.Save(), 8 * sectionLength);
        //ArcherSurround Upgrades
        MyUtils.ReplaceInsideArr(byteArr, GameMode_Challenge_ArcherSurround.Upgrades.instance.Save(), 9 * sectionLength);

        

        // Replaces the whole file in one write; no partial or appended save is made.
        System.IO.File.WriteAllBytes(saveFilePath, byteArr);
    }

    private static void LoadAll(byte[] byteArr) {
        // Each section is cut out as a 100-byte slice at the same offsets SaveAll uses, so both
        // lists must keep the same order.
        int sectionLength = 100;

        //HEADER
        LoadHeader(MyUtils.SubstringByteArr(byteArr, 0 * sectionLength, sectionLength));
        //MainChallenge Upgrades
        MainUpgrades.instance.Load(MyUtils.SubstringByteArr(byteArr, 1 * sectionLength, sectionLength));
        //SuperSelf Score
        GameMode_Challenge_SuperSelf.Score.instance.Load(MyUtils.SubstringByteArr(byteArr, 2 * sectionLength, sectionLength));
        //SuperSelf Upgrades
        GameMode_Challenge_SuperSelf.Upgrades.instance.Load(MyUtils.SubstringByteArr(byteArr, 3 * sectionLength, sectionLength));


        //ProviderSupport Score
        GameMode_Challenge_ProvideSupport.Score.instance.Load(MyUtils.SubstringByteArr(byteArr, 4 * sectionLength, sectionLength));
        //ProviderSupport Upgrades
        GameMode_Challenge_ProvideSupport.Upgrades.instance.Load(MyUtils.SubstringByteArr(byteArr, 5 * sectionLength, sectionLength));


        //Bleeding Score
        GameMode_Challenge_Bleeding.Score.instance.Load(MyUtils.SubstringByteArr(byteArr, 6 * sectionLength, sectionLength));
        //Bleeding Upgrades
        GameMode_Challenge_Bleeding.Upgrades.instance.Load(MyUtils.SubstringByteArr(byteArr, 7 * sectionLength, sectionLength));


        //ArcherSurround Score
        GameMode_Challenge_ArcherSurround.Score.instance.Load(MyUtils.SubstringByteArr(byteArr, 8 * sectionLength, sectionLength));
        //ArcherSurround Upgrades
        GameMode_Challenge_ArcherSurround.Upgrades.instance.Load(MyUtils.SubstringByteArr(byteArr, 9 * sectionLength, sectionLength));
    }

    /// <summary>
    /// Layout is byte 0 for the version, then the encoded token count from byte 1.
    /// </summary>
    private static byte[] SaveHeader() {
        //save version
        List<byte> byteList = new List<byte>();
        byteList.Add(GameHandler.versionByte);
        byteList.AddRange(MyUtils.Save_ByteInt(upgradeTokens));
        
        return byteList.ToArray();
    }

    private static void LoadHeader(byte[] byteArr) {
        // The version is read and logged only; loading goes ahead the same way whatever version it
        // finds.
        byte version = byteArr[0];
        string versionStr = GameHandler.GetVersionFromByte(version);
        Debug.Log("Loaded ChallengesMode Save Version " + versionStr);
        // Reads the token count from index 1, matching where SaveHeader put it right after the
        // version byte.
        upgradeTokens = MyUtils.Load_ByteInt(byteArr, 1);
    }
}
