namespace ZeroHub.Engine.Logic.Entities
{
    /// <summary>
    /// Levels grow numerically, so a level satisfies any minimum with a lower value.
    /// </summary>
    public enum UserLevel
	{
		/// <summary>
		/// Zero, so an unset MinLevel means no restriction.
		/// </summary>
		NotRegistered = 0,
		/// <summary>
		/// Basic registered user.
		/// Similar to the others options except that it has no specialised user accoutns
		/// and cannot use all available functions provided by the HubSoft in detail.
		/// </summary>
		Registered = 1,
		/// <summary>
		/// A power user with more options than a normal user account.
		/// </summary>
		Power = 3,
		/// <summary>
		/// A operator account.
		/// </summary>
		Operator = 1|2|4,
		/// <summary>
		/// A cheef operator account.
		/// </summary>
		Cheef = 1|2|4|8,
		/// <summary>
		/// A administrator account.
		/// </summary>
		Admin = 1|2|4|8|16,
		/// <summary>
		/// A master operator account.
		/// </summary>
		Master = 1|2|4|8|16|32
	}
}
