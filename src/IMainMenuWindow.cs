/// <summary>
/// A main-menu window that MainMenuHandler shows and hides.
/// </summary>
public interface IMainMenuWindow {
    void Show();
    void Hide();
}
