/*
 * Holds two parallel groups of fields with no logic of their own; each group has one signed
 * integer, two unsigned integers and two four-byte buffers.
 */
namespace Pelvitia.COBOL.Runtime.Nucleus;

internal sealed class BinaryCompArea
{
    internal int zskkbin1 = 0;
    internal uint znkkbin1 = 0;
    internal byte[] ztkkbin1 = new byte[4];
    internal uint zskkbin2 = 0;
    internal byte[] ztkkbin2 = new byte[4];
    internal int zskcbin1 = 0;
    internal uint znkcbin1 = 0;
    internal byte[] ztkcbin1 = new byte[4];
    internal uint zskcbin2 = 0;
    internal byte[] ztkcbin2 = new byte[4];

    internal BinaryCompArea()
    {
    }
}
