/*
 * Passes one operation code with the file control descriptor it acts on.
 */
namespace Pelvitia.COBOL.Runtime.IO.ExternalFileHandler
{
    public interface IHandler
    {
        void HandleFileOpCode(OpCode opCode, FileControlDescriptor fcd);
    }
}
