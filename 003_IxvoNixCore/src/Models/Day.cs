/*
 * Named entity with an integer id and nothing else.
 */
namespace IxvoNix.Core.Models
{
    public class Day : Entity
    {
        public string Name { get; set; }
    }
}
