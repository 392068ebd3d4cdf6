/*
 * Byte order choice; LittleEndian is 0 and BigEndian is 1.
 */
namespace Zenvatix.Libs.SWF.Utils
{
    public enum Endianness
    {
        LittleEndian, BigEndian
    }
}
