/*
 * Splits a stream into chunks of at most a given size, recording each chunk's offset and CRC-16
 * while building one CRC-32 and a total size over all the data. Load resets the collection first;
 * after that a caller moves a cursor with MoveToNextChunk or MoveToChunk and reads GetCurrentChunk
 * until it returns null. Progress is derived from that cursor.
 */
using Force.Crc32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JaldaLin
{
	public class DataChunk
	{
		public readonly byte[] Buffer;
		public int Size;
		public int Offset;
		public int Crc;

		public DataChunk(int maxSize)
		{
			Buffer = new byte[maxSize];
		}

		public static int ParseCrc(string value)
		{
			// Returns -1 whenever the text does not parse as an int, including null input.
			var result = -1;
			try
			{
				result = int.Parse(value);
			}
			catch (Exception)
			{
				// ignored
			}

			return result;
		}
	}

	public class DataChunkCollection
	{
		private readonly List<DataChunk> _chunks;

		public DataChunkCollection()
		{
			_chunks = new List<DataChunk>();
		}

		public int ChunkCount
		{
			get { return _chunks.Count; }
		}

		public int ChunksSize;
		public uint ChunksCrc32;
		public int LastReceivedCrc;

		public void Reset()
		{
			_chunks.Clear();
			ChunksSize = 0;
			ChunksCrc32 = 0;
			_currentChunkIndex = 0;
		}

		public void Load(Stream stream, int chunkMaxSize)
		{
			Reset();

			var offset = 0;
			var crc32 = 0U;
			while (true)
			{
				var chunk = new DataChunk(chunkMaxSize);
				// A read may return fewer bytes than requested, so Size holds the actual count and
				// a chunk need not be full; the loop ends when a read returns 0.
				var readed = stream.Read(chunk.Buffer, 0, chunkMaxSize);
				if (readed <= 0)
					break;

				chunk.Size = readed;
				chunk.Offset = offset;
				chunk.Crc = SelmerelUtils.Crc16(chunk.Buffer, chunk.Size, 0xFFFF);

				offset += readed;
				crc32 = Crc32Algorithm.Append(crc32, chunk.Buffer, 0, chunk.Size);

				_chunks.Add(chunk);
			}

			ChunksSize = offset;
			ChunksCrc32 = crc32;

			var c = _chunks.FirstOrDefault();
			if (c != null)
				LastReceivedCrc = (c.Crc == 0) ? 1 : 0;
		}

		public void Start(int restoredChunkIndex = 0)
		{
			_currentChunkIndex = 0;
		}

		/// <summary>
		/// Integer percentage of chunks passed: with 10 chunks and cursor 3 it is 30; with 3 chunks
		/// and cursor 1 it is 33. A cursor past the end counts as the chunk count, and an empty
		/// collection reports 100.
		/// </summary>
		public int Progress => ChunkCount == 0 ? 100 : Math.Min(_currentChunkIndex, ChunkCount) * 100 / ChunkCount;

		public int CurrentChunkIndex
		{
			get { return _currentChunkIndex; }
		}

		private int _currentChunkIndex;

		public void MoveToNextChunk()
		{
			// There is no bound check here; once the cursor passes the last chunk, GetCurrentChunk
			// returns null and Progress reports 100.
			_currentChunkIndex++;
		}

		public void MoveToChunk(int index)
		{
			// An out-of-range index leaves the cursor where it was.
			if (index < 0 || index >= _chunks.Count)
			{
				System.Diagnostics.Debugger.Break();
				return;
			}

			_currentChunkIndex = index;
		}

		public DataChunk GetCurrentChunk()
		{
			if (_currentChunkIndex >= _chunks.Count)
				return null;

			return _chunks[_currentChunkIndex];
		}
	}
}
