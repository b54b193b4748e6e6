/*
 * Holds the settings of one layer effect as byte and short fields. Create builds an instance from
 * an IProgram by copying its layer list and narrowing its values.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
namespace JaldaLin
{
	public class LayerEffect
	{
		public List<int> Layers { get; set; }

		public byte Fade { get; set; }

		public byte Brightness { get; set; }

		public short Speed { get; set; }
		
		public byte Direction { get; set; }
		
		public byte Strobe { get; set; }
		
		public byte Aux { get; set; }
		
		public short CrossfadeTime { get; set; }
		
		public static LayerEffect Create(IProgram program)
		{
			// The layer list is copied into a new List, so later changes to it do not touch the
			// program. Speed and Strobe are set to zero, and Aux keeps its default. Brightness is
			// rescaled from percent; the other values are cast directly.
			return new LayerEffect
			{
                 Layers = new List<int>(program.Layers),
			     Fade = (byte)program.Fade,
			     Speed = 0,
			     Direction = (byte)program.Direction,
			     Strobe = 0,
			     Brightness = LayerConvert.PercentToByte(program.Brightness),
                 CrossfadeTime = (short)program.CrossfadeTime
			};
		}
	}
}
