namespace IxvoNix.Core.Models
{
    /// <summary>
    /// Carries its own string Id instead of deriving from Entity.
    /// </summary>
    public class User
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }

        public override string ToString()
        {
            return FirstName + " " + LastName;
        }
    }
}
