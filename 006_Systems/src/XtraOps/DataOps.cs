namespace XtraOps
{
    /// <summary>Data helpers; holds nothing yet (files import it with `using static`).</summary>
    public static class DataOps { }
}
