/*
 * Keeps the sprite catalog and the per-game sprite selection for weapons, secondaries, armor,
 * helmets and full knights, and turns a chosen index into pixel data. Global_Init fills the
 * global_ arrays with built-in sprites, and RecheckWorkshop or Add_WorkshopOnlineAssets append
 * workshop entries. Init, Init_Defaults, Init_DefaultsAndOnline or Load then fill the current
 * arrays, which every index lookup, random pick and use count works on. Each SpriteStruct carries
 * its pixels, side flags and use counter, and is copied by a round trip through its save string.
 * Global_Init must run before the Init methods, since they clone the global arrays.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameSettings {
	
	/// <summary>
	/// Catalog arrays exist only for Weapon, Secondary, Body_Down, Helmet_Down and FullKnight. The
	/// Up and Right members select other views of the body and helmet entries, and Hand, Foot and
	/// the Head members are handled only by the GetColorArr overloads. Member names are written as
	/// text into sprite names and save strings, and GetNameInfo and the string constructor parse
	/// them back, so renaming a member changes what existing names and saves resolve to.
	/// </summary>
	public enum SpriteType {
		Weapon,
		Secondary,
		Body_Down,
		Body_Up,
		Body_Right,
		Helmet_Down,
		Helmet_Up,
		Helmet_Right,
		Hand,
		Foot,
		Head_Down,
		Head_Up,
		Head_Right,
		FullKnight,
	}
	
	/// <summary>
	/// One selectable sprite, and its name decides where the pixels come from. Names starting with
	/// 'd' are built-in and follow the layout d_&lt;Type&gt;_&lt;index&gt;_&lt;E or F&gt;. Names
	/// starting with 'w' are w_ followed by a workshop name. Only the name, the two side flags, the
	/// use counts and spriteType are saved, and the pixels are rebuilt from the name on load.
	/// </summary>
	public class SpriteStruct {

		/// <summary>
		/// Holds the down-facing view for body and helmet entries and the whole sprite for other
		/// types. It is null when a workshop asset can't be found by name.
		/// </summary>
		public Color[] colorArr;
		/// <summary>
		/// The up and right views are filled only for body and helmet entries and stay null for the
		/// rest.
		/// </summary>
		public Color[] colorArrUp;
		public Color[] colorArrRight;

		/// <summary>
		/// Workshop helmets and armor get Helmet_Down or Body_Down here. AddSpriteStruct uses this
		/// value to choose the current array.
		/// </summary>
		public SpriteType spriteType;
		public string name;
		public string nameReadable;
		/// <summary>
		/// CanUse reads one of these two flags, depending on the side asked for. Every built-in
		/// entry made by Global_Init allows exactly one side.
		/// </summary>
		public bool canUseFriendly;
		public bool canUseEnemy;
		/// <summary>
		/// useCount counts picks. A useCountMax of zero or less means no cap, and IncreaseUseCount
		/// then leaves useCount alone.
		/// </summary>
		public int useCount;
		public int useCountMax;
		/// <summary>
		/// Marks whether the entry is selected for the game. It isn't part of the save string, so
		/// every load or Clone starts it at true again.
		/// </summary>
		public bool inUse = true;

		/// <summary>
		/// Builds a built-in entry from a name in the d_ layout. The spriteType parameter is stored
		/// first, and then GetNameInfo writes into that same parameter. The two checks below
		/// therefore test the type parsed from the name, while the field keeps the passed value.
		/// For d_Body_Down_2_F the parse gives Body_Down, index 2 and not enemy, so the up and
		/// right views come from tile column 2 of the friendly body texture.
		/// </summary>
		public SpriteStruct(string name, string nameReadable, SpriteType spriteType, bool canUseFriendly, bool canUseEnemy) {
			this.name = name;
			this.nameReadable = nameReadable;
			this.spriteType = spriteType;
			this.canUseFriendly = canUseFriendly;
			this.canUseEnemy = canUseEnemy;
			int index;
			bool isEnemy;
			GameSettings.GetNameInfo(name, out spriteType, out index, out isEnemy);
			// GetDefaultColorArr parses the name again on its own and returns the tile of the
			// parsed type.
			colorArr = GetDefaultColorArr(name);
			if (spriteType == SpriteType.Body_Down) {
				colorArrUp = GetDefaultColorArr(SpriteType.Body_Up, index, isEnemy);
				colorArrRight = GetDefaultColorArr(SpriteType.Body_Right, index, isEnemy);
			}
			if (spriteType == SpriteType.Helmet_Down) {
				colorArrUp = GetDefaultColorArr(SpriteType.Helmet_Up, index, isEnemy);
				colorArrRight = GetDefaultColorArr(SpriteType.Helmet_Right, index, isEnemy);
			}
		}

		/// <summary>
		/// Wraps a workshop sprite. The name gets a w_ prefix so that IsWorkshop holds and the
		/// string constructor can strip it again. Helmets and armor are filed as Helmet_Down and
		/// Body_Down, so AddSpriteStruct and the array switches treat them like built-in down
		/// entries.
		/// </summary>
		public SpriteStruct(Workshop_IndividualSprite workshopIndividualSprite) {
			this.name = "w_" + workshopIndividualSprite.GetWorkshopName();
			canUseFriendly = workshopIndividualSprite.CanUseFriendly();
			canUseEnemy = workshopIndividualSprite.CanUseEnemy();
			nameReadable = workshopIndividualSprite.spriteName;

			useCountMax = workshopIndividualSprite.useCountMax;

			// get SpriteType
			switch (workshopIndividualSprite.type) {
			case Workshop_IndividualSprite.Type.Weapon:
				spriteType = SpriteType.Weapon;
				break;

			case Workshop_IndividualSprite.Type.Secondary:
				spriteType = SpriteType.Secondary;
				break;

			case Workshop_IndividualSprite.Type.Helmet:
				spriteType = SpriteType.Helmet_Down;
				break;
			
			case Workshop_IndividualSprite.Type.Armor:
				spriteType = SpriteType.Body_Down;
				break;
			}

			// The pixels come from looking the name up again in Workshop, not from the object
			// passed in.
			LoadWorkshopTexture(workshopIndividualSprite.GetWorkshopName());
		}

		/// <summary>
		/// Wraps a workshop full knight, whose whole texture becomes colorArr.
		/// </summary>
		public SpriteStruct(Workshop_Knight workshopKnight) {
			this.name = "w_" + workshopKnight.GetWorkshopName();
			canUseFriendly = workshopKnight.CanUseFriendly();
			canUseEnemy = workshopKnight.CanUseEnemy();
			nameReadable = workshopKnight.knightName;

			useCountMax = workshopKnight.useCountMax;

			spriteType = SpriteType.FullKnight;

			LoadWorkshopTexture(workshopKnight.GetWorkshopName());
		}

		/// <summary>
		/// Rebuilds an entry from the six fields written by Save, read in the same order. For a
		/// built-in name, the type parsed from the name overrides the saved field, and it becomes
		/// Body_Down if no type matches; the pixels are rebuilt from the default textures. For any
		/// other name, the first two characters are dropped and the pixels are reloaded from the
		/// workshop. nameReadable isn't restored, and inUse keeps its initial true.
		/// </summary>
		public SpriteStruct(string save) {
			string[] saveArr = MyUtils.SplitString(save, "#SPRITESTRUCT#");
			this.name = saveArr[0];
			this.canUseFriendly = saveArr[1] == "1";
			this.canUseEnemy = saveArr[2] == "1";
			this.useCount = int.Parse(saveArr[3]);
			this.useCountMax = int.Parse(saveArr[4]);
			this.spriteType = MyUtils.GetEnumFromString<SpriteType>(saveArr[5]);

			if (name[0] == 'd') {
				int index;
				bool isEnemy;
				GameSettings.GetNameInfo(name, out spriteType, out index, out isEnemy);
				colorArr = GetDefaultColorArr(name);
				if (spriteType == SpriteType.Body_Down) {
					colorArrUp = GetDefaultColorArr(SpriteType.Body_Up, index, isEnemy);
					colorArrRight = GetDefaultColorArr(SpriteType.Body_Right, index, isEnemy);
				}
				if (spriteType == SpriteType.Helmet_Down) {
					colorArrUp = GetDefaultColorArr(SpriteType.Helmet_Up, index, isEnemy);
					colorArrRight = GetDefaultColorArr(SpriteType.Helmet_Right, index, isEnemy);
				}
			} else {
				// Substring(2) removes the w_ prefix added by the workshop constructors.
				LoadWorkshopTexture(name.Substring(2));
			}
		}

		/// <summary>
		/// Fetches the workshop asset by name and slices its texture into colorArr and, for helmets
		/// and armor, into colorArrUp and colorArrRight. An unknown name leaves colorArr null, and
		/// GetColorArr answers that case with the first entry's pixels.
		/// </summary>
		private void LoadWorkshopTexture(string workshopName) {
			Workshop_IndividualSprite workshopIndividualSprite = null;
			Workshop_Base workshopBase = Workshop.GetWorkshopSprite(workshopName);
			if (workshopBase is Workshop_IndividualSprite) {
				workshopIndividualSprite = workshopBase as Workshop_IndividualSprite;
			}

			if (workshopIndividualSprite == null) {
				Workshop_Knight workshopKnight = null;
				if (workshopBase is Workshop_Knight) {
					workshopKnight = workshopBase as Workshop_Knight;
				}
				if (workshopKnight == null) {
					colorArr = null;
				} else {
					// A knight uses its whole texture, read as one 1024 by 1024 block from the
					// origin.
					Texture2D fullKnightTexture = workshopKnight.texture;
					colorArr = fullKnightTexture.GetPixels(0, 0, 1024, 1024);
				}
			} else {
				Texture2D workshopTexture = workshopIndividualSprite.texture;
				switch (workshopIndividualSprite.type) {
				case Workshop_IndividualSprite.Type.Weapon:
					colorArr = workshopTexture.GetPixels(0, 0, 256, 256);
					break;

				case Workshop_IndividualSprite.Type.Secondary:
					colorArr = workshopTexture.GetPixels(0, 0, 256, 256);
					break;

				// Helmet and armor textures hold a column of three 256 by 256 tiles. With Unity's
				// bottom-left origin, the down view is at y 512, the right view at y 256 and the
				// up view at y 0.
				case Workshop_IndividualSprite.Type.Helmet:
					colorArr = workshopTexture.GetPixels(0 * 256, 512, 256, 256);
					colorArrUp = workshopTexture.GetPixels(0 * 256, 0 * 256, 256, 256);
					colorArrRight = workshopTexture.GetPixels(0 * 256, 1 * 256, 256, 256);
					break;
				
				case Workshop_IndividualSprite.Type.Armor:
					colorArr = workshopTexture.GetPixels(0 * 256, 512, 256, 256);
					colorArrUp = workshopTexture.GetPixels(0 * 256, 0, 256, 256);
					colorArrRight = workshopTexture.GetPixels(0 * 256, 256, 256, 256);
					break;
				}
			}
		}

		/// <summary>
		/// Creates a new 256 by 256 texture on every call. A workshop knight shows the 256 by 256
		/// region starting at x 128, y 512 of its texture. Everything else shows colorArr, which
		/// for body and helmet entries is the down view.
		/// </summary>
		public Texture2D GetThumbnail() {
			Texture2D thumbnailTexture = new Texture2D(256, 256, TextureFormat.RGBA32, true);
			if (IsWorkshop()) {
				string workshopName = name.Substring(2);
				Workshop_Knight workshopKnight = Workshop.GetWorkshopKnight(workshopName);
				if (workshopKnight != null) {
					thumbnailTexture.SetPixels(0, 0, 256, 256, workshopKnight.texture.GetPixels(128, 512, 256, 256));
				} else {
					thumbnailTexture.SetPixels(0, 0, 256, 256, colorArr);
				}
			} else {
				thumbnailTexture.SetPixels(0, 0, 256, 256, colorArr);
			}

			// Apply uploads the pixels set above; without it the texture wouldn't show them.
			thumbnailTexture.Apply();

			return thumbnailTexture;
		}

		public string GetSpriteName() {
			return name;
		}

		/// <summary>
		/// The first character alone decides the origin: 'd' means built-in and 'w' means workshop.
		/// </summary>
		public bool IsDefault() {
			return name[0] == 'd';
		}

		public bool IsWorkshop() {
			return name[0] == 'w';
		}

		/// <summary>
		/// True when the workshop name after w_ begins with '_'. For w__abc, the third character is
		/// '_'.
		/// </summary>
		public bool IsWorkshopOnline() {
			return IsWorkshop() && name[2] == '_';
		}

		/// <summary>
		/// Counts only when a cap is set, so uncapped entries keep useCount at whatever value was
		/// saved.
		/// </summary>
		public void IncreaseUseCount() {
			if (useCountMax > 0) {
				useCount++;
			}
		}

		/// <summary>
		/// An entry is usable only if it is selected, below its cap and allowed for the side asked.
		/// With useCountMax 3 and useCount 3 it is refused; with useCountMax 0 the count is never
		/// checked.
		/// </summary>
		public bool CanUse(bool isEnemy) {
			if (!inUse) return false;
			if ((useCountMax > 0) && (useCount >= useCountMax)) return false;
			if (isEnemy) {
				return canUseEnemy;
			} else {
				return canUseFriendly;
			}
		}

		/// <summary>
		/// Copies by writing and then parsing the save string. As a result, the pixels are rebuilt
		/// from the name, useCount and useCountMax carry over, and inUse returns to true.
		/// nameReadable, which Save leaves out, is set afterwards.
		/// </summary>
		public SpriteStruct Clone() {
			return new SpriteStruct(Save()) { nameReadable = this.nameReadable };
		}

		/// <summary>
		/// Static form of Save for MyUtils.Save_Array, which takes one function per element.
		/// </summary>
		public static string Save_Static(SpriteStruct spriteStruct) {
			return spriteStruct.Save();
		}

		/// <summary>
		/// Writes six fields joined by #SPRITESTRUCT#, with the enum written by its name. A
		/// selected enemy default weapon 3 with no cap becomes d_Weapon_3_E, 0, 1, 0, 0 and Weapon,
		/// joined by that marker.
		/// </summary>
		public string Save() {
			string[] saveArr = new string[] {
				name,
				canUseFriendly ? "1" : "0",
				canUseEnemy ? "1" : "0",
				"" + useCount,
				"" + useCountMax,
				"" + spriteType,
			};
			return string.Join("#SPRITESTRUCT#", saveArr);
		}

		/// <summary>
		/// Load-side counterpart of Save_Static for MyUtils.Load_Array. An empty string gives null
		/// instead of an entry.
		/// </summary>
		public static SpriteStruct Load(string save) {
			if (save == string.Empty) return null;
			return new SpriteStruct(save);
		}

	}

	/// <summary>
	/// Catalog of every sprite that can be offered: the built-in ones from Global_Init plus
	/// workshop ones added later. The current arrays are copied from it, and the selection methods
	/// don't change it.
	/// </summary>
	private static SpriteStruct[] global_weaponSpriteArr;
	private static SpriteStruct[] global_bodySpriteArr;
	private static SpriteStruct[] global_helmetSpriteArr;
	private static SpriteStruct[] global_secondarySpriteArr;
	private static SpriteStruct[] global_fullKnightSpriteArr;

	/// <summary>
	/// The selection for the current game. Indexes handed out by GetPossibleIndexes, GetRandomIndex
	/// and the Next and Prev methods point into these arrays. Rebuilding them with Init,
	/// PrepareNewGame or Load therefore changes what an old index refers to.
	/// </summary>
	private static SpriteStruct[] weaponSpriteArr;
	private static SpriteStruct[] bodySpriteArr;
	private static SpriteStruct[] helmetSpriteArr;
	private static SpriteStruct[] secondarySpriteArr;
	private static SpriteStruct[] fullKnightSpriteArr;

	private static string[] knightFirstNameArr;
	private static string[] knightLastNameArr;
	private static string[] knightFullNameArr;

	/// <summary>
	/// Builds the built-in catalog. Weapons, armor and helmets get eight enemy entries at positions
	/// 0 to 7, then eight friendly ones at 8 to 15. Secondaries get five of each, at 0 to 4 and 5
	/// to 9, and the full knight array starts empty. Each entry reads its pixels from
	/// SpriteHolder.instance, so that instance must exist first.
	/// </summary>
	public static void Global_Init() {
		Debug.Log("GameSettings.Global_Init();");
		List<SpriteStruct> spriteStructList = new List<SpriteStruct>();
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Weapon_" + i + "_E", "Default Enemy Weapon " + (i+1), SpriteType.Weapon, false, true));
		}
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Weapon_" + i + "_F", "Default Friendly Weapon " + (i+1), SpriteType.Weapon, true, false));
		}
		global_weaponSpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>();
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Body_Down_" + i + "_E", "Default Enemy Armor " + (i+1), SpriteType.Body_Down, false, true));
		}
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Body_Down_" + i + "_F", "Default Friendly Armor " + (i+1), SpriteType.Body_Down, true, false));
		}
		global_bodySpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>();
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Helmet_Down_" + i + "_E", "Default Enemy Helmet " + (i+1), SpriteType.Helmet_Down, false, true));
		}
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Helmet_Down_" + i + "_F", "Default Friendly Helmet " + (i+1), SpriteType.Helmet_Down, true, false));
		}
		global_helmetSpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>();
		for (int i = 0; i < 5; i++) {
			spriteStructList.Add(new SpriteStruct("d_Secondary_" + i + "_E", "Default Enemy Secondary " + (i+1), SpriteType.Secondary, false, true));
		}
		for (int i = 0; i < 5; i++) {
			spriteStructList.Add(new SpriteStruct("d_Secondary_" + i + "_F", "Default Friendly Secondary " + (i+1), SpriteType.Secondary, true, false));
		}
		global_secondarySpriteArr = spriteStructList.ToArray();

		// Full knights start empty; only workshop knights are ever added to this array.
		spriteStructList = new List<SpriteStruct>();
		global_fullKnightSpriteArr = spriteStructList.ToArray();
	}

	/// <summary>
	/// Drops every workshop entry from the catalog and keeps the built-in ones in their order.
	/// </summary>
	private static void Global_ClearWorkshop() {
		global_weaponSpriteArr = ClearWorkshopFromArr(global_weaponSpriteArr);
		global_bodySpriteArr = ClearWorkshopFromArr(global_bodySpriteArr);
		global_helmetSpriteArr = ClearWorkshopFromArr(global_helmetSpriteArr);
		global_secondarySpriteArr = ClearWorkshopFromArr(global_secondarySpriteArr);
		global_fullKnightSpriteArr = ClearWorkshopFromArr(global_fullKnightSpriteArr);
	}

	/// <summary>
	/// Any type without its own case, such as Body_Up or Hand, falls to the default case and
	/// returns the weapon catalog.
	/// </summary>
	public static SpriteStruct[] Global_GetSpriteArr(SpriteType spriteType) {
		switch (spriteType) {
		default:
		case SpriteType.Weapon:
			return global_weaponSpriteArr;
		case SpriteType.Secondary:
			return global_secondarySpriteArr;
		case SpriteType.Body_Down:
			return global_bodySpriteArr;
		case SpriteType.Helmet_Down:
			return global_helmetSpriteArr;
		case SpriteType.FullKnight:
			return global_fullKnightSpriteArr;
		}
	}

	/// <summary>
	/// Clears the workshop entries before adding them back, so repeated calls don't stack
	/// duplicates.
	/// </summary>
	public static void RecheckWorkshop() {
		Global_ClearWorkshop();
		Add_WorkshopAssets();
	}

	/// <summary>
	/// Works on a list copy. After RemoveAt the next entry slides into position i, so i is stepped
	/// back to test that entry.
	/// </summary>
	private static SpriteStruct[] ClearWorkshopFromArr(SpriteStruct[] arr) {
		List<SpriteStruct> spriteStructList = new List<SpriteStruct>(arr);
		for (int i = 0; i < spriteStructList.Count; i++) {
			if (!spriteStructList[i].IsDefault()) {
				spriteStructList.RemoveAt(i);
				i--;
			}
		}
		return spriteStructList.ToArray();
	}

	private delegate bool DelValidateFunc(SpriteStruct spriteStruct);
	/// <summary>
	/// Returns fresh copies made with Clone, optionally keeping only the entries the filter
	/// accepts. The result shares no SpriteStruct with arr, and every copy has inUse true.
	/// </summary>
	private static SpriteStruct[] CloneArr(SpriteStruct[] arr, DelValidateFunc validateFunc = null) {
		List<SpriteStruct> spriteStructList = new List<SpriteStruct>();
		foreach (SpriteStruct spriteStruct in arr) {
			if (validateFunc == null || validateFunc(spriteStruct)) {
				spriteStructList.Add(spriteStruct.Clone());
			}
		}
		return spriteStructList.ToArray();
	}

	/// <summary>
	/// Starts a selection with the whole catalog, workshop entries included, all selected.
	/// </summary>
	public static void Init() {
		Debug.Log("GameSettings.Init();");
		weaponSpriteArr = CloneArr(global_weaponSpriteArr);
		bodySpriteArr = CloneArr(global_bodySpriteArr);
		helmetSpriteArr = CloneArr(global_helmetSpriteArr);
		secondarySpriteArr = CloneArr(global_secondarySpriteArr);
		fullKnightSpriteArr = CloneArr(global_fullKnightSpriteArr);
	}

	public static SpriteStruct[] GetSpriteArr(SpriteType spriteType) {
		switch (spriteType) {
		default:
		case SpriteType.Weapon:
			return weaponSpriteArr;
		case SpriteType.Secondary:
			return secondarySpriteArr;
		case SpriteType.Body_Down:
			return bodySpriteArr;
		case SpriteType.Helmet_Down:
			return helmetSpriteArr;
		case SpriteType.FullKnight:
			return fullKnightSpriteArr;
		}
	}

	/// <summary>
	/// Expects at least one full knight; the [0] access throws on an empty array.
	/// </summary>
	public static string GetDefaultFullKnight() {
		return fullKnightSpriteArr[0].GetSpriteName();
	}

	public static bool HasFullKnights() {
		return fullKnightSpriteArr.Length > 0;
	}

	/// <summary>
	/// True if any full knight passes CanUse for the side, so selection, cap and side flags all
	/// count.
	/// </summary>
	public static bool HasFullKnights(bool isEnemy) {
		foreach (SpriteStruct spriteStruct in fullKnightSpriteArr) {
			if (spriteStruct.CanUse(isEnemy)) return true;
		}
		return false;
	}

	/// <summary>
	/// Gives the same answer as HasFullKnights(isEnemy), but builds the candidate list to get it.
	/// </summary>
	public static bool HasFullKnightsToSpawn(bool isEnemy) {
		List<SpriteStruct> spriteStructList = GetFullKnightsAvailableToSpawn(isEnemy);
		return spriteStructList.Count > 0;
	}

	public static List<SpriteStruct> GetFullKnightsAvailableToSpawn(bool isEnemy) {
		List<SpriteStruct> spriteStructList = new List<SpriteStruct>();
		foreach (SpriteStruct spriteStruct in fullKnightSpriteArr) {
			if (spriteStruct.CanUse(isEnemy)) spriteStructList.Add(spriteStruct);
		}
		return spriteStructList;
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so any listed knight can be
	/// picked. The list must not be empty, so check HasFullKnightsToSpawn first.
	/// </summary>
	public static string GetRandomFullKnightAvailableToSpawn(bool isEnemy) {
		List<SpriteStruct> spriteStructList = GetFullKnightsAvailableToSpawn(isEnemy);

		return spriteStructList[Random.Range(0, spriteStructList.Count)].GetSpriteName();
	}

	/// <summary>
	/// Looks for an exact name match among the current knights and returns null when there is none.
	/// </summary>
	public static SpriteStruct GetFullKnightSpriteStruct(string fullKnightSpriteName) {
		foreach (SpriteStruct spriteStruct in fullKnightSpriteArr) {
			if (spriteStruct.GetSpriteName() == fullKnightSpriteName) return spriteStruct;
		}
		return null;
	}

	/// <summary>
	/// Checks each side of weapons, secondaries, helmets and armor in that order and reports the
	/// first empty one; full knights aren't required. An entry counts only if CanUse passes, so a
	/// reached cap can also leave a side empty.
	/// </summary>
	public static bool AreGameSettingsValid(out string failReason) {
		if (GetPossibleIndexes(SpriteType.Weapon, true).Count <= 0) {
			failReason = "No Enemy Weapon selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Weapon, false).Count <= 0) {
			failReason = "No Friendly Weapon selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Secondary, true).Count <= 0) {
			failReason = "No Enemy Secondary selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Secondary, false).Count <= 0) {
			failReason = "No Friendly Secondary selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Helmet_Down, true).Count <= 0) {
			failReason = "No Enemy Helmet selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Helmet_Down, false).Count <= 0) {
			failReason = "No Friendly Helmet selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Body_Down, true).Count <= 0) {
			failReason = "No Enemy Armor selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Body_Down, false).Count <= 0) {
			failReason = "No Friendly Armor selected!";
			return false;
		}
		failReason = string.Empty;
		return true;
	}

	public static void UseDefaults() {
		Init_Defaults();
	}

	/// <summary>
	/// Keeps only the entries the player left selected, and their indexes close up. Because
	/// CloneArr copies through Clone, all the survivors come back with inUse true.
	/// </summary>
	public static void PrepareNewGame() {
		Debug.Log("GameSettings.PrepareNewGame");
		// only select things that are in use
		weaponSpriteArr = CloneArr(weaponSpriteArr, ValidateFunc_TestInUse);
		bodySpriteArr = CloneArr(bodySpriteArr, ValidateFunc_TestInUse);
		helmetSpriteArr = CloneArr(helmetSpriteArr, ValidateFunc_TestInUse);
		secondarySpriteArr = CloneArr(secondarySpriteArr, ValidateFunc_TestInUse);
		fullKnightSpriteArr = CloneArr(fullKnightSpriteArr, ValidateFunc_TestInUse);
	}
	/// <summary>
	/// Resets to the whole catalog, selects everything and then filters, so the game ends up with
	/// every catalog entry.
	/// </summary>
	public static void PrepareNewGameUseAll() {
		Init();
		ChangeInUse_SelectAll();
		PrepareNewGame();
	}

	/// <summary>
	/// These selection changes act on the current arrays only; the catalog is untouched.
	/// </summary>
	public static void ChangeInUse_SelectNone() {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			spriteStruct.inUse = false;
		}
		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			spriteStruct.inUse = false;
		}
		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			spriteStruct.inUse = false;
		}
		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			spriteStruct.inUse = false;
		}
		foreach (SpriteStruct spriteStruct in fullKnightSpriteArr) {
			spriteStruct.inUse = false;
		}
	}

	public static void ChangeInUse_SelectAll() {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			spriteStruct.inUse = true;
		}
		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			spriteStruct.inUse = true;
		}
		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			spriteStruct.inUse = true;
		}
		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			spriteStruct.inUse = true;
		}
		foreach (SpriteStruct spriteStruct in fullKnightSpriteArr) {
			spriteStruct.inUse = true;
		}
	}

	/// <summary>
	/// Built-in entries become selected and workshop entries become deselected.
	/// </summary>
	public static void ChangeInUse_SelectDefaults() {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			spriteStruct.inUse = spriteStruct.IsDefault();
		}
		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			spriteStruct.inUse = spriteStruct.IsDefault();
		}
		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			spriteStruct.inUse = spriteStruct.IsDefault();
		}
		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			spriteStruct.inUse = spriteStruct.IsDefault();
		}
		foreach (SpriteStruct spriteStruct in fullKnightSpriteArr) {
			spriteStruct.inUse = spriteStruct.IsDefault();
		}
	}

	/// <summary>
	/// A value of zero or less removes the cap, since CanUse and IncreaseUseCount only look at
	/// positive caps.
	/// </summary>
	public static void SetAllUseCountMax(int set) {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			spriteStruct.useCountMax = set;
		}
		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			spriteStruct.useCountMax = set;
		}
		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			spriteStruct.useCountMax = set;
		}
		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			spriteStruct.useCountMax = set;
		}
		foreach (SpriteStruct spriteStruct in fullKnightSpriteArr) {
			spriteStruct.useCountMax = set;
		}
	}

	/// <summary>
	/// Counts selected entries whether or not the side flags or cap allow them. Types outside the
	/// five arrays give 0.
	/// </summary>
	public static int GetAmountInUse(SpriteType spriteType) {
		int amount = 0;
		SpriteStruct[] testSpriteStructs = null;
		switch (spriteType) {
		case SpriteType.Weapon: testSpriteStructs = weaponSpriteArr; break;
		case SpriteType.Secondary: testSpriteStructs = secondarySpriteArr; break;
		case SpriteType.Body_Down: testSpriteStructs = bodySpriteArr; break;
		case SpriteType.Helmet_Down: testSpriteStructs = helmetSpriteArr; break;
		case SpriteType.FullKnight: testSpriteStructs = fullKnightSpriteArr; break;
		}

		if (testSpriteStructs != null) {
			foreach (SpriteStruct spriteStruct in testSpriteStructs) {
				if (spriteStruct.inUse) {
					amount++;
				}
			}
		}

		return amount;
	}

	/// <summary>
	/// Unlike GetSpriteArr, this has no default case, so other types give null.
	/// </summary>
	public static SpriteStruct[] GetSpriteStructArr(SpriteType spriteType) {
		SpriteStruct[] testSpriteStructs = null;
		switch (spriteType) {
		case SpriteType.Weapon: testSpriteStructs = weaponSpriteArr; break;
		case SpriteType.Secondary: testSpriteStructs = secondarySpriteArr; break;
		case SpriteType.Body_Down: testSpriteStructs = bodySpriteArr; break;
		case SpriteType.Helmet_Down: testSpriteStructs = helmetSpriteArr; break;
		case SpriteType.FullKnight: testSpriteStructs = fullKnightSpriteArr; break;
		}

		return testSpriteStructs;
	}

	/// <summary>
	/// Matches by name across all five current arrays, so a name found in a different category from
	/// compare's still counts.
	/// </summary>
	public static bool ContainsSpriteStructName(SpriteStruct compare) {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			if (spriteStruct.name == compare.name) return true;
		}

		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			if (spriteStruct.name == compare.name) return true;
		}

		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			if (spriteStruct.name == compare.name) return true;
		}

		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			if (spriteStruct.name == compare.name) return true;
		}

		foreach (SpriteStruct spriteStruct in fullKnightSpriteArr) {
			if (spriteStruct.name == compare.name) return true;
		}

		return false;
	}


	/// <summary>
	/// Filters for CloneArr, each matching the DelValidateFunc signature.
	/// </summary>
	private static bool ValidateFunc_TestWorkshop(SpriteStruct spriteStruct) {
		return spriteStruct.IsWorkshop();
	}
	private static bool ValidateFunc_TestDefault(SpriteStruct spriteStruct) {
		return spriteStruct.IsDefault();
	}
	private static bool ValidateFunc_TestDefaultOrOnline(SpriteStruct spriteStruct) {
		return spriteStruct.IsDefault() || spriteStruct.IsWorkshopOnline();
	}
	private static bool ValidateFunc_TestInUse(SpriteStruct spriteStruct) {
		return spriteStruct.inUse;
	}

	/// <summary>
	/// Builds the selection from built-in catalog entries only, dropping the workshop ones.
	/// </summary>
	public static void Init_Defaults() {
		Debug.Log("GameSettings.Init_Defaults");
		weaponSpriteArr = CloneArr(global_weaponSpriteArr, ValidateFunc_TestDefault);
		bodySpriteArr = CloneArr(global_bodySpriteArr, ValidateFunc_TestDefault);
		helmetSpriteArr = CloneArr(global_helmetSpriteArr, ValidateFunc_TestDefault);
		secondarySpriteArr = CloneArr(global_secondarySpriteArr, ValidateFunc_TestDefault);
		fullKnightSpriteArr = CloneArr(global_fullKnightSpriteArr, ValidateFunc_TestDefault);
	}
	/// <summary>
	/// Keeps built-in entries plus workshop entries that IsWorkshopOnline accepts.
	/// </summary>
	public static void Init_DefaultsAndOnline() {
		Debug.Log("GameSettings.Init_DefaultsAndOnline");
		weaponSpriteArr = CloneArr(global_weaponSpriteArr, ValidateFunc_TestDefaultOrOnline);
		bodySpriteArr = CloneArr(global_bodySpriteArr, ValidateFunc_TestDefaultOrOnline);
		helmetSpriteArr = CloneArr(global_helmetSpriteArr, ValidateFunc_TestDefaultOrOnline);
		secondarySpriteArr = CloneArr(global_secondarySpriteArr, ValidateFunc_TestDefaultOrOnline);
		fullKnightSpriteArr = CloneArr(global_fullKnightSpriteArr, ValidateFunc_TestDefaultOrOnline);
	}

	/// <summary>
	/// Appends a SpriteStruct for every workshop sprite of each type, and for every workshop
	/// knight, after the entries already in the matching catalog. Only RecheckWorkshop calls it,
	/// and it clears the catalog first, which keeps the catalog free of repeats.
	/// </summary>
	private static void Add_WorkshopAssets() {
		List<SpriteStruct> spriteStructList;
		
		spriteStructList = new List<SpriteStruct>(global_weaponSpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Weapon)) {
			spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
		}
		global_weaponSpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>(global_secondarySpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Secondary)) {
			spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
		}
		global_secondarySpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>(global_helmetSpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Helmet)) {
			spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
		}
		global_helmetSpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>(global_bodySpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Armor)) {
			spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
		}
		global_bodySpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>(global_fullKnightSpriteArr);
		foreach (Workshop_Knight workshopKnight in Workshop_Knight.GetAllList()) {
			spriteStructList.Add(new SpriteStruct(workshopKnight));
		}
		global_fullKnightSpriteArr = spriteStructList.ToArray();
	}

	public static void Add_WorkshopOnlineAssets() {
		List<SpriteStruct> spriteStructList;
		
		spriteStructList = new List<SpriteStruct>(global_weaponSpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Weapon)) {
			// Only assets whose folder starts with '_' are taken. Unlike RecheckWorkshop there is no
			// clear first, so calling this twice adds the same assets twice.
			if (workshopIndividualSprite.parent[0] == '_') {
				spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
			}
		}
		global_weaponSpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>(global_secondarySpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Secondary)) {
			if (workshopIndividualSprite.parent[0] == '_') {
				spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
			}
		}
		global_secondarySpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>(global_helmetSpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Helmet)) {
			if (workshopIndividualSprite.parent[0] == '_') {
				spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
			}
		}
		global_helmetSpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>(global_bodySpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Armor)) {
			if (workshopIndividualSprite.parent[0] == '_') {
				spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
			}
		}
		global_bodySpriteArr = spriteStructList.ToArray();

		spriteStructList = new List<SpriteStruct>(global_fullKnightSpriteArr);
		foreach (Workshop_Knight workshopKnight in Workshop_Knight.GetAllList()) {
			if (workshopKnight.parent[0] == '_') {
				spriteStructList.Add(new SpriteStruct(workshopKnight));
			}
		}
		global_fullKnightSpriteArr = spriteStructList.ToArray();
	}

	/// <summary>
	/// Returns copies of the catalog entries whose name is not in the current array, each marked
	/// unselected, so they can be offered as additions to the selection. Each catalog name is
	/// compared against every current entry. Types without their own case use the weapon arrays.
	/// </summary>
	public static List<SpriteStruct> GetUnusedSpriteStructs(SpriteType spriteType) {
		List<SpriteStruct> spriteStructList = new List<SpriteStruct>();

		SpriteStruct[] globalSpriteStructs, currentSpriteStructs;
		switch (spriteType) {
		default:
		case SpriteType.Weapon:
			globalSpriteStructs = global_weaponSpriteArr;
			currentSpriteStructs = weaponSpriteArr;
			break;
		case SpriteType.Secondary:
			globalSpriteStructs = global_secondarySpriteArr;
			currentSpriteStructs = secondarySpriteArr;
			break;
		case SpriteType.Body_Down:
			globalSpriteStructs = global_bodySpriteArr;
			currentSpriteStructs = bodySpriteArr;
			break;
		case SpriteType.Helmet_Down:
			globalSpriteStructs = global_helmetSpriteArr;
			currentSpriteStructs = helmetSpriteArr;
			break;
		case SpriteType.FullKnight:
			globalSpriteStructs = global_fullKnightSpriteArr;
			currentSpriteStructs = fullKnightSpriteArr;
			break;
		}

		foreach (SpriteStruct globalSpriteStruct in globalSpriteStructs) {
			bool inUse = false;
			for (int i = 0; i < currentSpriteStructs.Length; i ++) {
				if (currentSpriteStructs[i].GetSpriteName() == globalSpriteStruct.GetSpriteName()) {
					inUse = true;
					break;
				}
			}
			if (!inUse) {
				SpriteStruct newSpriteStruct = globalSpriteStruct.Clone();
				newSpriteStruct.inUse = false;
				spriteStructList.Add(newSpriteStruct);
			}
		}

		return spriteStructList;
	}

	/// <summary>
	/// Appends to the current array chosen by the entry's spriteType; entries of any other type are
	/// not added. Existing indexes stay valid because the new entry goes last.
	/// </summary>
	public static void AddSpriteStruct(SpriteStruct spriteStruct) {
		switch (spriteStruct.spriteType) {
		case SpriteType.Weapon:
			List<SpriteStruct> weaponSpriteArrList = new List<SpriteStruct>(weaponSpriteArr);
			weaponSpriteArrList.Add(spriteStruct);
			weaponSpriteArr = weaponSpriteArrList.ToArray();
			break;
		case SpriteType.Secondary:
			List<SpriteStruct> secondarySpriteArrList = new List<SpriteStruct>(secondarySpriteArr);
			secondarySpriteArrList.Add(spriteStruct);
			secondarySpriteArr = secondarySpriteArrList.ToArray();
			break;
		case SpriteType.Body_Down:
			List<SpriteStruct> bodySpriteArrList = new List<SpriteStruct>(bodySpriteArr);
			bodySpriteArrList.Add(spriteStruct);
			bodySpriteArr = bodySpriteArrList.ToArray();
			break;
		case SpriteType.Helmet_Down:
			List<SpriteStruct> helmetSpriteArrList = new List<SpriteStruct>(helmetSpriteArr);
			helmetSpriteArrList.Add(spriteStruct);
			helmetSpriteArr = helmetSpriteArrList.ToArray();
			break;
		case SpriteType.FullKnight:
			List<SpriteStruct> fullKnightSpriteArrList = new List<SpriteStruct>(fullKnightSpriteArr);
			fullKnightSpriteArrList.Add(spriteStruct);
			fullKnightSpriteArr = fullKnightSpriteArrList.ToArray();
			break;
		}
	}

	/// <summary>
	/// Wraps around: with four skin colors, 3 gives 0.
	/// </summary>
	public static int GetNextIndex_SkinColor(int index) {
		return (index + 1) % GameState.GetMaxSkinColorCount();
	}

	/// <summary>
	/// Position 0 wraps to the last color, which is 3 with four colors. For other positions index -
	/// 1 is already in range, so the modulo leaves it unchanged.
	/// </summary>
	public static int GetPrevIndex_SkinColor(int index) {
		if (index == 0) {
			return GameState.GetMaxSkinColorCount() - 1;
		} else {
			return (index - 1) % GameState.GetMaxSkinColorCount();
		}
	}


	/// <summary>
	/// Returns where index sits in the list of candidate indexes, or -1 if it isn't a candidate.
	/// The overloads differ in whether CanUse filters the list and, for knights, whether a name is
	/// turned into an index first.
	/// </summary>
	public static int GetCurrentIndexInPossibleIndexes(SpriteType spriteType, int index) {
		List<int> possibleIndexList = GetPossibleIndexes(spriteType);
		return possibleIndexList.IndexOf(index);
	}
	public static int GetCurrentIndexInPossibleIndexes(SpriteType spriteType, int index, bool isEnemy) {
		List<int> possibleIndexList = GetPossibleIndexes(spriteType, isEnemy);
		return possibleIndexList.IndexOf(index);
	}
	public static int GetCurrentIndexInPossibleIndexes(SpriteType spriteType, string fullKnightSpriteName, bool isEnemy) {
		int index = GetFullKnightIndex(fullKnightSpriteName);
		List<int> possibleIndexList = GetPossibleIndexes(spriteType, isEnemy);
		return possibleIndexList.IndexOf(index);
	}

	/// <summary>
	/// Steps to the next candidate, wrapping at the end. If friendly weapons 8 to 15 are the
	/// candidates, 15 sits at position 7, (7 + 1) % 8 is 0, and 8 is returned. An index that isn't
	/// a candidate gives IndexOf -1, so the first candidate is returned. The list must not be
	/// empty, because Count is the divisor.
	/// </summary>
	public static int GetNextIndex(SpriteType spriteType, int index) {
		List<int> possibleIndexList = GetPossibleIndexes(spriteType);
		return possibleIndexList[(possibleIndexList.IndexOf(index) + 1) % possibleIndexList.Count];
	}
	public static int GetNextIndex(SpriteType spriteType, int index, bool isEnemy) {
		List<int> possibleIndexList = GetPossibleIndexes(spriteType, isEnemy);
		return possibleIndexList[(possibleIndexList.IndexOf(index) + 1) % possibleIndexList.Count];
	}
	/// <summary>
	/// Steps through usable knights the same way, starting from the knight's position in the
	/// current array.
	/// </summary>
	public static int GetNextFullKnight(string fullKnightSpriteName, bool isEnemy) {
		List<int> possibleIndexList = GetPossibleIndexes(SpriteType.FullKnight, isEnemy);
		int index = GetFullKnightIndex(fullKnightSpriteName);
		return possibleIndexList[(possibleIndexList.IndexOf(index) + 1) % possibleIndexList.Count];
	}
	/// <summary>
	/// The returned number is a position in fullKnightSpriteArr, so the name is looked up there.
	/// </summary>
	public static string GetNextFullKnightSpriteName(string fullKnightSpriteName, bool isEnemy) {
		int nextFullKnightIndex = GetNextFullKnight(fullKnightSpriteName, isEnemy);
		return fullKnightSpriteArr[nextFullKnightIndex].GetSpriteName();
	}

	/// <summary>
	/// Position 0 wraps to the last candidate, and any other position steps back by one. The knight
	/// is expected to be a candidate.
	/// </summary>
	public static int GetPrevFullKnight(string fullKnightSpriteName, bool isEnemy) {
		List<int> possibleIndexList = GetPossibleIndexes(SpriteType.FullKnight, isEnemy);
		int index = GetFullKnightIndex(fullKnightSpriteName);
		return possibleIndexList[possibleIndexList.IndexOf(index) == 0 ? possibleIndexList.Count - 1 : possibleIndexList.IndexOf(index) - 1];
	}
	public static string GetPrevFullKnightSpriteName(string fullKnightSpriteName, bool isEnemy) {
		int prevFullKnightIndex = GetPrevFullKnight(fullKnightSpriteName, isEnemy);
		return fullKnightSpriteArr[prevFullKnightIndex].GetSpriteName();
	}

	/// <summary>
	/// Backward counterpart of GetNextIndex: position 0 wraps to the last candidate, otherwise the
	/// candidate before is returned.
	/// </summary>
	public static int GetPrevIndex(SpriteType spriteType, int index) {
		List<int> possibleIndexList = GetPossibleIndexes(spriteType);
		return possibleIndexList[possibleIndexList.IndexOf(index) == 0 ? possibleIndexList.Count - 1 : possibleIndexList.IndexOf(index) - 1];
	}
	public static int GetPrevIndex(SpriteType spriteType, int index, bool isEnemy) {
		List<int> possibleIndexList = GetPossibleIndexes(spriteType, isEnemy);
		return possibleIndexList[possibleIndexList.IndexOf(index) == 0 ? possibleIndexList.Count - 1 : possibleIndexList.IndexOf(index) - 1];
	}

	/// <summary>
	/// Range excludes the upper bound, so any of the skin colors can come back.
	/// </summary>
	public static int GetRandomIndex_SkinColor() {
		return Random.Range(0, GameState.GetMaxSkinColorCount());
	}
	/// <summary>
	/// Picks uniformly among the usable indexes. With none it returns 0, which GetColorArr and
	/// GetSpriteStructFromIndex treat as the first entry.
	/// </summary>
	public static int GetRandomIndex(SpriteType spriteType, bool isEnemy) {
		List<int> possibleIndexList = GetPossibleIndexes(spriteType, isEnemy);
		if (possibleIndexList.Count > 0) {
			return possibleIndexList[Random.Range(0, possibleIndexList.Count)];
		} else {
			return 0;
		}
	}
	/// <summary>
	/// Works like GetRandomIndex, but counts the pick against the entry's cap and returns -1 when
	/// nothing is usable. GetSpriteStructArr gives the same current array the candidates came from.
	/// </summary>
	public static int GetRandomIndex_IncreaseUseCount(SpriteType spriteType, bool isEnemy) {
		List<int> possibleIndexList = GetPossibleIndexes(spriteType, isEnemy);
		if (possibleIndexList.Count > 0) {
			int index = possibleIndexList[Random.Range(0, possibleIndexList.Count)];
			SpriteStruct[] spriteStructArr = GetSpriteStructArr(spriteType);
			spriteStructArr[index].IncreaseUseCount();
			return index;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// index must point into the current array of spriteType; the count only moves if that entry
	/// has a cap.
	/// </summary>
	public static void IncreaseUseCount(SpriteType spriteType, int index) {
		SpriteStruct[] spriteStructArr = GetSpriteStructArr(spriteType);
		spriteStructArr[index].IncreaseUseCount();
	}

	/// <summary>
	/// Resolves the knight name to its position, which is -1 if unknown, then counts it in the
	/// array for spriteType.
	/// </summary>
	public static void IncreaseUseCount(SpriteType spriteType, string fullKnightSpriteName) {
		int index = GetFullKnightIndex(fullKnightSpriteName);
		SpriteStruct[] spriteStructArr = GetSpriteStructArr(spriteType);
		spriteStructArr[index].IncreaseUseCount();
	}

	/// <summary>
	/// Returns every position of the current array, ignoring selection, caps and sides. Types
	/// outside the five arrays give an empty list.
	/// </summary>
	public static List<int> GetPossibleIndexes(SpriteType spriteType) {
		List<int> possibleIndexList = new List<int>();
		switch (spriteType) {
		case SpriteType.Weapon:
			for (int i = 0; i < weaponSpriteArr.Length; i++) {
				possibleIndexList.Add(i);
			}
			break;
		case SpriteType.Secondary:
			for (int i = 0; i < secondarySpriteArr.Length; i++) {
				possibleIndexList.Add(i);
			}
			break;
		case SpriteType.Body_Down:
			for (int i = 0; i < bodySpriteArr.Length; i++) {
				possibleIndexList.Add(i);
			}
			break;
		case SpriteType.Helmet_Down:
			for (int i = 0; i < helmetSpriteArr.Length; i++) {
				possibleIndexList.Add(i);
			}
			break;
		case SpriteType.FullKnight:
			for (int i = 0; i < fullKnightSpriteArr.Length; i++) {
				possibleIndexList.Add(i);
			}
			break;
		}

		return possibleIndexList;
	}
	/// <summary>
	/// Returns the positions whose entry passes CanUse for the side. With all defaults selected and
	/// no caps, weapons give 0 to 7 for enemies and 8 to 15 for friends.
	/// </summary>
	public static List<int> GetPossibleIndexes(SpriteType spriteType, bool isEnemy) {
		List<int> possibleIndexList = new List<int>();
		switch (spriteType) {
		case SpriteType.Weapon:
			for (int i = 0; i < weaponSpriteArr.Length; i++) {
				if (weaponSpriteArr[i].CanUse(isEnemy)) {
					possibleIndexList.Add(i);
				}
			}
			break;
		case SpriteType.Secondary:
			for (int i = 0; i < secondarySpriteArr.Length; i++) {
				if (secondarySpriteArr[i].CanUse(isEnemy)) {
					possibleIndexList.Add(i);
				}
			}
			break;
		case SpriteType.Body_Down:
			for (int i = 0; i < bodySpriteArr.Length; i++) {
				if (bodySpriteArr[i].CanUse(isEnemy)) {
					possibleIndexList.Add(i);
				}
			}
			break;
		case SpriteType.Helmet_Down:
			for (int i = 0; i < helmetSpriteArr.Length; i++) {
				if (helmetSpriteArr[i].CanUse(isEnemy)) {
					possibleIndexList.Add(i);
				}
			}
			break;
		case SpriteType.FullKnight:
			for (int i = 0; i < fullKnightSpriteArr.Length; i++) {
				if (fullKnightSpriteArr[i].CanUse(isEnemy)) {
					possibleIndexList.Add(i);
				}
			}
			break;
		}

		return possibleIndexList;
	}

	/// <summary>
	/// Returns the pixels for a position in the current array. A position past the end, or an entry
	/// without pixels, falls back to entry 0's pixels. Body_Up, Body_Right, Helmet_Up and
	/// Helmet_Right read the matching view of the body and helmet entries. Any type without a case
	/// returns defaultReturn.
	/// </summary>
	public static Color[] GetColorArr(SpriteType spriteType, int index, Color[] defaultReturn = null) {
		switch (spriteType) {
		case SpriteType.Weapon:
			if (index >= weaponSpriteArr.Length || weaponSpriteArr[index].colorArr == null) {
				return weaponSpriteArr[0].colorArr;
			} else {
				return weaponSpriteArr[index].colorArr;
			}
		case SpriteType.Secondary:
			if (index >= secondarySpriteArr.Length || secondarySpriteArr[index].colorArr == null) {
				return secondarySpriteArr[0].colorArr;
			} else {
				return secondarySpriteArr[index].colorArr;
			}
		case SpriteType.Body_Down:
			if (index >= bodySpriteArr.Length || bodySpriteArr[index].colorArr == null) {
				return bodySpriteArr[0].colorArr;
			} else {
				return bodySpriteArr[index].colorArr;
			}
		case SpriteType.Body_Up:
			if (index >= bodySpriteArr.Length || bodySpriteArr[index].colorArrUp == null) {
				return bodySpriteArr[0].colorArrUp;
			} else {
				return bodySpriteArr[index].colorArrUp;
			}
		case SpriteType.Body_Right:
			if (index >= bodySpriteArr.Length || bodySpriteArr[index].colorArrRight == null) {
				return bodySpriteArr[0].colorArrRight;
			} else {
				return bodySpriteArr[index].colorArrRight;
			}
		case SpriteType.Helmet_Down:
			if (index >= helmetSpriteArr.Length || helmetSpriteArr[index].colorArr == null) {
				return helmetSpriteArr[0].colorArr;
			} else {
				return helmetSpriteArr[index].colorArr;
			}
		case SpriteType.Helmet_Up:
			if (index >= helmetSpriteArr.Length || helmetSpriteArr[index].colorArrUp == null) {
				return helmetSpriteArr[0].colorArrUp;
			} else {
				return helmetSpriteArr[index].colorArrUp;
			}
		case SpriteType.Helmet_Right:
			if (index >= helmetSpriteArr.Length || helmetSpriteArr[index].colorArrRight == null) {
				return helmetSpriteArr[0].colorArrRight;
			} else {
				return helmetSpriteArr[index].colorArrRight;
			}
		// Foot ignores index and always cuts the tile at x 128, y 0 of the hands and feet texture,
		// right of the gloved-hand tile.
		case SpriteType.Foot: {
			return SpriteHolder.instance.heroTexture_HandsFoot.GetPixels(128 * 1, 0, 128, 128);
		}
		case SpriteType.FullKnight: {
			if (index >= fullKnightSpriteArr.Length || fullKnightSpriteArr[index].colorArr == null) {
				return fullKnightSpriteArr[0].colorArr;
			} else {
				return fullKnightSpriteArr[index].colorArr;
			}
		}
		default:
			return defaultReturn;
		}
	}

	/// <summary>
	/// Name-based form for full knights only. The name is turned into a position with
	/// GetFullKnightIndex, and the same fallback to entry 0 applies; any other type returns null.
	/// </summary>
	public static Color[] GetColorArr(SpriteType spriteType, string fullKnightSpriteName) {
		int index = GetFullKnightIndex(fullKnightSpriteName);
		switch (spriteType) {
		case SpriteType.FullKnight: {
			if (index >= fullKnightSpriteArr.Length || fullKnightSpriteArr[index].colorArr == null) {
				return fullKnightSpriteArr[0].colorArr;
			} else {
				return fullKnightSpriteArr[index].colorArr;
			}
		}
		}
		return null;
	}

	/// <summary>
	/// Linear search by exact name that returns -1 when the name is absent, unlike
	/// GetIndexFromName, which answers 0.
	/// </summary>
	public static int GetFullKnightIndex(string fullKnightSpriteName) {
		for (int i = 0; i < fullKnightSpriteArr.Length; i++) {
			if (fullKnightSpriteArr[i].name == fullKnightSpriteName) return i;
		}
		return -1;
	}

	/// <summary>
	/// Returns hand pixels. With gloves this is the tile at the origin of the hands and feet
	/// texture; otherwise it is the bare-hand tile above it, tinted with the skin color. index
	/// isn't read, and other types return null.
	/// </summary>
	public static Color[] GetColorArr(SpriteType spriteType, int index, int skinColorIndex, bool usingGloves) {
		switch (spriteType) {
		case SpriteType.Hand: {
			if (usingGloves) {
				return SpriteHolder.instance.heroTexture_HandsFoot.GetPixels(128 * 0, 0, 128, 128);
			} else {
				// GetPixels returns a new array, so tinting it in place leaves the texture
				// untouched.
				Color[] skinHandsPixelArr = SpriteHolder.instance.heroTexture_HandsFoot.GetPixels(128 * 0, 128 * 1, 128, 128);
				MyUtils.TintColorArray(skinHandsPixelArr, GameState.GetSkinColor(skinColorIndex));
				return skinHandsPixelArr;
			}
		}
		}
		return null;
	}

	/// <summary>
	/// Builds head pixels from the head tile at column index and the eyes tile at column eyesIndex,
	/// both taken from the row for the facing: 2 for down, 1 for right, 0 for up. The head is
	/// tinted with the skin color before MergeColorArrays combines the eyes into it, so
	/// TintColorArray never receives the eyes array. For Head_Right with index 2 and eyesIndex 1,
	/// the head comes from x 256, y 128 and the eyes from x 128, y 128.
	/// </summary>
	public static Color[] GetColorArr(SpriteType spriteType, int index, int skinColorIndex, int eyesIndex) {
		switch (spriteType) {
		case SpriteType.Head_Down: {
			Color[] eyesPixelArr = SpriteHolder.instance.heroTexture_Eyes.GetPixels(128 * eyesIndex, 128 * 2, 128, 128);
			Color[] headPixelArr = SpriteHolder.instance.heroTexture_Head.GetPixels(128 * index, 128 * 2, 128, 128);
			MyUtils.TintColorArray(headPixelArr, GameState.GetSkinColor(skinColorIndex));
			MyUtils.MergeColorArrays(headPixelArr, eyesPixelArr);
			return headPixelArr;
		}
		case SpriteType.Head_Up: {
			Color[] eyesPixelArr = SpriteHolder.instance.heroTexture_Eyes.GetPixels(128 * eyesIndex, 128 * 0, 128, 128);
			Color[] headPixelArr = SpriteHolder.instance.heroTexture_Head.GetPixels(128 * index, 128 * 0, 128, 128);
			MyUtils.TintColorArray(headPixelArr, GameState.GetSkinColor(skinColorIndex));
			MyUtils.MergeColorArrays(headPixelArr, eyesPixelArr);
			return headPixelArr;
		}
		case SpriteType.Head_Right: {
			Color[] eyesPixelArr = SpriteHolder.instance.heroTexture_Eyes.GetPixels(128 * eyesIndex, 128 * 1, 128, 128);
			Color[] headPixelArr = SpriteHolder.instance.heroTexture_Head.GetPixels(128 * index, 128 * 1, 128, 128);
			MyUtils.TintColorArray(headPixelArr, GameState.GetSkinColor(skinColorIndex));
			MyUtils.MergeColorArrays(headPixelArr, eyesPixelArr);
			return headPixelArr;
		}
		}
		return null;
	}

	
	/// <summary>
	/// Writes the five current arrays in the order weapon, body, helmet, secondary, full knight.
	/// Entries are joined with #SPRITESTRUCTARR# and categories with #GAMESETTINGS#. Load reads the
	/// parts by position, so the order must match in both places.
	/// </summary>
	public static string Save() {
		string[] saveArr = new string[] {
			MyUtils.Save_Array<SpriteStruct>(weaponSpriteArr, SpriteStruct.Save_Static, "#SPRITESTRUCTARR#"),
			MyUtils.Save_Array<SpriteStruct>(bodySpriteArr, SpriteStruct.Save_Static, "#SPRITESTRUCTARR#"),
			MyUtils.Save_Array<SpriteStruct>(helmetSpriteArr, SpriteStruct.Save_Static, "#SPRITESTRUCTARR#"),
			MyUtils.Save_Array<SpriteStruct>(secondarySpriteArr, SpriteStruct.Save_Static, "#SPRITESTRUCTARR#"),
			MyUtils.Save_Array<SpriteStruct>(fullKnightSpriteArr, SpriteStruct.Save_Static, "#SPRITESTRUCTARR#"),
		};
		return string.Join("#GAMESETTINGS#", saveArr);
	}
	/// <summary>
	/// An empty save gives the built-in defaults. Otherwise each part is parsed into fresh entries
	/// whose pixels are rebuilt from their names, and these replace the current arrays without
	/// touching the catalog.
	/// </summary>
	public static void Load(string save) {
		if (save == string.Empty) {
			Init_Defaults();
		} else {
			string[] saveArr = MyUtils.SplitString(save, "#GAMESETTINGS#");
			weaponSpriteArr = MyUtils.Load_Array<SpriteStruct>(saveArr[0], SpriteStruct.Load, "#SPRITESTRUCTARR#");
			bodySpriteArr = MyUtils.Load_Array<SpriteStruct>(saveArr[1], SpriteStruct.Load, "#SPRITESTRUCTARR#");
			helmetSpriteArr = MyUtils.Load_Array<SpriteStruct>(saveArr[2], SpriteStruct.Load, "#SPRITESTRUCTARR#");
			secondarySpriteArr = MyUtils.Load_Array<SpriteStruct>(saveArr[3], SpriteStruct.Load, "#SPRITESTRUCTARR#");
			// Before the fifth part, the knights, is read, saveArr is passed by ref with position
			// 4 and an empty string as the fill value.
			MyUtils.StringArrPushIfIndex(4, ref saveArr, string.Empty);
			fullKnightSpriteArr = MyUtils.Load_Array<SpriteStruct>(saveArr[4], SpriteStruct.Load, "#SPRITESTRUCTARR#");
		}
	}

	/// <summary>
	/// Returns the text "-1" when there is no entry, which happens for a negative index or a type
	/// without an array.
	/// </summary>
	public static string GetNameFromIndex(int index, SpriteType spriteType) {
		SpriteStruct spriteStruct = GetSpriteStructFromIndex(index, spriteType);
		if (spriteStruct == null) {
			return "-1";
		} else {
			return spriteStruct.GetSpriteName();
		}
	}

	/// <summary>
	/// A negative index gives null, and an index past the end gives entry 0. The Up and Right views
	/// resolve to the same body or helmet entry as Down, because one entry holds all three views.
	/// </summary>
	public static SpriteStruct GetSpriteStructFromIndex(int index, SpriteType spriteType) {
		if (index < 0) return null;
		switch (spriteType) {
		case SpriteType.Weapon:
			if (index >= weaponSpriteArr.Length) return weaponSpriteArr[0];
			return weaponSpriteArr[index];

		case SpriteType.Secondary:
			if (index >= secondarySpriteArr.Length) return secondarySpriteArr[0];
			return secondarySpriteArr[index];

		case SpriteType.Body_Down:
		case SpriteType.Body_Up:
		case SpriteType.Body_Right:
			if (index >= bodySpriteArr.Length) return bodySpriteArr[0];
			return bodySpriteArr[index];

		case SpriteType.Helmet_Down:
		case SpriteType.Helmet_Up:
		case SpriteType.Helmet_Right:
			if (index >= helmetSpriteArr.Length) return helmetSpriteArr[0];
			return helmetSpriteArr[index];

		case SpriteType.FullKnight:
			if (index >= fullKnightSpriteArr.Length) return fullKnightSpriteArr[0];
			return fullKnightSpriteArr[index];

		}
		return null;
	}

	/// <summary>
	/// Returns the position of the first entry with this name in the current array. An unknown name
	/// or type gives 0, so the first entry is used.
	/// </summary>
	public static int GetIndexFromName(string name, SpriteType spriteType) {
		switch (spriteType) {
		case SpriteType.Helmet_Down:
			for (int i = 0; i < helmetSpriteArr.Length; i++) {
				if (helmetSpriteArr[i].GetSpriteName() == name) {
					return i;
				}
			}
			break;

		case SpriteType.Body_Down:
			for (int i = 0; i < bodySpriteArr.Length; i++) {
				if (bodySpriteArr[i].GetSpriteName() == name) {
					return i;
				}
			}
			break;

		case SpriteType.Weapon:
			for (int i = 0; i < weaponSpriteArr.Length; i++) {
				if (weaponSpriteArr[i].GetSpriteName() == name) {
					return i;
				}
			}
			break;

		case SpriteType.Secondary:
			for (int i = 0; i < secondarySpriteArr.Length; i++) {
				if (secondarySpriteArr[i].GetSpriteName() == name) {
					return i;
				}
			}
			break;

		case SpriteType.FullKnight:
			for (int i = 0; i < fullKnightSpriteArr.Length; i++) {
				if (fullKnightSpriteArr[i].GetSpriteName() == name) {
					return i;
				}
			}
			break;
		}

		return 0;
	}
	/// <summary>
	/// Shorthand for when only the type is needed.
	/// </summary>
	private static bool GetNameInfo(string name, out SpriteType spriteType) {
		int index;
		bool isEnemy;
		return GetNameInfo(name, out spriteType, out index, out isEnemy);
	}
	/// <summary>
	/// Parses a built-in name. For d_Helmet_Down_4_E it drops d_ to get Helmet_Down_4_E, reads the
	/// final E as enemy, and drops the last two characters to get Helmet_Down_4. It then finds the
	/// first listed type whose name is a prefix, Helmet_Down, and parses what follows its
	/// underscore, 4. Names that don't start with 'd', or match no type, return false with
	/// Body_Down, -1 and not enemy.
	/// </summary>
	private static bool GetNameInfo(string name, out SpriteType spriteType, out int index, out bool isEnemy) {
		if (name[0] == 'd') {
			string spriteNameString = name.Substring(2);
			isEnemy = name[name.Length - 1] == 'E';
			spriteNameString = spriteNameString.Substring(0, spriteNameString.Length - 2);
			string typeString;
			// The types are tried in order and the first prefix wins. A type whose name begins
			// with another listed type's name must come before it, or its names would parse as the
			// shorter type. Only the last two characters are cut, so multi-digit indexes such as
			// 12 parse.
			SpriteType[] spriteTypeArr = new SpriteType[] { SpriteType.Weapon, SpriteType.Body_Down, SpriteType.Body_Up, SpriteType.Body_Right, SpriteType.Helmet_Down, SpriteType.Helmet_Up, SpriteType.Helmet_Right, SpriteType.Secondary, SpriteType.FullKnight, };
			foreach (SpriteType type in spriteTypeArr) {
				typeString = "" + type;
				if ((spriteNameString.Length >= typeString.Length) && spriteNameString.Substring(0, typeString.Length) == typeString) {
					index = int.Parse(spriteNameString.Substring(typeString.Length + 1));
					spriteType = type;
					return true;
				}
			}
		}
		spriteType = SpriteType.Body_Down;
		index = -1;
		isEnemy = false;
		return false;
	}

	/// <summary>
	/// Uses the same parsing as GetNameInfo, then returns the tile from the typed overload. A name
	/// not starting with 'd' is logged and gives null.
	/// </summary>
	private static Color[] GetDefaultColorArr(string name) {
		if (name[0] == 'd') {
			string spriteNameString = name.Substring(2);
			bool isEnemy = name[name.Length - 1] == 'E';
			spriteNameString = spriteNameString.Substring(0, spriteNameString.Length - 2);
			string typeString;
			SpriteType[] spriteTypeArr = new SpriteType[] { SpriteType.Weapon, SpriteType.Body_Down, SpriteType.Body_Up, SpriteType.Body_Right, SpriteType.Helmet_Down, SpriteType.Helmet_Up, SpriteType.Helmet_Right, SpriteType.Secondary, SpriteType.FullKnight, };
			foreach (SpriteType type in spriteTypeArr) {
				typeString = "" + type;
				if ((spriteNameString.Length >= typeString.Length) && spriteNameString.Substring(0, typeString.Length) == typeString) {
					int index = int.Parse(spriteNameString.Substring(typeString.Length + 1));
					return GetDefaultColorArr(type, index, isEnemy);
				}
			}
		} else {
			Debug.Log("Not Default ColorArr: " + name);
		}
		return null;
	}
	/// <summary>
	/// Cuts the 256 by 256 tile at column index, and the row chooses the view. Weapons use row 0
	/// and secondaries row 3; body and helmet use row 2 for down, row 1 for right and row 0 for up.
	/// Weapons, secondaries and body switch to the enemy texture when isEnemy holds, while helmets
	/// use one texture for both sides. For Weapon, index 3, enemy, the region is x 768, y 0 of the
	/// enemy weapon texture. Other types give null.
	/// </summary>
	private static Color[] GetDefaultColorArr(SpriteType spriteType, int index, bool isEnemy) {
		switch (spriteType) {
		case SpriteType.Weapon:
			if (isEnemy) return SpriteHolder.instance.heroTexture_WeaponsEnemy.GetPixels(256 * index, 256 * 0, 256, 256);
			return SpriteHolder.instance.heroTexture_Weapons.GetPixels(256 * index, 256 * 0, 256, 256);
		case SpriteType.Secondary:
			if (isEnemy) return SpriteHolder.instance.heroTexture_WeaponsEnemy.GetPixels(256 * index, 256 * 3, 256, 256);
			return SpriteHolder.instance.heroTexture_Weapons.GetPixels(256 * index, 256 * 3, 256, 256);
		case SpriteType.Body_Down:
			if (isEnemy) return SpriteHolder.instance.heroTexture_BodyEnemy.GetPixels(256 * index, 256 * 2, 256, 256);
			return SpriteHolder.instance.heroTexture_Body.GetPixels(256 * index, 256 * 2, 256, 256);
		case SpriteType.Body_Up:
			if (isEnemy) return SpriteHolder.instance.heroTexture_BodyEnemy.GetPixels(256 * index, 256 * 0, 256, 256);
			return SpriteHolder.instance.heroTexture_Body.GetPixels(256 * index, 256 * 0, 256, 256);
		case SpriteType.Body_Right:
			if (isEnemy) return SpriteHolder.instance.heroTexture_BodyEnemy.GetPixels(256 * index, 256 * 1, 256, 256);
			return SpriteHolder.instance.heroTexture_Body.GetPixels(256 * index, 256 * 1, 256, 256);
		case SpriteType.Helmet_Down:
			return SpriteHolder.instance.heroTexture_Helmet.GetPixels(256 * index, 256 * 2, 256, 256);
		case SpriteType.Helmet_Up:
			return SpriteHolder.instance.heroTexture_Helmet.GetPixels(256 * index, 256 * 0, 256, 256);
		case SpriteType.Helmet_Right:
			return SpriteHolder.instance.heroTexture_Helmet.GetPixels(256 * index, 256 * 1, 256, 256);
		}
		return null;
	}


	/// <summary>
	/// Collects the workshop file ids behind a list of sprite names, skipping built-in names. A
	/// workshop name is looked up both as a sprite and as a knight, so a name found as both adds
	/// two ids and a name found as neither adds none.
	/// </summary>
	public static List<string> GetWorkshopFileIdList(List<string> spriteNameList) {
		List<string> workshopFileIdPublishedFileIdList = new List<string>();
		foreach (string spriteNameStr in spriteNameList) {
			if (spriteNameStr[0] == 'w') { // if Default, nothing to check
				string workshopName = spriteNameStr.Substring(2);
				Workshop_IndividualSprite workshopIndividualSprite = Workshop.GetWorkshopIndividualSprite(workshopName);
				if (workshopIndividualSprite != null) {
					workshopFileIdPublishedFileIdList.Add(workshopIndividualSprite.GetWorkshopFileId());
				}
				Workshop_Knight workshopKnight = Workshop.GetWorkshopKnight(workshopName);
				if (workshopKnight != null) {
					workshopFileIdPublishedFileIdList.Add(workshopKnight.GetWorkshopFileId());
				}
			}
		}
		return workshopFileIdPublishedFileIdList;
	}

}
