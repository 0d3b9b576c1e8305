namespace MarkerMetro.Unity.WinLegacy.Reflection
{
    /// <summary>
    /// These explicit numbers are what stored or compared values depend on: each flag is its own
    /// bit, with the values of System.Reflection.BindingFlags, so flags combine and test apart.
    /// </summary>
    [System.FlagsAttribute]
    public enum BindingFlags
    {

        Default = 0,
        Public = 16,
        Instance = 4,
        InvokeMethod = 256,
        NonPublic = 32,
        Static = 8,
        FlattenHierarchy = 64,
        DeclaredOnly = 2,
        IgnoreCase = 1
    }
}
