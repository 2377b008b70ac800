using UnityEngine;

/// <summary>
/// A clickable element of the cross-promotion widget (CalneVelWidget).
/// </summary>
public class CalneVelWidget_Button_UI : MonoBehaviour {

    public MyUtils.DelVoid ClickFunc;
    public MyUtils.DelVoid MouseOverOnceFunc;
    public MyUtils.DelVoid MouseOutOnceFunc;
}
