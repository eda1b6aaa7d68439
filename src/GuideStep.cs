/// <summary>
/// Guide steps Step0 to Step12, then Passed, numbered 0 to 13.
/// </summary>
public enum GuideStep
{
    Step0,
    Step1,
    Step2,
    Step3,
    Step4,
    Step5,
    Step6,
    Step7,
    Step8,
    Step9,
    Step10,
    Step11,
    Step12,
    Passed,
}
