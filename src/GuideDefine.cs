public static class GuideDefine
{
    public static bool OpenGuide = false;
    public static bool DebugLog = false;

    // Number of steps of each guide, in GuideType order; a guide runs from Step0 to its last step.
    private static readonly int[] StepCount =
    {
        3,  // GameIntroduce
        3,  // BasicElimation
        1,  // GameIntroduce2
        3,  // BasicBomb
        3,  // FlashPlane
        4,  // BattleRainbow
        4,  // ScenseUpgrade
        5,  // BattleMagic
        6,  // SignReward
        4,  // ItemUnlock
        2,  // GemUnlock
        1,  // BattleBox
        3,  // BattleStatus
        2,  // BattleIngredient
        1,  // BattleIce
        2,  // BattleNut
        2,  // BattleGrass
        1,  // BattleTimeLimit
        1,  // BattleChain
        1,  // BattleTransport
        1,  // BattleBar
        3,  // BattleClay
        1,  // BattleTransportGate
        6,  // HardLevel
        1,  // NewbiwTask
        2,  // DoubleRainbow
        1,  // DailyMission
        2,  // Worm
        1,  // Lighting
    };

    public static GuideInfo GetGuideInfo(GuideType type, GuideStep step)
    {
        return new GuideInfo(type, step, true);
    }

    public static GuideInfo GetGuideInfo(string data)
    {
        int index = data.IndexOf(':');
        if (index < 0)
        {
            return null;
        }
        return GetGuideInfo((GuideType)int.Parse(data.Substring(0, index)), (GuideStep)int.Parse(data.Substring(index + 1)));
    }

    // Every step stays active until it is completed, and sends its start and end messages.
    // The last step of a guide has no NextInfo.
    public static GuideData GetGuideData(GuideInfo info)
    {
        GuideInfo next = null;
        if ((int)info.guideStep + 1 < StepCount[(int)info.guideType])
        {
            next = GetGuideInfo(info.guideType, info.guideStep + 1);
        }
        return new GuideData(info, next, true, true, true);
    }
}
