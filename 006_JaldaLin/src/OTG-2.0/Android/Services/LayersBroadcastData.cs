/*
 * Holds one layers upload. Create splits the serialized bytes into a DataChunkCollection with a
 * chunk size of 1024. StartUploadingChunks stores the device's broadcast id and starts the chunk
 * cursor.
 */
using System.IO;

namespace JaldaLin
{
    public class LayersBroadcastData
    {
        public DataChunkCollection Chunks;
        public uint BroadcastId;

        public static LayersBroadcastData Create(byte[] bytes)
        {
            const int ChunkSize = 1024;
            var result = new LayersBroadcastData();
            result.Chunks = new DataChunkCollection();
            using (var s = new MemoryStream(bytes))
            {
                result.Chunks.Load(s, ChunkSize);
            }
            return result;
        }

        public void StartUploadingChunks(uint broadcastId)
        {
            BroadcastId = broadcastId;
            Chunks.Start();
        }
    }
}
