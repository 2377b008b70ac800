using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared helpers: the Del* delegates every file passes around, save-string and byte packing used
/// by the save files and the network messages, colours, positions, UI drawing and tweens.
/// </summary>
public static class MyUtils {

    public delegate void DelVoid();
    public delegate bool DelBool();
    public delegate void DelVoid_String(string s);
    public delegate string DelString();
    public delegate int DelInt();
    public delegate void DelVoid_Texture2D(Texture2D texture);
    public delegate void DelVoid_Int(int i);
    public delegate Vector3 DelVector3();
    public delegate void DelVoid_Bool(bool b);

    // Separates the two numbers of a saved Vector2 and the indices of a saved index list. The
    // save strings around them use #NAME# separators, so a comma never collides with them.
    private const string VALUE_SEPARATOR = ",";



    // Strings

    // Empty parts are kept, so a field saved as "" stays in its place.
    public static string[] SplitString(string text, string separator) {
        return text.Split(new string[] { separator }, System.StringSplitOptions.None);
    }

    // Older saves have fewer fields: when arr has no entry at index, value is appended.
    public static void StringArrPushIfIndex(int index, ref string[] arr, string value) {
        if (arr.Length > index) return;
        // Appended at the end; the callers ask for their indices in increasing order, so the new
        // entry lands on index.
        string[] newArr = new string[arr.Length + 1];
        System.Array.Copy(arr, newArr, arr.Length);
        newArr[arr.Length] = value;
        arr = newArr;
    }

