/*
 * Platform abstraction that turns a file name into a local file path.
 */
namespace IxvoNix.Core.Interfaces
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string fileName);
    }
}
