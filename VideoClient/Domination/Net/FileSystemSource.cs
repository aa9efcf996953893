/*
 * Host whose content is reached through the folder path that GetPath returns.
 */
namespace Domination.Net
{
    public abstract class FileSystemSource : Host
    {
        public abstract PathString GetPath();
    }
}
