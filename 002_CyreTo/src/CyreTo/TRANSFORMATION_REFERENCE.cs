namespace CyreTo
{
    /// <summary>
    /// Side of the transformer the values refer to. The default 0 is neither.
    /// </summary>
    public enum TRANSFORMATION_REFERENCE
    {
        PRIMARY = 1,
        SECONDARY = 2
    }
}
