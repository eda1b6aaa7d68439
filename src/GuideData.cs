/// <summary>
/// One guide step, the step after it (null at a guide's last step), and flags for required
/// completion and for start and end messages.
/// </summary>
public class GuideData
{
    public GuideInfo Info;
    public GuideInfo NextInfo;
    public bool IsCompleteNecessary;
    public bool StartMessage;
    public bool EndMessage;

    public GuideData(GuideInfo info, GuideInfo nextInfo, bool completeNecessary, bool startMessage, bool endMessage)
    {
        Info = info;
        NextInfo = nextInfo;
        IsCompleteNecessary = completeNecessary;
        StartMessage = startMessage;
        EndMessage = endMessage;
    }
}
