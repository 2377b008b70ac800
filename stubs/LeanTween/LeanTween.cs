// Stand-in for LeanTween (the tween engine): starts tweens and steps them every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
    static List<LTDescr> tweenList = new List<LTDescr>();
    static LeanTween driver;

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.Scale, time);
        tween.toVector = to;
        return Add(tween);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.ValueFloat, time);
        tween.fromVector = new Vector4(from, 0f, 0f, 0f);
        tween.toVector = new Vector4(to, 0f, 0f, 0f);
        return Add(tween);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
    {
        LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.ValueVector2, time);
        tween.fromVector = new Vector4(from.x, from.y, 0f, 0f);
        tween.toVector = new Vector4(to.x, to.y, 0f, 0f);
        return Add(tween);
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr tween = new LTDescr(gameObject, LTDescr.Kind.ValueColor, time);
        tween.fromVector = new Vector4(from.r, from.g, from.b, from.a);
        tween.toVector = new Vector4(to.r, to.g, to.b, to.a);
        return Add(tween);
    }

    // Tweens the colour of the UI Text on the rect transform's object.
    public static LTDescr textColor(RectTransform rectTransform, Color to, float time)
    {
        LTDescr tween = new LTDescr(rectTransform.gameObject, LTDescr.Kind.TextColor, time);
        tween.toVector = new Vector4(to.r, to.g, to.b, to.a);
        return Add(tween);
    }

    static LTDescr Add(LTDescr tween)
    {
        // The first tween creates the object whose Update steps them all; it lives across scenes.
        if (driver == null)
        {
            GameObject driverObject = new GameObject("~LeanTween");
            driver = driverObject.AddComponent<LeanTween>();
            DontDestroyOnLoad(driverObject);
        }
        tweenList.Add(tween);
        return tween;
    }

    void Update()
    {
        // Tweens started by a callback during this step begin next frame.
        LTDescr[] stepArr = tweenList.ToArray();
        foreach (LTDescr tween in stepArr)
        {
            bool done = tween.Step();
            if (done) tweenList.Remove(tween);
        }
    }
}
