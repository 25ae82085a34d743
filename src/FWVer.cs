/*
 * Declares an empty internal class with no fields or methods.
 */
namespace VFD_Setup
{
    internal class FWVer
    {
    }
}
