/*
 * Persistence on or off, plus a flag for repairing stored structure automatically.
 */
namespace ZeroHub.Engine 
{
    public interface IPersistanceConfiguration
    {
        bool Enabled { get; }

        bool AutoRepairStructure { get; }
    }
}
