/// <summary>
/// Enumerates two battle kinds, with COTTAGE as the default zero value.
/// </summary>
public enum BATTLE_TYPE
{
    COTTAGE,
    Dungeon,
}
