namespace IxvoNix.Core.Interfaces
{
    /// <summary>
    /// Marks a class as one of the core's services.
    /// </summary>
    public interface IService
    {
    }
}
