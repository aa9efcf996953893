/*
 * Declares the callback that reports a created file, as a native name pointer plus the kind of
 * storage writer.
 */
namespace Clients
{
    public delegate void FileCreatedCallback(System.IntPtr fileName, StorageWriter.WriterType writer);
}
