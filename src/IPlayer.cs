/// <summary>
/// Declares adding bones to a player and returning bones from one, by count.
/// </summary>
public interface IPlayer {
    void RpcAddBones(int amount);
    void ReturnBones(int amount);
}
