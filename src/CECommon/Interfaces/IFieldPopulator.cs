/*
 * Marker interface with no members; the example program passes null where one is expected.
 */
namespace CECommon.Interfaces
{
    public interface IFieldPopulator
    {
    }
}
