/// <summary>
/// The menu that shows a newsfeed entry (instantiated from GameEngineNewsfeed's prefab).
/// </summary>
public class GameEngineNewsfeedMenu : GameEngineMenu
{
}
