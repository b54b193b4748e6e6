/*
 * Plain holder pairing a target with its scene-link flags.
 */
namespace JaldaLin {
	public class SceneTarget
	{
		public ITarget Target;
		public bool HasSubmaster;
		public bool LinkedTile;
	}
}
