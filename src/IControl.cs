/// <summary>
/// One tool of BuildController: entered when selected, stepped each physics step, used on Place.
/// </summary>
public interface IControl
{
    void OnEnter();

    void onExit();

    void OnFixedUpdate();

    void OnUse();
}
