/*
 * Describes a program that can also be a tile. It carries identity (UniqueId, TransactionId),
 * effect settings as ints, four ColorData slots with TrueColor accessors, a parameter dictionary
 * with typed accessors, a selective mask and a list of targets. LoadColorToColorData and
 * LoadColorDataToColor copy between the two color representations in opposite directions.
 */
using System;
using System.Collections.Generic;

namespace JaldaLin
{
    /// <summary>
    /// Interface for dmx light programs.
    /// </summary>
    public interface IProgram : ITileItem
    {
        void SetDefaultValues();

        List<int> Layers { get; set; }

        string __Layers { get; }

        Guid UniqueId { get; set; }

        bool IsTile { get; set; }

        long TransactionId { get; set; }

        int EffectId { get; set; }

        int Effect { get; set; }

        int Direction { get; set; }

        int Speed16bit { get; set; }

        int Fade { get; set; }

        int Strobe { get; set; }

        int Brightness { get; set; }

        int Aux { get; set; }

        int RandomChaserFade { get; set; }

        int RandomChaserConfig { get; set; }

        bool RandomChaserEnabled { get; set; }

        int CrossfadeTime { get; set; }

        ColorData ColorData0 { get; set; }

        ColorData ColorData1 { get; set; }

        ColorData ColorData2 { get; set; }

        ColorData ColorData3 { get; set; }

        void LoadColorToColorData();

        void LoadColorDataToColor();

        TrueColor GetColor(int index);

        void SetColor(TrueColor color, int index);

        void UpdateParamsFromColor(int index);

        ProgramFunction FunctionType { get; set; }

        int BPMRange { get; set; }

        int Flash { get; set; }

        int SelectiveMask { get; set; }

        bool IsMaskedOut(int parameter);

        /// <summary>
        /// Params maps int keys to string values, while GetParam and SetParam(int, int) handle the
        /// same keys as ints. SetParam(KeyValuePair) takes the string form directly.
        /// </summary>
        IDictionary<int, string> Params { get; }

        IEnumerable<int> GetParamKeys();

        string GetParamStr(int key);

        int GetParam(int key);

        bool ContainsParam(int key);

        void SetParam(int key, int value);

        void SetParam(KeyValuePair<int, string> e);

        void AddTarget(ITarget target);

        List<ITarget> TargetList { get; }

        int TargetCount { get; }

        int __BlowerSpeed { get; set; }

        bool IsOpenedFromTEM { get; set; }
    }
}
