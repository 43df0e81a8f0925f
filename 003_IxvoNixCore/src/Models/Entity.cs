/*
 * Abstract base that gives every model an integer Id and implements IEntity.
 */
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.Models
{
    public abstract class Entity : IEntity
    {
        public int Id { get; set; }
    }
}
