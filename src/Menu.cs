public class Menu : GameEngineMenu, INetworkManagerListener, IGameEngineNetworkManagerListener
{

}
