/*
 * Names value kinds with implicit numbers counted from Byte = 0 in declaration order, so inserting
 * or reordering members renumbers every later one.
 */
namespace MarkerMetro.Unity.WinLegacy.Reflection
{
    public enum TypeCode
    {
        Byte,
        Int16,
        Int32,
        Int64,
        SByte,
        UInt16,
        UInt32,
        UInt64,
        Single,
        Double,
        Char,
        Boolean,
        String,
        DateTime,
        Decimal,
        Empty,
        DBNull,
        Object
    }
}
