/// <summary>
/// What a capture point links to: another CapturePoint or a side's headquarters (CapturePointLink).
/// </summary>
public interface ICapturePointLink {
    bool IsEnemy();
}