    // Non-overlapping occurrences of find in text.
    public static int GetStringRepititionCount(string text, string find) {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find)) return 0;
        int count = 0;
        int index = text.IndexOf(find, System.StringComparison.Ordinal);
        while (index != -1) {
            count++;
            index = text.IndexOf(find, index + find.Length, System.StringComparison.Ordinal);
        }
        return count;
    }

    // The enum value saved with ToString; an unknown name throws.
    public static T GetEnumFromString<T>(string text) {
        return (T)System.Enum.Parse(typeof(T), text);
    }

    public static int Parse_Int(string text) {
        return int.Parse(text);
    }

    // defaultValue when text is no whole number.
    public static int Parse_Int(string text, int defaultValue) {
        int i;
        if (int.TryParse(text, out i)) {
            return i;
        }
        return defaultValue;
    }



    // Save strings

    public static string Save_Float(float f) {
        return f + "";
    }

    // Saved as the whole number f * multiplier, e.g. 1.2345 with 1000 gives "1235".
    public static string Save_Float(float f, float multiplier) {
        return Mathf.RoundToInt(f * multiplier) + "";
    }

    public static float Load_Float(string text) {
        return float.Parse(text);
    }

    public static float Load_Float(string text, float multiplier) {
        return float.Parse(text) / multiplier;
    }

    // "x,y"
    public static string Save_Vector2(Vector2 vec) {
        return Save_Float(vec.x) + VALUE_SEPARATOR + Save_Float(vec.y);
    }

    public static string Save_Vector2(Vector2 vec, float multiplier) {
        return Save_Float(vec.x, multiplier) + VALUE_SEPARATOR + Save_Float(vec.y, multiplier);
    }

    public static Vector2 Load_Vector2(string text) {
        string[] arr = SplitString(text, VALUE_SEPARATOR);
        return new Vector2(Load_Float(arr[0]), Load_Float(arr[1]));
    }

    public static Vector2 Load_Vector2(string text, float multiplier) {
        string[] arr = SplitString(text, VALUE_SEPARATOR);
        return new Vector2(Load_Float(arr[0], multiplier), Load_Float(arr[1], multiplier));
    }

    // An empty list saves as "", and "" loads as an empty list.
    public static string Save_List<T>(List<T> list, System.Func<T, string> saveFunc, string separator) {
        if (list == null) return "";
        string[] arr = new string[list.Count];
        for (int i = 0; i < list.Count; i++) {
            arr[i] = saveFunc(list[i]);
        }
        return string.Join(separator, arr);
    }

    public static List<T> Load_List<T>(string text, System.Func<string, T> loadFunc, string separator) {
        List<T> list = new List<T>();
        if (string.IsNullOrEmpty(text)) return list;
        foreach (string single in SplitString(text, separator)) {
            list.Add(loadFunc(single));
        }
        return list;
    }

    public static string Save_Array<T>(T[] arr, System.Func<T, string> saveFunc, string separator) {
        if (arr == null) return "";
        return Save_List(new List<T>(arr), saveFunc, separator);
    }

    public static T[] Load_Array<T>(string text, System.Func<string, T> loadFunc, string separator) {
        return Load_List(text, loadFunc, separator).ToArray();
    }

    // Each entry is key + keyValueSeparator + value; entries are joined by separator.
    public static string Save_Dictionary<TKey, TValue>(Dictionary<TKey, TValue> dic, System.Func<TKey, string> saveKeyFunc, System.Func<TValue, string> saveValueFunc, string keyValueSeparator, string separator) {
        List<string> entryList = new List<string>();
        foreach (KeyValuePair<TKey, TValue> pair in dic) {
            entryList.Add(saveKeyFunc(pair.Key) + keyValueSeparator + saveValueFunc(pair.Value));
        }
        return string.Join(separator, entryList.ToArray());
    }

    public static Dictionary<TKey, TValue> Load_Dictionary<TKey, TValue>(string text, System.Func<string, TKey> loadKeyFunc, System.Func<string, TValue> loadValueFunc, string keyValueSeparator, string separator) {
        Dictionary<TKey, TValue> dic = new Dictionary<TKey, TValue>();
        if (string.IsNullOrEmpty(text)) return dic;
        foreach (string entry in SplitString(text, separator)) {
            string[] keyValue = SplitString(entry, keyValueSeparator);
            dic[loadKeyFunc(keyValue[0])] = loadValueFunc(keyValue[1]);
        }
        return dic;
    }

    // An object is saved as its index in list; -1 when it is null or not in the list.
    public static int Save_Index<T>(List<T> list, T obj) {
        if (obj == null) return -1;
        return list.IndexOf(obj);
    }

    public static T Load_Index<T>(List<T> list, string text) {
        return Load_Index(list, int.Parse(text));
    }

    // An index outside the list (such as -1) loads as null.
    public static T Load_Index<T>(List<T> list, int index) {
        if (index < 0 || index >= list.Count) return default(T);
        return list[index];
    }

    // The indices of objList's entries in list, "2,5,7".
    public static string Save_Index_List<T>(List<T> list, List<T> objList) {
        return Save_List(objList, obj => Save_Index(list, obj) + "", VALUE_SEPARATOR);
    }

    public static List<T> Load_Index_List<T>(List<T> list, string text) {
        return Load_List(text, single => Load_Index(list, single), VALUE_SEPARATOR);
    }



    // Bytes (little-endian)

    // 4 bytes.
    public static byte[] Save_ByteInt(int i) {
        return new byte[] { (byte)i, (byte)(i >> 8), (byte)(i >> 16), (byte)(i >> 24) };
    }

    public static int Load_ByteInt(byte[] byteArr, int startIndex) {
        return byteArr[startIndex] | (byteArr[startIndex + 1] << 8) | (byteArr[startIndex + 2] << 16) | (byteArr[startIndex + 3] << 24);
    }

    // 2 bytes, 0 to 65535.
    public static byte[] Save_ByteUShort(int i) {
        ushort us = (ushort)i;
        return new byte[] { (byte)us, (byte)(us >> 8) };
    }

    public static ushort Load_ByteUShort(byte[] byteArr) {
        return Load_ByteUShort(byteArr, 0);
    }

    public static ushort Load_ByteUShort(byte[] byteArr, int startIndex) {
        return (ushort)(byteArr[startIndex] | (byteArr[startIndex + 1] << 8));
    }

    // 4 bytes: f * multiplier as a whole number.
    public static byte[] Save_ByteFloat(float f, int multiplier) {
        return Save_ByteInt(Mathf.RoundToInt(f * multiplier));
    }

    public static float Load_ByteFloat(byte[] byteArr, int startIndex, int multiplier) {
        return Load_ByteInt(byteArr, startIndex) / (float)multiplier;
    }

    // 4 bytes: x and y rounded to whole units, each a signed 16-bit number (-32768 to 32767).
    public static byte[] Save_BytePos(Vector2 pos) {
        short x = (short)Mathf.RoundToInt(pos.x);
        short y = (short)Mathf.RoundToInt(pos.y);
        return new byte[] { (byte)x, (byte)(x >> 8), (byte)y, (byte)(y >> 8) };
    }

    public static Vector2 Load_BytePos(byte[] byteArr) {
        return Load_BytePos(byteArr, 0);
    }

    public static Vector2 Load_BytePos(byte[] byteArr, int startIndex) {
        short x = (short)(byteArr[startIndex] | (byteArr[startIndex + 1] << 8));
        short y = (short)(byteArr[startIndex + 2] | (byteArr[startIndex + 3] << 8));
        return new Vector2(x, y);
    }

    // The bytes from startIndex to the end.
    public static byte[] SubstringByteArr(byte[] byteArr, int startIndex) {
        return SubstringByteArr(byteArr, startIndex, byteArr.Length - startIndex);
    }

    public static byte[] SubstringByteArr(byte[] byteArr, int startIndex, int length) {
        byte[] newArr = new byte[length];
        System.Array.Copy(byteArr, startIndex, newArr, 0, length);
        return newArr;
    }

    // Copies insertArr into byteArr from startIndex on.
    public static void ReplaceInsideArr(byte[] byteArr, byte[] insertArr, int startIndex) {
        System.Array.Copy(insertArr, 0, byteArr, startIndex, insertArr.Length);
    }



    // Colours

    // Channels from 0 to 255.
    public static Color GetColor255(float r, float g, float b) {
        return GetColor255(r, g, b, 255f);
    }

    public static Color GetColor255(float r, float g, float b, float a) {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    // Hex string such as "008BFF"; two more digits ("008BFF80") give the alpha.
    public static Color GetColorFromString(string color) {
        float r = HexToChannel(color.Substring(0, 2));
        float g = HexToChannel(color.Substring(2, 2));
        float b = HexToChannel(color.Substring(4, 2));
        float a = color.Length >= 8 ? HexToChannel(color.Substring(6, 2)) : 255f;
        return GetColor255(r, g, b, a);
    }

    private static float HexToChannel(string hex) {
        return System.Convert.ToInt32(hex, 16);
    }

    // "RRGGBB", with "AA" after it only when the colour is not opaque.
    public static string GetStringFromColor(Color color) {
        string text = ChannelToHex(color.r) + ChannelToHex(color.g) + ChannelToHex(color.b);
        if (ChannelTo255(color.a) != 255) {
            text += ChannelToHex(color.a);
        }
        return text;
    }

    private static int ChannelTo255(float channel) {
        return Mathf.Clamp(Mathf.RoundToInt(channel * 255f), 0, 255);
    }

    private static string ChannelToHex(float channel) {
        return ChannelTo255(channel).ToString("X2");
    }

    // True when red, green and blue each differ by at most maxDiff on the 0 to 255 scale.
    public static bool IsColorSimilar255(Color colorA, Color colorB, int maxDiff) {
        return Mathf.Abs(ChannelTo255(colorA.r) - ChannelTo255(colorB.r)) <= maxDiff &&
            Mathf.Abs(ChannelTo255(colorA.g) - ChannelTo255(colorB.g)) <= maxDiff &&
            Mathf.Abs(ChannelTo255(colorA.b) - ChannelTo255(colorB.b)) <= maxDiff;
    }

    // The colour channels are multiplied by the tint; the base alpha stays.
    public static Color TintColor(Color baseColor, Color tint) {
        return new Color(baseColor.r * tint.r, baseColor.g * tint.g, baseColor.b * tint.b, baseColor.a);
    }

    public static void TintColorArray(Color[] colorArr, Color tint) {
        for (int i = 0; i < colorArr.Length; i++) {
            colorArr[i] = TintColor(colorArr[i], tint);
        }
    }

    // Lays topArr over baseArr: each top pixel covers the base one by its alpha.
    public static void MergeColorArrays(Color[] baseArr, Color[] topArr) {
        for (int i = 0; i < baseArr.Length && i < topArr.Length; i++) {
            Color top = topArr[i];
            Color bottom = baseArr[i];
            float a = top.a + bottom.a * (1f - top.a);
            if (a <= 0f) {
                baseArr[i] = new Color(0f, 0f, 0f, 0f);
                continue;
            }
            baseArr[i] = new Color(
                (top.r * top.a + bottom.r * bottom.a * (1f - top.a)) / a,
                (top.g * top.a + bottom.g * bottom.a * (1f - top.a)) / a,
                (top.b * top.a + bottom.b * bottom.a * (1f - top.a)) / a,
                a);
        }
    }

    private static int sequencialColorIndex;

    public static void ResetSequencialColors() {
        sequencialColorIndex = 0;
    }

    // Each call gives the next colour of a fixed sequence: full colours whose hue steps by the
    // golden ratio, so neighbours in the sequence are far apart.
    public static Color GetSequencialColor() {
        float hue = (sequencialColorIndex * 0.618034f) % 1f;
        sequencialColorIndex++;
        return GetColorFromHue(hue);
    }

    // Hue 0 to 1, full saturation and value.
    private static Color GetColorFromHue(float hue) {
        float h = hue * 6f;
        int sector = Mathf.FloorToInt(h) % 6;
        float f = h - Mathf.Floor(h);
        switch (sector) {
            default:
            case 0: return new Color(1f, f, 0f);
            case 1: return new Color(1f - f, 1f, 0f);
            case 2: return new Color(0f, 1f, f);
            case 3: return new Color(0f, 1f - f, 1f);
            case 4: return new Color(f, 0f, 1f);
            case 5: return new Color(1f, 0f, 1f - f);
        }
    }



    // Positions

    // A random direction of length 1 in the XY plane.
    public static Vector3 GetRandomDir() {
        return ApplyRotationToVector(new Vector3(1f, 0f), Random.Range(0f, 360f));
    }

    // Turns vec by angle degrees around the Z axis (counter-clockwise).
    public static Vector3 ApplyRotationToVector(Vector3 vec, float angle) {
        return Quaternion.Euler(0f, 0f, angle) * vec;
    }

    // positionCount positions evenly around a circle of radius distance, the first to the right.
    public static List<Vector3> GetPositionListAround(Vector3 startPosition, float distance, int positionCount) {
        float angleIncrease = positionCount > 0 ? 360f / positionCount : 0f;
        return GetPositionListAround(startPosition, distance, positionCount, new Vector3(1f, 0f), 0f, angleIncrease);
    }

    // One ring per distance, each with its own count, inner rings first.
    public static List<Vector3> GetPositionListAround(Vector3 startPosition, float[] ringDistanceArray, int[] ringPositionCountArray) {
        List<Vector3> positionList = new List<Vector3>();
        for (int i = 0; i < ringDistanceArray.Length; i++) {
            positionList.AddRange(GetPositionListAround(startPosition, ringDistanceArray[i], ringPositionCountArray[i]));
        }
        return positionList;
    }

    // Position i lies distance away along direction turned by angleStart + angleIncrease * i.
    public static List<Vector3> GetPositionListAround(Vector3 startPosition, float distance, int positionCount, Vector3 direction, float angleStart, float angleIncrease) {
        List<Vector3> positionList = new List<Vector3>();
        for (int i = 0; i < positionCount; i++) {
            Vector3 dir = ApplyRotationToVector(direction.normalized, angleStart + angleIncrease * i);
            positionList.Add(startPosition + dir * distance);
        }
        return positionList;
    }

    // positionCount positions evenly spaced from positionStart to positionEnd, both ends included.
    public static List<Vector3> GetPositionListAlongAxis(Vector3 positionStart, Vector3 positionEnd, int positionCount) {
        List<Vector3> positionList = new List<Vector3>();
        for (int i = 0; i < positionCount; i++) {
            float t = positionCount > 1 ? i / (float)(positionCount - 1) : 0f;
            positionList.Add(positionStart + (positionEnd - positionStart) * t);
        }
        return positionList;
    }

    // Value for level between min and max, reached at maxLevel.
    public static float GetLevelMinMax(float min, float max, int level, int maxLevel) {
        return min + (max - min) * level / maxLevel;
    }

    public static int GetLevelMinMax(int min, int max, int level, int maxLevel) {
        return Mathf.RoundToInt(GetLevelMinMax((float)min, (float)max, level, maxLevel));
    }



    // Time

    // "hh:mm:ss"
    public static string GetTimeHMS(float time) {
        return GetTimeHMS(time, true, true, true, false);
    }

    // The parts asked for, joined by ':' with the milliseconds after a '.', e.g. "01:20.500" for
    // 80.5 seconds without hours. The first part shown also holds the larger units left out, so
    // 3725 seconds without hours give "62:05".
    public static string GetTimeHMS(float time, bool hours, bool minutes, bool seconds, bool milliseconds) {
        int totalMilliseconds = Mathf.FloorToInt(Mathf.Max(0f, time) * 1000f + 0.0001f);
        int totalSeconds = totalMilliseconds / 1000;
        int h = totalSeconds / 3600;
        int m = hours ? (totalSeconds / 60) % 60 : totalSeconds / 60;
        int s = (hours || minutes) ? totalSeconds % 60 : totalSeconds;
        int ms = totalMilliseconds % 1000;

        List<string> partList = new List<string>();
        if (hours) partList.Add(h.ToString("00"));
        if (minutes) partList.Add(m.ToString("00"));
        if (seconds) partList.Add(s.ToString("00"));
        string text = string.Join(":", partList.ToArray());
        if (milliseconds) {
            text += (text.Length > 0 ? "." : "") + ms.ToString("000");
        }
        return text;
    }

    // Shows time (hh:mm:ss) in the transform's Text.
    public static void SetupTimeHMSTransform(Transform transform, float time) {
        transform.GetComponent<Text>().text = GetTimeHMS(time);
    }

    // Each digit of time on its own.
    public static void GetTimeCharacterStrings(float time, out string hours10, out string hours, out string minutes10, out string minutes, out string seconds10, out string seconds, out string milliseconds100, out string milliseconds10, out string milliseconds) {
        int totalMilliseconds = Mathf.FloorToInt(Mathf.Max(0f, time) * 1000f + 0.0001f);
        int totalSeconds = totalMilliseconds / 1000;
        int h = totalSeconds / 3600;
        int m = (totalSeconds / 60) % 60;
        int s = totalSeconds % 60;
        int ms = totalMilliseconds % 1000;

        hours10 = "" + (h / 10) % 10;
        hours = "" + h % 10;
        minutes10 = "" + m / 10;
        minutes = "" + m % 10;
        seconds10 = "" + s / 10;
        seconds = "" + s % 10;
        milliseconds100 = "" + ms / 100;
        milliseconds10 = "" + (ms / 10) % 10;
        milliseconds = "" + ms % 10;
    }



    // UI

    // The children are destroyed at the end of the frame, as Destroy does.
    public static void DestroyChildren(Transform parent) {
        for (int i = 0; i < parent.childCount; i++) {
            Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    // Cursor-menu select/deselect: shows or hides the "Background" child.
    public static DelVoid SetBackgroundVisibility(Transform transform, bool visibility) {
        return () => {
            transform.Find("Background").gameObject.SetActive(visibility);
        };
    }

    public static DelVoid SetBackgroundVisibility(Transform transform, string transformName, bool visibility) {
        return () => {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    // A plain rectangle of color, size units big, at anchoredPosition inside parent.
    public static RectTransform DrawSprite(Color color, Transform parent, Vector2 anchoredPosition, Vector2 size) {
        RectTransform rectTransform = DrawSprite((Sprite)null, parent, anchoredPosition, size, null);
        rectTransform.GetComponent<Image>().color = color;
        return rectTransform;
    }

    public static RectTransform DrawSprite(Sprite sprite, Transform parent, Vector2 anchoredPosition, Vector2 size, string name = null) {
        GameObject gameObject = new GameObject(name ?? "Sprite", typeof(RectTransform), typeof(Image));
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.SetParent(parent, false);
        rectTransform.sizeDelta = size;
        rectTransform.anchoredPosition = anchoredPosition;
        gameObject.GetComponent<Image>().sprite = sprite;
        return rectTransform;
    }

    // A one-line label at anchoredPosition inside parent.
    public static Text DrawText(string text, Transform parent, Vector2 anchoredPosition, int fontSize, Font font) {
        GameObject gameObject = new GameObject("Text", typeof(RectTransform), typeof(Text));
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.SetParent(parent, false);
        rectTransform.anchoredPosition = anchoredPosition;
        Text uiText = gameObject.GetComponent<Text>();
        uiText.font = font;
        uiText.fontSize = fontSize;
        uiText.horizontalOverflow = HorizontalWrapMode.Overflow;
        uiText.text = text;
        return uiText;
    }

    // The popup (a UI Text) starts at anchoredPosition in color, drifts by moveAmount over
    // moveTime seconds, fades out over the rest of lifeTime and is then destroyed.
    public static void SetupUIPopupAnimation(Transform transform, Vector2 anchoredPosition, Vector2 moveAmount, Color color, float moveTime, float lifeTime) {
        RectTransform rectTransform = transform.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = anchoredPosition;
        transform.GetComponent<Text>().color = color;

        LeanTween.value(transform.gameObject, anchoredPosition, anchoredPosition + moveAmount, moveTime).setOnUpdateVector2((Vector2 vec) => {
            rectTransform.anchoredPosition = vec;
        });
        LeanTween.textColor(rectTransform, new Color(color.r, color.g, color.b, 0f), Mathf.Max(0f, lifeTime - moveTime)).setDelay(moveTime);
        Object.Destroy(transform.gameObject, lifeTime);
    }



    // Tweens

    // Stretch, squash, then settle back to scale 1, 0.16 s in all.
    public static void LeanTweenBubble(GameObject gameObject) {
        LeanTweenBubble(gameObject, new Vector3(1f, 1.3f, 1f), .03f, new Vector3(1.3f, 1.15f, 1f), .03f, new Vector3(1f, 1f, 1f), .1f);
    }

    public static void LeanTweenBubble(Transform transform) {
        LeanTweenBubble(transform.gameObject);
    }

    // Three scale steps, each with its own time; each starts when the one before ends.
    public static void LeanTweenBubble(GameObject gameObject, Vector3 scale1, float time1, Vector3 scale2, float time2, Vector3 scale3, float time3) {
        LeanTween.scale(gameObject, scale1, time1).setEase(LeanTweenType.linear);
        LeanTween.scale(gameObject, scale2, time2).setEase(LeanTweenType.linear).setDelay(time1);
        LeanTween.scale(gameObject, scale3, time3).setEase(LeanTweenType.easeOutQuint).setDelay(time1 + time2);
    }

    // Eases back to scale 1 (a deselected menu entry).
    public static void LeanTweenOut(GameObject gameObject) {
        LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), .1f).setEase(LeanTweenType.easeOutQuint);
    }
}
