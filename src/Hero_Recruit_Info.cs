/*
 * Describes a knight offered for recruitment: its Hero_Info, a soldier count rounded to tens and a
 * price worked out from its levels, saved and loaded as one delimited string.
 */
using UnityEngine;

/*
 * Info about a Hero to be recruited, stats, cost, etc.
 * */
public class Hero_Recruit_Info {

    public Hero_Info heroInfo;
    public int soldierAmount;
    public int cost;
    public bool isEnemy;

    public Hero_Recruit_Info(bool isEnemy, int level, int levelHealth, int levelDefense, int levelSpeed, int levelAttack,
        int soldierAmount, float costModifier) {
        this.isEnemy = isEnemy;
        // Level counts four times as much as a stat addition. For example, level 3 with 1 in each
        // stat and a modifier of 1 gives (12 + 4) × 20 = 320.
        this.cost = Mathf.RoundToInt((float)(level * 4 + levelHealth + levelDefense + levelSpeed + levelAttack) * costModifier * 20f);
        // Rounds to the nearest ten; for example, 47 gives 50.
        this.soldierAmount = Mathf.RoundToInt((float)soldierAmount / 10f) * 10;

        heroInfo = new Hero_Info(null, isEnemy);
        heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.FovAttack);
        heroInfo.Setup(level, levelHealth, levelDefense, levelSpeed, levelAttack);
        // Runs after Setup so that GetTotalActionAmount sees the final level.
        heroInfo.SetupHeroActions(); // Setup Hero Actions after level
    }

    public Hero_Recruit_Info(string save) {
        string[] data = MyUtils.SplitString(save, "#HERORECRUITINFO#");

        heroInfo = Hero_Info.Load(data[0]);
        soldierAmount = int.Parse(data[1]);
        isEnemy = data[2] == "1";
        cost = int.Parse(data[3]);
    }

    public static string Save_Static(Hero_Recruit_Info single) { return single.Save(); }

    public string Save() {
        string[] saveData = new string[] {
            heroInfo.Save(),
            soldierAmount + string.Empty,
            isEnemy ? "1" : "0",
            cost + string.Empty,
        };

        return string.Join("#HERORECRUITINFO#", saveData);
    }

    public static Hero_Recruit_Info Load(string save) {
        return new Hero_Recruit_Info(save);
    }
}
