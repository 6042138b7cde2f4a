/*
 * A protocol extension attaches its behaviour to a hub engine when RegisterExtension is called.
 */
using ZeroHub.Engine.Logic;

namespace ZeroHub.Engine.Extensions
{
	public interface IProtocolExtension
	{
		void RegisterExtension(IHubEngine engine);
	}
}
