using System;
using Newtonsoft.Json;

namespace JaldaLin
{
    /// <summary>
    /// Keeps the running broadcast (product, version, bridge id, chunk) in the preferences, so that it can be
    /// continued after the app or the connection went away; cleared when the broadcast ends.
    /// </summary>
    public static class FirmwareBroadcastSafe
    {
        private const String TAG = "FirmwareBroadcast/FirmwareBroadcastSafe";
        private const String KEY = "firmware_broadcast_safe";

        private static IPrefService Pref => SelmerelContainer.Current.Resolve<IPrefService>();

        private class State
        {
            public int ProdId;
            public int HwRev;
            public string Version;
            public uint BroadcastId;
            public int ChunkIndex;
        }

        public static void OnBroadcastStarted(ProductKey key, FirmwareVersion version, uint broadcastId)
        {
            Logger.Info(TAG, $"key:{key}, version:{version}, broadcastId:{broadcastId}");
            Save(new State { ProdId = key.ProdId, HwRev = key.HwRev, Version = version?.ToString(), BroadcastId = broadcastId });
        }

        public static void OnChunkProgress(int chunkIndex)
        {
            var json = Pref.Get(KEY, "");
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            var state = JsonConvert.DeserializeObject<State>(json);
            state.ChunkIndex = chunkIndex;
            Save(state);
        }

        public static void Clear()
        {
            Logger.Info(TAG);
            Pref.Set(KEY, "");
        }

        private static void Save(State state)
        {
            Pref.Set(KEY, JsonConvert.SerializeObject(state));
        }
    }
}
