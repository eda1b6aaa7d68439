/// <summary>
/// Pairs a Target with an index, both assigned once by the constructor.
/// </summary>
public class TargetVO
{
    public Target target;
    public int index;

    public TargetVO(Target _target, int _index)
    {
        target = _target;
        index = _index;
    }
}
