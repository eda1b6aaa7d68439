/// <summary>
/// Mission kinds; Mission stores one as missionType and saves it as an int, so these values must
/// stay the same.
/// </summary>
public enum MISSION_TYPE
{
    LEVEL_FINISH = 1,
    COIN_1_DESTORY = 2,         // 2-7: one per item colour, COIN_1_DESTORY + colour
    CROSS_BOMB_USE = 8,
    BOMB_1_USE = 9,
    BOMB_2_USE = 10,
    BOMB_3_USE = 11,
    RAINBOW_USE = 12,
    LEVEL_CHALLENGE = 13,
    BOMB_COMBO = 14,
    REMAIN_MOVE = 15,
    DOUBLE_RAINBOW = 16,
    WATCH_AD = 17,
    LEVEL_REACH = 18,
    SCENSE_UNLOCK_REACH = 19,
    SCENSE_UPGRADE_REACH = 20,
    GOLD_COLLECT = 21,
    BOOST_USE = 22,
}
