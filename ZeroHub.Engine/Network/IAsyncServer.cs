using System;
using System.Net;
using System.Net.Sockets;
using ZeroHub.Engine.Network.Events;

namespace ZeroHub.Engine.Network
{
	/// <summary>
	///   Represents asynchronous listening socket, based at evented-asynchronous model, introduced at .NET 2.0.
	/// </summary>
	public interface IAsyncServer
	{
		/// <summary>
		/// Pool for socket buffers shared by every connection the server accepts.
		/// </summary>
		BufferManager BufferManager { get; }

		/// <summary>
		///   Represents information about listening endpoint: IP, port, etc.
		/// </summary>
		IPEndPoint ListeningEndPoint { get; }

		/// <summary>
		///   Simply gets socket associated with listening
		/// </summary>
		Socket Socket { get; }

		/// <summary>
		/// Return maximum number of connections.
		/// </summary>
		int MaxConnections { get; }

		/// <summary>
		///   Occurs when the asynchronous client connected.
		/// </summary>
		event EventHandler<AsyncSocketEventArgs> OnClientConnected;

		/// <summary>
		///   Occurs when the data is received.
		/// </summary>
		event EventHandler<DataReceivedSocketEventArgs> OnDataReceived;

		/// <summary>
		/// Occurs when the client disconnected.
		/// </summary>
		event EventHandler<AsyncSocketEventArgs> OnClientDisconnected;

		/// <summary>
		///   Starts the listening.
		/// </summary>
		void Start();

		/// <summary>
		///   Sends data to user.
		/// </summary>
		/// <param name="user">User to which data is sends.</param>
		/// <param name="data">Byte-encoded data to send.</param>
		void SendDataTo(SocketUserToken user, byte[] data);

		/// <summary>
		///   Stop the listening.
		/// </summary>
		void Stop();
	}
}
