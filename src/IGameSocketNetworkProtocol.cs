/// <summary>
/// The socket side of the game network, as GameSocketNetwork implements it; nothing is called through it yet.
/// </summary>
public interface IGameSocketNetworkProtocol
{
}
