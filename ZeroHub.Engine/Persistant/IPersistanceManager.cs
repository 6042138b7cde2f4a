/*
 * Contract for a storage back end: checking and creating structure, connecting and disconnecting,
 * and access to users.
 */
namespace ZeroHub.Engine.Persistant
{
    public interface IPersistanceManager
    {
        bool VerifyStructure();

        bool InitStructure();

        void Connect();

        void Disconnect();

        bool IsConnected();

        IUsersRepository UsersRepository { get; }
    }
}
