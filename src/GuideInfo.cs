public class GuideInfo
{
    public GuideType guideType;
    public GuideStep guideStep;
    public bool saveStep;

    public GuideInfo(GuideType type, GuideStep step, bool save)
    {
        guideType = type;
        guideStep = step;
        saveStep = save;
    }

    // "type:step"; GuideDataProxy finds a type's entries by the "type:" prefix.
    public string ToStringData()
    {
        return (int)guideType + ":" + (int)guideStep;
    }

    // A type byte [010t tttt] followed by a step byte [001s ssss], as GuideDataProxy.Load reads them.
    public byte[] ToServerData()
    {
        return new byte[] { (byte)(((int)guideType & 31) + 64), (byte)(((int)guideStep & 31) + 32) };
    }

    public override string ToString()
    {
        return guideType + " " + guideStep;
    }
}
