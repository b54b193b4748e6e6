namespace JaldaLin
{
    /// <summary>
    /// This is the contract for one layer. Brightness uses a 0..100 scale while BrightnessIO
    /// exposes 0..255, so the two values must not be mixed.
    /// </summary>
    public interface ILayer
    {
        /// <summary>
        /// Gets or sets the layer index.
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets the output enabled setting from the app.
        /// </summary>
        LayerState State { get; set; }

        /// <summary>
        /// Gets or sets the blackout toggle.
        /// </summary>
        bool Blackout { get; set; }

        /// <summary>
        /// Gets or sets overall output brightness with range 0..100%.
        /// </summary>
        byte Brightness { get; set; }

        /// <summary>
        /// Gets overall output brightness with range 0..255.
        /// </summary>
        byte BrightnessIO { get; }

        /// <summary>
        /// Gets the sync flag in local output.
        /// </summary>
        byte SyncSegments { get; }

        /// <summary>
        /// Gets the palette flag in local output.
        /// </summary>
        byte UsePallet { get; }

        /// <summary>
        /// Gets or sets the range start in the output stage.
        /// </summary>
        byte Start { get; set; }

        /// <summary>
        /// Gets or sets the range length in the output stage.
        /// </summary>
        byte Length { get; set; }

        /// <summary>
        /// Gets or sets the speed setting of the output stage.
        /// </summary>
        byte Speed { get; set; }

        /// <summary>
        /// Gets or sets the direction setting of the output stage.
        /// </summary>
        byte Direction { get; set; }

        /// <summary>
        /// Gets or sets the loop count of the output in the output stage.
        /// </summary>
        byte Loop { get; set; }

        /// <summary>
        /// Gets or sets the start align settings for the layer.
        /// </summary>
        LayerEdge Edge { get; set; }

        /// <summary>
        /// Gets or sets the edge cross fade process.
        /// </summary>
        byte EdgeFade { get; set; }

        /// <summary>
        /// Gets or sets the repeat setting in the output stage.
        /// </summary>
        byte Repeat { get; set; }

        /// <summary>
        /// Gets or sets the delay before output.
        /// </summary>
        byte PreDelay { get; set; }

        /// <summary>
        /// Gets or sets the delay after output.
        /// </summary>
        byte PostDelay { get; set; }

        /// <summary>
        /// Gets or sets the effect index.
        /// </summary>
        LayerFx Fx { get; set; }

        /// <summary>
        /// Gets or sets the effect index value 0.
        /// </summary>
        byte FxParam0 { get; set; }

        /// <summary>
        /// Gets or sets the effect index value 1.
        /// </summary>
        byte FxParam1 { get; set; }

        /// <summary>
        /// Gets or sets the effect index value 2.
        /// </summary>
        byte FxParam2 { get; set; }

        /// <summary>
        /// Gets or sets the effect index value 3.
        /// </summary>
        byte FxParam3 { get; set; }

        /// <summary>
        /// Gets the minimum color count of the supported effects.
        /// </summary>
        int MinimumColorCount { get; }

        /// <summary>
        /// Gets the maximum color count of the supported effects.
        /// </summary>
        int MaximumColorCount { get; }

        /// <summary>
        /// Gets or sets the effect meta data color count.
        /// </summary>
        byte ColorCount { get; set; }

        /// <summary>
        /// Gets the ColorData from a specific index.
        /// </summary>
        /// <param name="index">The color index.</param>
        TrueColor GetColor(int index);

        /// <summary>
        /// Sets the value at a specific index.
        /// </summary>
        /// <param name="index">The color index.</param>
        /// <param name="color">The color to set.</param>
        void SetColor(int index, TrueColor color);

        /// <summary>
        /// Removes a color in the local color collection.
        /// </summary>
        void RemoveColor();

        /// <summary>
        /// Adds a color to the local color collection.
        /// </summary>
        void AddColor();

        /// <summary>
        /// Prepares the parameters to apply the current color collection.
        /// </summary>
        LayerParam[] InvalidateColorCount();

        /// <summary>
        /// Resets the color collection.
        /// </summary>
        void ResetColors();

        /// <summary>
        /// This pairs with LoadColorToColorData, which moves color the other way between the
        /// ColorData slots and the color collection.
        /// </summary>
        void LoadColorDataToColor();

        void LoadColorToColorData();

        /// <summary>
        /// There are eight fixed slots, ColorData0 to ColorData7. This interface gives no indexed
        /// access to them.
        /// </summary>
        ColorData ColorData0 { get; set; }

        ColorData ColorData1 { get; set; }

        ColorData ColorData2 { get; set; }

        ColorData ColorData3 { get; set; }

        ColorData ColorData4 { get; set; }

        ColorData ColorData5 { get; set; }

        ColorData ColorData6 { get; set; }

        ColorData ColorData7 { get; set; }

        /// <summary>
        /// Each call carries one byte per parameter, so a 16-bit value such as Speed16Bit does not
        /// fit in a single call.
        /// </summary>
        void SetValue(LayerParam param, byte value);

        byte GetValue(LayerParam param);

        void Reset();

        void ResetFxParameters();

        /// <summary>
        /// This copies into the layer passed in, so this instance is the source.
        /// </summary>
        void CloneTo(ILayer layer);

        /// <summary>
        /// This is a signed 16-bit value, so anything above 32767 wraps; for example, 0xFFFF reads
        /// back as -1.
        /// </summary>
        short Speed16Bit { get; set; }
    }
}
