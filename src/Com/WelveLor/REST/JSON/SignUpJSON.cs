/*
 * Data shape holding a first name, a last name and an email address.
 */
namespace Com.WelveLor.REST.JSON
{
    public class SignUpJSON
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string EmailAddress { get; set; }

    }
}
