/// <summary>
/// A clickable toggle built on Button_UI that keeps an on/off state and swaps ToggledImage between
/// two sprites. A click flips the state if the matching CanToggle or CanUntoggle check allows it,
/// fires the toggle callbacks, then runs ClickFunc. The Manual_ methods set the state and sprite
/// without callbacks, and Start uses them to apply toggleOnStart unless runStart is false.
/// </summary>
public class Button_Toggle : Button_UI {
	private bool isToggled;

	public MyUtils.DelVoid OnToggle;
	public MyUtils.DelVoid OnUntoggle;

	public MyUtils.DelBool CanToggle;
	public MyUtils.DelBool CanUntoggle;

	public MyUtils.DelVoid_Bool OnToggleUntoggle;

	public bool toggleOnStart;

	public UnityEngine.UI.Image ToggledImage;
	public UnityEngine.Sprite ToggledSprite;
	public UnityEngine.Sprite UntoggledSprite;

	public bool runStart = true;



	private void Start() {
		if (!runStart) { return; }

		if (toggleOnStart) {
			Manual_Toggle();
		}
		else {
			Manual_Untoggle();
		}
	}



	public bool GetState() {
		return isToggled;
	}



	/// <summary>
	/// A null check delegate counts as permission; a refusal returns before ClickFunc, so a blocked
	/// click triggers nothing at all.
	/// </summary>
	public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
		if (!isToggled) {
			if (CanToggle != null) {
				if (!CanToggle()) {
					return;
				}
			}
			Toggle();
		}
		else {
			if (CanUntoggle != null) {
				if (!CanUntoggle()) {
					return;
				}
			}
			Untoggle();
		}
		if (ClickFunc != null) { ClickFunc();}
	}

	private void Toggle() {
		ToggledImage.sprite = ToggledSprite;
		isToggled = true;

		if (OnToggle != null) { OnToggle();}
		if (OnToggleUntoggle != null) { OnToggleUntoggle(true);}
	}

	private void Untoggle() {
		ToggledImage.sprite = UntoggledSprite;
		isToggled = false;

		if (OnUntoggle != null) { OnUntoggle();}
		if (OnToggleUntoggle != null) { OnToggleUntoggle(false);}
	}

	/// <summary>
	/// Unlike Toggle, fires no callbacks, so code can set the state without running the toggle
	/// handlers.
	/// </summary>
	public void Manual_Toggle() {
		ToggledImage.sprite = ToggledSprite;
		isToggled = true;
	}

	public void Manual_Untoggle() {
		ToggledImage.sprite = UntoggledSprite;
		isToggled = false;
	}
	public void Set_Manual_Toggle(bool toggle) {
		if (toggle) {
			Manual_Toggle();
		}
		else {
			Manual_Untoggle();
		}
	}
}
