namespace XtraOps
{
    /// <summary>Logging helpers; holds nothing yet (files import it with `using static`; logging is in DebugOps).</summary>
    public static class LogOps { }
}
