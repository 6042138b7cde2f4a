/*
 * Wraps a connected socket for sending and disconnecting, caching its remote endpoint and a hash
 * of that endpoint's address bytes.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace ZeroHub.Engine.Network
{
    public class SocketUserToken
    {
        private readonly Socket _socket;
        private readonly int _hash;
        public IPEndPoint RemoteEndPoint { get; private set; }

        public SocketUserToken(Socket socket)
        {
            _socket = socket;
            // The socket must be connected, because RemoteEndPoint is read here and cast to
            // IPEndPoint; tokens with the same remote address and port get equal hashes.
            _hash = _socket.RemoteEndPoint.Serialize().GetHashCode();
            RemoteEndPoint = (IPEndPoint) _socket.RemoteEndPoint;
        }
        
        public Socket Socket { get { return _socket; } }

        public override int GetHashCode()
        {
            return _hash;
        }

        public override string ToString()
        {
            return RemoteEndPoint.ToString();
        }

        public void SendData(byte[] buffer)
        {
            SendData(buffer,0,buffer.Length);
        }

        /// <summary>
        /// Sends synchronously; a disconnected socket or any send exception is silently ignored, so
        /// callers get no failure signal.
        /// </summary>
        public void SendData(byte[] buffer,int offset,int size)
        {
            if (!_socket.Connected) 
                return;
            try
            {
                _socket.Send(buffer,offset,size,SocketFlags.None);
            }
            catch (System.Exception)
            {
            }
            
        }

        /// <summary>
        /// Errors from shutting down a disposed or failed socket are swallowed, and Close always
        /// runs in finally.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                _socket.Shutdown(SocketShutdown.Both);
                _socket.Disconnect(false);
            }
            catch (ObjectDisposedException)
            {
                
            }
            catch (SocketException)
            {
                
            }
            finally
            {
                _socket.Close();
            }
        }
    }
}
