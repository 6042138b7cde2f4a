/*
 * Describes an extension by author, descriptions and version, plus its protocol extensions.
 */
namespace ZeroHub.Engine.Extensions
{
	public interface IExtension
	{
		string Author { get; }

		string Description { get; }

		string SmallDescription { get; }

		string Version { get; }

		IProtocolExtension[] ProtocolExtensions { get; }
	}
}
