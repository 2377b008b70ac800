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



    // Strings

    public static string[] SplitString(string text, string separator) {
        throw new System.NotImplementedException();
    }

    // Older saves have fewer fields: when arr has no entry at index, value is appended.
    public static void StringArrPushIfIndex(int index, ref string[] arr, string value) {
        throw new System.NotImplementedException();
    }

    public static int GetStringRepititionCount(string text, string find) {
        throw new System.NotImplementedException();
    }

    public static T GetEnumFromString<T>(string text) {
        throw new System.NotImplementedException();
    }

    public static int Parse_Int(string text) {
        throw new System.NotImplementedException();
    }

    public static int Parse_Int(string text, int defaultValue) {
        throw new System.NotImplementedException();
    }



    // Save strings

    public static string Save_Float(float f) {
        throw new System.NotImplementedException();
    }

    public static string Save_Float(float f, float multiplier) {
        throw new System.NotImplementedException();
    }

    public static float Load_Float(string text) {
        throw new System.NotImplementedException();
    }

    public static float Load_Float(string text, float multiplier) {
        throw new System.NotImplementedException();
    }

    public static string Save_Vector2(Vector2 vec) {
        throw new System.NotImplementedException();
    }

    public static string Save_Vector2(Vector2 vec, float multiplier) {
        throw new System.NotImplementedException();
    }

    public static Vector2 Load_Vector2(string text) {
        throw new System.NotImplementedException();
    }

    public static Vector2 Load_Vector2(string text, float multiplier) {
        throw new System.NotImplementedException();
    }

    public static string Save_List<T>(List<T> list, System.Func<T, string> saveFunc, string separator) {
        throw new System.NotImplementedException();
    }

    public static List<T> Load_List<T>(string text, System.Func<string, T> loadFunc, string separator) {
        throw new System.NotImplementedException();
    }

    public static string Save_Array<T>(T[] arr, System.Func<T, string> saveFunc, string separator) {
        throw new System.NotImplementedException();
    }

    public static T[] Load_Array<T>(string text, System.Func<string, T> loadFunc, string separator) {
        throw new System.NotImplementedException();
    }

    public static string Save_Dictionary<TKey, TValue>(Dictionary<TKey, TValue> dic, System.Func<TKey, string> saveKeyFunc, System.Func<TValue, string> saveValueFunc, string keyValueSeparator, string separator) {
        throw new System.NotImplementedException();
    }

    public static Dictionary<TKey, TValue> Load_Dictionary<TKey, TValue>(string text, System.Func<string, TKey> loadKeyFunc, System.Func<string, TValue> loadValueFunc, string keyValueSeparator, string separator) {
        throw new System.NotImplementedException();
    }

    // An object is saved as its index in list.
    public static int Save_Index<T>(List<T> list, T obj) {
        throw new System.NotImplementedException();
    }

    public static T Load_Index<T>(List<T> list, string text) {
        throw new System.NotImplementedException();
    }

    public static T Load_Index<T>(List<T> list, int index) {
        throw new System.NotImplementedException();
    }

    public static string Save_Index_List<T>(List<T> list, List<T> objList) {
        throw new System.NotImplementedException();
    }

    public static List<T> Load_Index_List<T>(List<T> list, string text) {
        throw new System.NotImplementedException();
    }



    // Bytes

    public static byte[] Save_ByteInt(int i) {
        throw new System.NotImplementedException();
    }

    public static int Load_ByteInt(byte[] byteArr, int startIndex) {
        throw new System.NotImplementedException();
    }

    public static byte[] Save_ByteUShort(int i) {
        throw new System.NotImplementedException();
    }

    public static ushort Load_ByteUShort(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public static ushort Load_ByteUShort(byte[] byteArr, int startIndex) {
        throw new System.NotImplementedException();
    }

    public static byte[] Save_ByteFloat(float f, int multiplier) {
        throw new System.NotImplementedException();
    }

    public static float Load_ByteFloat(byte[] byteArr, int startIndex, int multiplier) {
        throw new System.NotImplementedException();
    }

    public static byte[] Save_BytePos(Vector2 pos) {
        throw new System.NotImplementedException();
    }

    public static Vector2 Load_BytePos(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public static Vector2 Load_BytePos(byte[] byteArr, int startIndex) {
        throw new System.NotImplementedException();
    }

    public static byte[] SubstringByteArr(byte[] byteArr, int startIndex) {
        throw new System.NotImplementedException();
    }

    public static byte[] SubstringByteArr(byte[] byteArr, int startIndex, int length) {
        throw new System.NotImplementedException();
    }

    // Copies insertArr into byteArr from startIndex on.
    public static void ReplaceInsideArr(byte[] byteArr, byte[] insertArr, int startIndex) {
        throw new System.NotImplementedException();
    }



    // Colours

    // Channels from 0 to 255.
    public static Color GetColor255(float r, float g, float b) {
        throw new System.NotImplementedException();
    }

    public static Color GetColor255(float r, float g, float b, float a) {
        throw new System.NotImplementedException();
    }

    // Hex string such as "008BFF".
    public static Color GetColorFromString(string color) {
        throw new System.NotImplementedException();
    }

    public static string GetStringFromColor(Color color) {
        throw new System.NotImplementedException();
    }

    public static bool IsColorSimilar255(Color colorA, Color colorB, int maxDiff) {
        throw new System.NotImplementedException();
    }

    public static Color TintColor(Color baseColor, Color tint) {
        throw new System.NotImplementedException();
    }

    public static void TintColorArray(Color[] colorArr, Color tint) {
        throw new System.NotImplementedException();
    }

    // Lays topArr over baseArr.
    public static void MergeColorArrays(Color[] baseArr, Color[] topArr) {
        throw new System.NotImplementedException();
    }

    public static void ResetSequencialColors() {
        throw new System.NotImplementedException();
    }

    public static Color GetSequencialColor() {
        throw new System.NotImplementedException();
    }



    // Positions

    public static Vector3 GetRandomDir() {
        throw new System.NotImplementedException();
    }

    public static Vector3 ApplyRotationToVector(Vector3 vec, float angle) {
        throw new System.NotImplementedException();
    }

    public static List<Vector3> GetPositionListAround(Vector3 startPosition, float distance, int positionCount) {
        throw new System.NotImplementedException();
    }

    public static List<Vector3> GetPositionListAround(Vector3 startPosition, float[] ringDistanceArray, int[] ringPositionCountArray) {
        throw new System.NotImplementedException();
    }

    public static List<Vector3> GetPositionListAround(Vector3 startPosition, float distance, int positionCount, Vector3 direction, float angleStart, float angleIncrease) {
        throw new System.NotImplementedException();
    }

    public static List<Vector3> GetPositionListAlongAxis(Vector3 positionStart, Vector3 positionEnd, int positionCount) {
        throw new System.NotImplementedException();
    }

    // Value for level between min and max, reached at maxLevel.
    public static float GetLevelMinMax(float min, float max, int level, int maxLevel) {
        throw new System.NotImplementedException();
    }

    public static int GetLevelMinMax(int min, int max, int level, int maxLevel) {
        throw new System.NotImplementedException();
    }



    // Time

    public static string GetTimeHMS(float time) {
        throw new System.NotImplementedException();
    }

    public static string GetTimeHMS(float time, bool hours, bool minutes, bool seconds, bool milliseconds) {
        throw new System.NotImplementedException();
    }

    public static void SetupTimeHMSTransform(Transform transform, float time) {
        throw new System.NotImplementedException();
    }

    // Each digit of time on its own.
    public static void GetTimeCharacterStrings(float time, out string hours10, out string hours, out string minutes10, out string minutes, out string seconds10, out string seconds, out string milliseconds100, out string milliseconds10, out string milliseconds) {
        throw new System.NotImplementedException();
    }



    // UI

    public static void DestroyChildren(Transform parent) {
        throw new System.NotImplementedException();
    }

    // Cursor-menu select/deselect: shows or hides the "Background" child.
    public static DelVoid SetBackgroundVisibility(Transform transform, bool visibility) {
        throw new System.NotImplementedException();
    }

    public static DelVoid SetBackgroundVisibility(Transform transform, string transformName, bool visibility) {
        throw new System.NotImplementedException();
    }

    public static RectTransform DrawSprite(Color color, Transform parent, Vector2 anchoredPosition, Vector2 size) {
        throw new System.NotImplementedException();
    }

    public static RectTransform DrawSprite(Sprite sprite, Transform parent, Vector2 anchoredPosition, Vector2 size, string name = null) {
        throw new System.NotImplementedException();
    }

    public static Text DrawText(string text, Transform parent, Vector2 anchoredPosition, int fontSize, Font font) {
        throw new System.NotImplementedException();
    }

    public static void SetupUIPopupAnimation(Transform transform, Vector2 anchoredPosition, Vector2 moveAmount, Color color, float moveTime, float lifeTime) {
        throw new System.NotImplementedException();
    }



    // Tweens

    public static void LeanTweenBubble(GameObject gameObject) {
        throw new System.NotImplementedException();
    }

    public static void LeanTweenBubble(Transform transform) {
        throw new System.NotImplementedException();
    }

    // Three scale steps, each with its own time.
    public static void LeanTweenBubble(GameObject gameObject, Vector3 scale1, float time1, Vector3 scale2, float time2, Vector3 scale3, float time3) {
        throw new System.NotImplementedException();
    }

    public static void LeanTweenOut(GameObject gameObject) {
        throw new System.NotImplementedException();
    }
}
