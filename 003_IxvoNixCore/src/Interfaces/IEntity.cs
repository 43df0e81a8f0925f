/*
 * Common contract for models that expose a settable integer Id.
 */
namespace IxvoNix.Core.Interfaces
{
    public interface IEntity
    {
        int Id { get; set; }
    }
}
