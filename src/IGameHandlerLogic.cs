/// <summary>
/// The rules of the current game mode, driven by GameHandler.
/// </summary>
public interface IGameHandlerLogic {
    void Awake_Before();
    void Awake();
    void Start();
    void Update();
    void Event_Callback(myNameSpace.Event_Trigger trigger, object obj);
}
