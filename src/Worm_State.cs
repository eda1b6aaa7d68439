/// <summary>
/// Three states: Idle, Moving and Stop.
/// </summary>
public enum Worm_State
{
    Idle,
    Moving,
    Stop,
}
