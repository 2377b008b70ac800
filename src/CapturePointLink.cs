/// <summary>
/// Fixed-side link whose IsEnemy result never changes after construction.
/// </summary>
public class CapturePointLink : ICapturePointLink {

    private bool isEnemy;

    public CapturePointLink(bool isEnemy) {
        this.isEnemy = isEnemy;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

}
