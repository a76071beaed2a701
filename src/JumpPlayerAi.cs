/// <summary>
/// Wraps a JumpPlayer with an on/off switch that starts off. While it is on, every Update call
/// makes the player jump whatever pUpdateDelta is; while it is off, Update does nothing.
/// </summary>
public class JumpPlayerAi
{
    public JumpPlayer aPlayer { get; private set; }
    public bool       aIsTurnOn { get; private set; }

    public JumpPlayerAi(JumpPlayer pPlayer)
    {
        aPlayer = pPlayer;
        aIsTurnOn = false;
    }

    public void TurnOn()
    {
        if (aIsTurnOn) return;

        aIsTurnOn = true;
    }


    public void TurnOff()
    {
        if (aIsTurnOn == false) return;

        aIsTurnOn = false;
    }



    public void Update(int pUpdateDelta)
    {
        if (aIsTurnOn == false) return;

        aPlayer.Jump();
    }


}
