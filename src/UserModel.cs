/*
 * Holds a user name and a password as plain settable strings.
 */
namespace LRCJQ
{
    public class UserModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
