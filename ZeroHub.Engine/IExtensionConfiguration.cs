/*
 * Settings for a single configured extension, which hold only its path.
 */
namespace ZeroHub.Engine
{
	public interface IExtensionConfiguration
	{
		string Path { get; }
	} 
}
