/*
 * Holds the serialized layer bytes, split by DataChunkCollection.Load with argument 1024. It also
 * holds the broadcast id the box assigns, which StartUploadingChunks sets before chunk reading
 * begins.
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
            var data = new LayersBroadcastData
            {
                Chunks = new DataChunkCollection(),
            };
            using (var stream = new MemoryStream(bytes))
            {
                data.Chunks.Load(stream, 1024);
            }
            return data;
        }

        public void StartUploadingChunks(uint broadcastId)
        {
            BroadcastId = broadcastId;
            Chunks.Start();
        }
    }
}
