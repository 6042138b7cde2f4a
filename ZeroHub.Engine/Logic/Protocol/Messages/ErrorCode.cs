namespace ZeroHub.Engine.Logic.Protocol.Messages
{
	/// <summary>
	/// Two-digit STA codes; the tens digit groups them, e.g. 2x login and 3x bans.
	/// </summary>
	public enum ErrorCode
	{
		/// <summary>
		/// Generic
		/// </summary>
		Generic = 0,
		/// <summary>
		/// Hub generic
		/// </summary>
		HubGeneric = 10,
		/// <summary>
		/// Hub full
		/// </summary>
		HubFull = 11,
		/// <summary>
		/// Hub disabled
		/// </summary>
		HubDisabled = 12,
		/// <summary>
		/// Login generic
		/// </summary>
		LoginGeneric = 20,
		/// <summary>
		/// Nick invalid
		/// </summary>
		NickInvalid = 21,
		/// <summary>
		/// Nick taken
		/// </summary>
		NickTaken = 22,
		/// <summary>
		/// Bad password
		/// </summary>
		BadPassword = 23,
		/// <summary>
		/// CID taken
		/// </summary>
		CIDTaken = 24,
		/// <summary>
		/// Command access
		/// </summary>
		CommandAccess = 25,
		/// <summary>
		/// Not registered
		/// </summary>
		ReggedOnly = 26,
		/// <summary>
		/// Invalid PID
		/// </summary>
        InvalidPID = 27,
		/// <summary>
		/// Banned generic
		/// </summary>
		BannedGeneric = 30,
		/// <summary>
		/// Permanently banned
		/// </summary>
		PermBanned = 31,
		/// <summary>
		/// Temporary banned
		/// </summary>
		TempBanned = 32,
		/// <summary>
		/// Protocol generic
		/// </summary>
		ProtocolGeneric = 40,
		/// <summary>
		/// Protocol unsupported, STA must contain supported TYPE in description and supported transport options as parameters.
		/// </summary>
		ProtocolUnsupported = 41,
		/// <summary>
		/// INF Error, STA must contain corrupt field in description and could contain the field name as parameter.
		/// </summary>
		INFError = 43,
		/// <summary>
		/// Bad state, STA must contain expected action in description.
		/// </summary>
		BadState = 44,
		/// <summary>
		/// Feature missing, STA must list missing features as parameters.
		/// </summary>
		FeatureMissing = 45,
		/// <summary>
		/// Bad IP, STA could contain the correct IPv4 or IPv6 address as parameter.
		/// </summary>
		BadIP = 46,
		/// <summary>
		/// Transfer Generic
		/// </summary>
		TransferGeneric = 50,
		/// <summary>
		/// File not available
		/// </summary>
		FileNotAvailable = 51,
		/// <summary>
		/// File part not available
		/// </summary>
		FilePartNotAvailable = 52,
		/// <summary>
		/// Slots full
		/// </summary>
		SlotsFull = 53,
	}
}
