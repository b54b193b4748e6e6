/*
 * Groups effects under one id and name, keyed by effect id. The string constants are the keys
 * EffectsRepository uses to register each group.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public class EffectGroup
    {
        public const string STATIC = "Static";
        public const string FADE = "Fade";
        public const string SPIRAL = "Spiral";
        public const string RUNNER = "Runner";
        public const string FIRE = "Fire";
        public const string LAYERED_EFFECTS = "Layered Effects";
        public const string RAINBOW = "Rainbow";
        public const string RANDOM_FADE = "Random fade";
        public const string RANDOM_MOVER = "Random mover";
        public const string RANDOM_MOVER_WITH_BG = "Random mover with background";

        public int EffectId;
        public string Name;
        private readonly Dictionary<int, Effect> _effects;

        public EffectGroup(int effectId, string name)
        {
            EffectId = effectId;
            Name = name;
            _effects = new Dictionary<int, Effect>();
        }

        public void AddEffect(Effect effect)
        {
            // Adding an effect whose id is already present replaces the earlier one instead of
            // throwing.
            _effects[effect.EffectId] = effect;
        }

        public Effect GetEffect(int effectId)
        {
            // Returns null for an unknown id, where the dictionary indexer would throw
            // KeyNotFoundException.
            if (!Contains(effectId)) return null;
            return _effects[effectId];
        }

        public IEnumerable<Effect> Effects
        {
            // Exposes the live value collection, so effects added later through AddEffect show up
            // in it.
            get { return _effects.Values; }
        }

        public bool Contains(int effectId)
        {
            return _effects.ContainsKey(effectId);
        }
    }
}
