/*
 * Shows a titled list of text choices picked with a CursorMenu. Show rebuilds one entry per
 * Choice, 50 units apart, and links neighbouring entries up and down. Selecting an entry hides the
 * window, then runs that choice's clickFunc. A single instance is reached through the static Show,
 * Hide and IsVisible_Static.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_MultipleChoice : MonoBehaviour {

	/// <summary>
	/// Pairs the label shown for an entry with the action run when it is picked.
	/// </summary>
	public struct Choice {
		public string text;
		public MyUtils.DelVoid clickFunc;
		public Choice( string text, MyUtils.DelVoid clickFunc ) { this.text = text; this.clickFunc = clickFunc; }
	}

	private static Window_MultipleChoice instance;

	private CursorMenu cursorMenu;
	private Transform container;

	public Transform pfWindow_MultipleChoice_Single;

	private void Awake() {
		instance = this;
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		container = transform.Find("Container");

		cursorMenu = new CursorMenu();
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();

		Hide_Instance();
	}

	private MyUtils.DelVoid SetBackgroundVisibility( Transform parent, string transformName, bool visibility ) {
		return delegate() {
			parent.Find( transformName ).Find("Background").gameObject.SetActive( visibility );
		};
	}

	/// <summary>
	/// There is no back handling, so the window closes only through a choice or the static Hide.
	/// </summary>
	private void Update() {
		cursorMenu.Update();
	}

	private void Show_Instance( string title, Choice[] choices ) {
		gameObject.SetActive(true);
		cursorMenu = new CursorMenu();

		transform.Find("Title").GetComponent<Text>().font = Localization.GetFont();
		transform.Find("Title").GetComponent<Text>().text = title;
		
		MyUtils.DestroyChildren( container );
		List<CursorMenu.Single> singleList = new List<CursorMenu.Single>();
		for( int i = 0; i < choices.Length; i++ ) {
			Transform single = Instantiate( pfWindow_MultipleChoice_Single );
			single.SetParent( container, false );

			single.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0f, -50f * i );

			single.Find("Text").GetComponent<Text>().font = Localization.GetFont();
			single.Find("Text").GetComponent<Text>().text = choices[i].text;
			// Copies the choice into a local so each delegate keeps its own clickFunc.
			Choice choice = choices[i];

			singleList.Add( cursorMenu.AddCursorAction(
				delegate() {
					single.Find("Background").gameObject.SetActive( false );
				},
				delegate() {
					single.Find("Background").gameObject.SetActive( true );
				},
				delegate() {
					// Hiding before clickFunc lets clickFunc call Show again with new choices
					// without the window being hidden afterwards.
					Hide_Instance();
					choice.clickFunc();
				}
			) );
		}
		// Links each pair of neighbours, so for 3 choices 0 and 1 are linked, then 1 and 2. The
		// first entry's up and the last entry's down keep whatever AddCursorAction gave them.
		for( int i = 0; i < singleList.Count-1; i++ ) {
			singleList[i].downIndex = singleList[i+1].index;
			singleList[i+1].upIndex = singleList[i].index;
		}

		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}

	public static void Hide() {
		instance.Hide_Instance();
	}

	private void Hide_Instance() {
		gameObject.SetActive(false);
	}
	
	public static void Show( string title, Choice[] choices ) {
		instance.Show_Instance( title, choices );
	}

	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}
	private bool IsVisible() {
		return gameObject.activeSelf;
	}
}
