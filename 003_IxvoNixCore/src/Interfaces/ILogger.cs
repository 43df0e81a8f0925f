/*
 * Logging contract with error, info and warning levels, each tagged with a class name.
 */
namespace IxvoNix.Core.Interfaces
{
    public interface ILogger
    {
        void Error(string className, string message);
        void Info(string className, string message);
        void Warning(string className, string message);
    }
}
