/*
 * Extensions section of the engine settings, with one entry per configured extension.
 */
namespace ZeroHub.Engine
{
	public interface IExtensionsConfiguration
	{
		IExtensionConfiguration[] Extensions { get; }
	}
}
