namespace JaldaLin
{
    /// <summary>
    /// A mutable color data object that can be applied to an ILayer object.
    /// </summary>
    public interface IColor
    {
        /// <summary>
        /// Gets or sets the id of this color object.
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Whether this color is an index color or true color. 
        /// </summary>
        int IsIndex { get; set; }

        /// <summary>
        /// The index number if this is an index color.
        /// </summary>
        int IndexNum { get; set; }

        /// <summary>
        /// The color's name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The index number of this color target.
        /// </summary>
        float IndexColor { get; set; }

        /// <summary>
        /// This property has the same name as its type. C# resolves the name ColorData to either
        /// the property or the type from context.
        /// </summary>
        ColorData ColorData { get; set; }
    }
}
