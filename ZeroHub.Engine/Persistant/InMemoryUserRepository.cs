using System.Collections.Generic;
using System.Linq;
using ZeroHub.Engine.Persistant.Entities;

namespace ZeroHub.Engine.Persistant
{
    /// <summary>
    /// Repository that keeps the users added to it in process memory, found by Id and by
    /// Username.
    /// </summary>
    class InMemoryUserRepository : IUsersRepository
    {
        private readonly List<User> _users = new List<User>();

        public User Get(int id)
        {
            // Null where no user has this id, as FindByName is for an unknown name.
            return _users.FirstOrDefault(user => user.Id == id);
        }

        public IList<User> GetAll()
        {
            // A new list on each call, so changes to it are not kept.
            return new List<User>(_users);
        }

        public void Add(User item)
        {
            _users.Add(item);
        }

        public User FindByName(string username)
        {
            return _users.FirstOrDefault(user => user.Username == username);
        }
    }
}
