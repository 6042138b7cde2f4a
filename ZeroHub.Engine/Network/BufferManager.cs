/*
 * Hands out fixed-size slices of one byte array, reusing freed offsets (last freed first) before
 * carving new ones, all under one lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace ZeroHub.Engine.Network
{
    public class BufferManager
    {
        private readonly int _bufferSize;
        private readonly int _buffersCount;
        private readonly Stack<int> _freeBuffers;
        private readonly byte[] _buffer;
        private int _position = 0;

        public BufferManager(int bufferSize,int bufferCount)
        {
            // Size 10 and count 2 give an array of 30; Interlocked.Add returns the advanced
            // position, so slices start at 10 and 20, and a third request throws.
            _buffer = new byte[bufferSize*(bufferCount+1)];
            _bufferSize = bufferSize;
            _buffersCount = bufferCount;
            _freeBuffers = new Stack<int>();
        }

        public ArraySegment<byte> AssociateBuffer()
        {
            lock (((ICollection)_freeBuffers).SyncRoot)
            {
                if(_freeBuffers.Count > 0) return new ArraySegment<byte>(_buffer, _freeBuffers.Pop(), _bufferSize);
                if(_position >= (_bufferSize*_buffersCount)) throw  new OutOfMemoryException("Buffer is full");
                return new ArraySegment<byte>(_buffer, Interlocked.Add(ref _position, _bufferSize), _bufferSize);
            }
        }

        /// <summary>
        /// Pass the Offset of a segment from AssociateBuffer, once; pushing it twice would hand one
        /// slice out twice.
        /// </summary>
        public void FreeBuffer(int position)
        {
            lock (((ICollection)_freeBuffers).SyncRoot)
            {
                _freeBuffers.Push(position);  
            }
        }

        
    }
}
