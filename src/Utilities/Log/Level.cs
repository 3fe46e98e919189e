namespace TalreLin.Algebra.Utilities.Log
{
    /// <summary>
    /// Log severities, ordered Debug through Error with values zero to three.
    /// </summary>
    public enum Level
    {
        Debug,
        Info,
        Warn,
        Error
    }
}
