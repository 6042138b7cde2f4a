using System;

namespace ZeroHub.Engine.Logic.Entities
{
	/// <summary>
	/// Flag values combine, e.g. Operator | Hidden = 0x0104.
	/// </summary>
	[Flags]
    public enum EntityType
	{
		/// <summary>
		/// Bots are users that are generated from the hub,
		/// they are used by scripts, commands, hublist pingers, proxies, relays, etc.
		/// </summary>
		Bot = 0x0001,
		/// <summary>
		///  Registered users are just registered users,
		///  they do not get any special access and privileges.
		/// </summary>
		Registered = 0x0002,
		/// <summary>
		/// Operators are users with a higher access then registered users
		/// (OPs can normally not ban users, but have access to moderate chat),
		/// they are identified by a special command in the INF (operator flag)
		/// </summary>
		Operator = 0x0004,
		/// <summary>
		/// Super users are users with a higher access then operators (can ban but only from chat),
		/// they are identified by a special command in the INF (super user flag)
		/// </summary>
		SuperUser = 0x0008,
		/// <summary>
		/// Hub owners are users with all access, these are the equivalent of root
		/// (they can close the hub and ban anyone from anywhere), they are identified by a special command in the INF (owner flag)
		/// </summary>
		HubOwner = 0x0010,
		/// <summary>
		/// Marks the hub's own entity, which HubEntitiy sets.
		/// </summary>
		Hub = 0x0020,
		/// <summary>
		/// Not adjacent to the role bits, so it can be combined with any role.
		/// </summary>
		Hidden = 0x0100,
	}
}
