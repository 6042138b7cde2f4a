/*
 * A user repository that can also find a user by name.
 */
using ZeroHub.Engine.Persistant.Entities;

namespace ZeroHub.Engine.Persistant
{
    public interface IUsersRepository : IRepository<User>
    {
        User FindByName(string username);
    }
}
