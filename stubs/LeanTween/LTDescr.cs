// Stand-in for LeanTween's LTDescr: one running tween and its settings.
using System;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal enum Kind
    {
        Scale,
        ValueFloat,
        ValueVector2,
        ValueColor,
        TextColor,
    }

    readonly GameObject gameObject;
    readonly Kind kind;
    readonly float time;
    internal Vector4 fromVector;
    internal Vector4 toVector;

    float delay;
    float passed;
    bool hasStarted;
    bool useUnscaledTime;
    LeanTweenType easeType = LeanTweenType.linear;
    Action<float> onUpdateFloat;
    Action<Vector2> onUpdateVector2;
    Action<Color> onUpdateColor;
    Action onComplete;

    internal LTDescr(GameObject gameObject, Kind kind, float time)
    {
        this.gameObject = gameObject;
        this.kind = kind;
        this.time = time;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnscaledTime)
    {
        this.useUnscaledTime = useUnscaledTime;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdateVector2(Action<Vector2> onUpdate)
    {
        onUpdateVector2 = onUpdate;
        return this;
    }

    public LTDescr setOnUpdateColor(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    // Advances the tween by one frame; true when it is finished (or its object is gone).
    internal bool Step()
    {
        // A tween whose object was destroyed is dropped.
        if (gameObject == null) return true;
        float deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f)
        {
            delay -= deltaTime;
            return false;
        }
        if (!hasStarted)
        {
            // Scale and text colour start from the value the object has when the delay is over.
            hasStarted = true;
            if (kind == Kind.Scale)
            {
                Vector3 scale = gameObject.transform.localScale;
                fromVector = new Vector4(scale.x, scale.y, scale.z, 0f);
            }
            else if (kind == Kind.TextColor)
            {
                Color color = gameObject.GetComponent<Text>().color;
                fromVector = new Vector4(color.r, color.g, color.b, color.a);
            }
        }
        passed += deltaTime;
        bool finished = time <= 0f || passed >= time;
        float ratio = finished ? 1f : Ease(easeType, passed / time);
        Vector4 current = finished ? toVector : fromVector + (toVector - fromVector) * ratio;
        Apply(current);
        if (finished && onComplete != null) onComplete();
        return finished;
    }

    void Apply(Vector4 current)
    {
        switch (kind)
        {
            case Kind.Scale:
                gameObject.transform.localScale = new Vector3(current.x, current.y, current.z);
                break;
            case Kind.ValueFloat:
                if (onUpdateFloat != null) onUpdateFloat(current.x);
                break;
            case Kind.ValueVector2:
                if (onUpdateVector2 != null) onUpdateVector2(new Vector2(current.x, current.y));
                break;
            case Kind.ValueColor:
                if (onUpdateColor != null) onUpdateColor(new Color(current.x, current.y, current.z, current.w));
                break;
            case Kind.TextColor:
                gameObject.GetComponent<Text>().color = new Color(current.x, current.y, current.z, current.w);
                break;
        }
    }

    // Maps the part of the time passed (0 to 1) to the part of the way done.
    static float Ease(LeanTweenType easeType, float t)
    {
        switch (easeType)
        {
            // Any other LeanTweenType runs linear in this stub; LeanTween gives each type its own
            // curve.
            default:
            case LeanTweenType.linear:
                return t;
            case LeanTweenType.easeOutQuint:
                t -= 1f;
                return t * t * t * t * t + 1f;
            case LeanTweenType.easeOutExpo:
                return 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInOutSine:
                return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
        }
    }
}
