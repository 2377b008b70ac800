/*
 * Asks the player whether to subscribe to a curated Workshop list and carries out the answer.
 * Awake builds a two-entry CursorMenu and applies localized fonts and texts, and it reapplies them
 * whenever the language changes until the object is destroyed. Yes records that the question was
 * seen, disables the menu and starts the subscription. It then polls install progress until
 * everything reports installed or a retry limit is hit. Every outcome, including a failed
 * subscription, ends by loading all Workshop items and the Challenges scene. No records the
 * question as seen and hands control back through the callback given to Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesScene_AutoSubWorkshop : MonoBehaviour {

    private CursorMenu cursorMenu;
    /// <summary>
    /// Set by Init. Click_No calls it with no null check, so Init must run before No can be chosen.
    /// </summary>
    private MyUtils.DelVoid funcBack;
    private MyUtils.DelVoid onChangeLanguage;

    private void Awake() {
        Setup();

        // Kept in a field because removing a lambda from the event needs the same delegate
        // instance that was added.
        onChangeLanguage = () => {
            transform.Find("Label_WantToSubscribe").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnYes").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnNo").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_WantToSubscribe").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.DoYouWantAutoSubWorkshop);
            transform.Find("BtnYes").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Yes).ToUpper();
            transform.Find("BtnNo").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.No).ToUpper();
        };
        onChangeLanguage();
        // The handler is subscribed here and removed in OnDestroy.
        Localization.onChangeLanguage += onChangeLanguage;
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= onChangeLanguage;
    }

    private void Update() {
        cursorMenu.Update();
    }

    public void Init(MyUtils.DelVoid funcBack) {
        this.funcBack = funcBack;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Show() {
        gameObject.SetActive(true);

        cursorMenu.SelectFirstAction();
    }

    private void Setup() {
        cursorMenu = new CursorMenu();
        // The two entries are passed background toggles in pairs, false then true, for the same
        // button.
        cursorMenu.AddCursorAction(0, -1, 1, -1, -1, SetBackgroundVisibility("BtnYes", false), SetBackgroundVisibility("BtnYes", true), Click_Yes);
        cursorMenu.AddCursorAction(1, 0, -1, -1, -1, SetBackgroundVisibility("BtnNo", false), SetBackgroundVisibility("BtnNo", true), Click_No);
        cursorMenu.SetupDirections();

        cursorMenu.SelectFirstAction();
    }

    private void Click_Yes() {
        Analytics.CustomEvent("workshopAutoSub_Yes");
        Options.SetAlreadySawAutoSubWorkshopQuestionDialog();

        // Nothing sets this back to true, because every path after this point leaves through
        // Loader.Load.
        cursorMenu.active = false;

        Window_LoadingMessages.Show("Installing Workshop Items...", null);

        WebAPI.BeginSubscribeToCuratedWorkshopList(OnSubscribeToCuratedWorkshopListComplete);
    }

    private void OnSubscribeToCuratedWorkshopListComplete(bool success) {
        if (success) {
            TestAllCuratedItemsInstalled(0);
        } else {
            // A failed subscription still continues into the Challenges scene, with whatever
            // Workshop items are already present loaded.
            Workshop.LoadAll();
            Loader.Load("Challenges");
        }
    }

    /// <summary>
    /// Each call checks the install count once. Calls with counter 0 through 9 that find it
    /// incomplete reschedule themselves with counter+1 after a 1f delay, and the call with counter
    /// 10 gives up, so at most 11 checks are made. With 3 of 5 items on every check, "3 / 5" is
    /// added ten times before the scene loads anyway.
    /// </summary>
    private void TestAllCuratedItemsInstalled(int counter) {
        Debug.Log("TestAllCuratedItemsInstalled: counter:" + counter);

        int current;
        int total;
        WebAPI.GetCuratedWorkshopListState(out current, out total);
        Debug.Log("TestAllCuratedItemsInstalled: " + current + "/" + total);

        // Using >= also treats a total of 0 as already finished.
        if (current >= total) {
            Workshop.LoadAll();
            Loader.Load("Challenges");
        } else {
            if (counter >= 10) {
                // It takes too long :( 
                Workshop.LoadAll();
                Loader.Load("Challenges");
            } else {
                Window_LoadingMessages.AddMessage(current + " / " + total);
                counter++;
                FunctionTimer.NewFunc(delegate {
                    TestAllCuratedItemsInstalled(counter);
                }, 1f);
            }
        }
    }

    private void Click_No() {
        Analytics.CustomEvent("workshopAutoSub_No");
        Options.SetAlreadySawAutoSubWorkshopQuestionDialog();

        funcBack();
    }

    /// <summary>
    /// Wraps MyUtils.SetBackgroundVisibility for a named child of this panel, giving a delegate
    /// that CursorMenu can run later.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return MyUtils.SetBackgroundVisibility(transform.Find(transformName), visibility);
    }
}
