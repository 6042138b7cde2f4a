using System.Collections.Generic;
using ZeroHub.Engine.Persistant.Entities;

namespace ZeroHub.Engine.Persistant
{
    /// <summary>
    /// Repository that holds nothing: Add discards items and every lookup comes back empty.
    /// </summary>
    class InMemoryUserRepository : IUsersRepository
    {
        public User Get(int id)
        {
            // Null for every id, as FindByName is for every name.
            return null;
        }

        public IList<User> GetAll()
        {
            // A new empty list on each call, so changes to it are not kept.
            return new List<User>();
        }

        public void Add(User item)
        {
        }

        public User FindByName(string username)
        {
            return null;
        }
    }
}
