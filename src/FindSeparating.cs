/// <summary>
/// Run search direction: NONE scans rows and columns, HORIZONTAL only rows, VERTICAL only columns.
/// </summary>
public enum FindSeparating
{
    NONE = 0,
    HORIZONTAL,
    VERTICAL,
}
