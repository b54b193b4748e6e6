/*
 * Int row indices for editor elements, rising from ProgramName at 0 to MaxIndex at 100, with
 * unnamed gaps between some groups.
 */
namespace JaldaLin
{
	public static class EditorElementIndex
	{
		public const int ProgramName                            = 0;
		public const int EffectGroup                            = 1;
		public const int EffectName                             = 2;
		public const int Effect                                 = 3;
		public const int EffectEditor                           = 4;
		
		/// <summary>
		/// Layers is 5 and AddLayers is 29, leaving indices 6-28 unnamed in between.
		/// </summary>
		public const int Layers                                 = 5;

		public const int AddLayers                              = 29;
		public const int LayersDebugElement                     = 30;

		public const int LayersSeparatorElement                 = 31;

		public const int ColorChangerSeparator					= 32;

		public const int Emphasis                               = 33;

		public const int Softness                               = 34;

		public const int Autobpm                                = 35;

		public const int MoveSeparator                          = 36;

		public const int FadeIn                                 = 37;
		public const int FadeInSpeed                            = 38;
		public const int Speed                                  = 39;

    /// <summary>
    /// Index 40 has no name, and neither does 43 between Strobe and Brightness.
    /// </summary>
    public const int CrossfadeIn                            = 41;

		public const int Strobe                                 = 42;

		public const int Brightness                             = 44;

		public const int Flash                                  = 45;

		/// <summary>
		/// MaxIndex (100) lies well above the highest named index, Flash at 45.
		/// </summary>
		public const int MaxIndex                               = 100;
	}
}
