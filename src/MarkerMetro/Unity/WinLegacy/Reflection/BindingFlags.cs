namespace MarkerMetro.Unity.WinLegacy.Reflection
{
    /// <summary>
    /// These explicit numbers are what stored or compared values depend on.
    /// </summary>
    [System.FlagsAttribute]
    public enum BindingFlags
    {

        Default = 0,
        Public = 1,
        Instance = 2,
        InvokeMethod = 3,
        NonPublic = 4,
        Static = 5,
        FlattenHierarchy = 6,
        DeclaredOnly = 7,
        IgnoreCase = 8
    }
}
