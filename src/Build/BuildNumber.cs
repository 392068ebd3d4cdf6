/*
 * Exposes the build number as a const string, inlined wherever it is referenced.
 */
namespace Zenvatix.Build
{
    public class BuildNumber
    {
        public const string BuildNo = "1987";
    }
}
