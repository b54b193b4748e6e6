/*
 * Keeps every effect group in one static dictionary keyed by group name and answers lookups by
 * effect id across all groups. Init must run before any other member, because the dictionary is
 * null until then. Calling Init again rebuilds every group and reads the current Localization
 * strings afresh.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public static class EffectsRepository
    {
        static EffectsRepository()
        {
        }

        private static Dictionary<string, EffectGroup> _repo;

        public static void Init()
        {
            _repo = new Dictionary<string, EffectGroup>();

            _repo[EffectGroup.STATIC] = EffectGroupFactory.InitStatic();
            _repo[EffectGroup.FADE] = EffectGroupFactory.InitFade();
            _repo[EffectGroup.SPIRAL] = EffectGroupFactory.InitSpiral();
            _repo[EffectGroup.RUNNER] = EffectGroupFactory.InitRunner();
            _repo[EffectGroup.FIRE] = EffectGroupFactory.InitFire();
            _repo[EffectGroup.RAINBOW] = EffectGroupFactory.InitRainbow();
            _repo[EffectGroup.LAYERED_EFFECTS] = EffectGroupFactory.InitCustomAnimation();
            _repo[EffectGroup.RANDOM_FADE] = EffectGroupFactory.InitRandomFade();
            _repo[EffectGroup.RANDOM_MOVER] = EffectGroupFactory.InitRandomMover();
            _repo[EffectGroup.RANDOM_MOVER_WITH_BG] = EffectGroupFactory.InitRandomMoverWithBg();
        }

        /// <summary>
        /// Searches each group and returns the first match. For an unknown id it returns a new
        /// Effect with default settings and EffectId 0 rather than null.
        /// </summary>
        public static Effect GetEffect(int effectId)
        {
            Effect result = new Effect();

            foreach (EffectGroup group in _repo.Values)
            {
                Effect effect= group.GetEffect(effectId);
                if (effect != null)
                {
                    result = effect;
                    break;
                }
            }

            return result;
        }

        public static IEnumerable<EffectGroup> GetGroups() { return _repo.Values; }

        /// <summary>
        /// Unlike GetEffect, an unknown id returns null here.
        /// </summary>
        public static EffectGroup GetGroup(int effectId)
        {
            foreach (EffectGroup group in _repo.Values)
            {
                if (group.Contains(effectId)) return group;
            }

            return null;
        }
    }
}
