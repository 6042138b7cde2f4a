/*
 * A stored user record. Id is the key that InMemoryUserRepository.Get matches, and Username is the
 * key that its FindByName matches.
 */
namespace ZeroHub.Engine.Persistant.Entities
{
    public class User
    {
        public int Id { get; set; }

        public string Username { get; set; }

        public string Cid { get; set; }

        public string Password { get; set; } 

        public string Email { get; set; } 

        public long RegistrationTime { get; set; }

        public string RegistrationType { get; set; }

        public string RegistrationProvider { get; set; }
    }
}
