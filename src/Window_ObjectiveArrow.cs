/*
 * Spawns screen arrows that point toward objectives and keeps track of them. The scene instance
 * set in Awake parents each arrow and supplies the UI camera, and a static list records the live
 * arrows so they can be removed by name. Init_Static must create that list before any spawn or
 * removal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

public class Window_ObjectiveArrow : MonoBehaviour {

    public Camera uiCamera;
    public Transform pfWindow_ObjectiveArrow_Single;

    private static Window_ObjectiveArrow instance;
    private static List<Window_ObjectiveArrow_Single> instanceList;

    public static void Init_Static() {
        instanceList = new List<Window_ObjectiveArrow_Single>();
    }

    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public static void RemoveArrowSingle(Window_ObjectiveArrow_Single arrowSingle) {
        instanceList.Remove(arrowSingle);
    }

    /// <summary>
    /// DestroySelf removes the entry from this list and shifts later items down, so i steps back to
    /// recheck the same slot; with two arrows named "x", both go. Arrows spawned without a name
    /// match an empty string.
    /// </summary>
    public static void RemoveArrows(string Name) {
        for (int i = 0; i < instanceList.Count; i++) {
            if (instanceList[i].Name == Name) {
                instanceList[i].DestroySelf();
                i--;
            }
        }
    }

    public static Window_ObjectiveArrow_Single SpawnArrow(GetArrowPosition getArrowPosition, CanDestroy canDestroy, string Name = "") {
        return instance.SpawnArrow_Instance(getArrowPosition, canDestroy, Name);
    }

    public delegate Vector3 GetArrowPosition();
    public delegate bool CanDestroy();

    private Window_ObjectiveArrow_Single SpawnArrow_Instance(GetArrowPosition getArrowPosition, CanDestroy canDestroy, string Name = "") {
        Transform arrowTransform = Instantiate(pfWindow_ObjectiveArrow_Single);
        // Passing false for worldPositionStays keeps the prefab's local layout under this object.
        arrowTransform.SetParent(transform, false);
        Window_ObjectiveArrow_Single arrowSingle = arrowTransform.GetComponent<Window_ObjectiveArrow_Single>();
        arrowSingle.Setup(uiCamera, getArrowPosition, canDestroy, Name);

        instanceList.Add(arrowSingle);

        return arrowSingle;
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
