/*
 * Builds each fixed effect group with its effects and their settings, reading display names from
 * Localization.Current so they follow the current language. Each Init method creates one
 * EffectGroup and adds its effects through AddEffect. EffectsRepository.Init calls every one of
 * these methods and stores the results under the EffectGroup name constants. Every effect id
 * appears in only one group, so a lookup by effect id can stop at the first match. Settings left
 * out of an initializer keep the values set by the Effect constructor, or the language default of
 * zero or false.
 */
namespace JaldaLin
{
    public static class EffectGroupFactory
    {
        /// <summary>
        /// Group 141 holds effects 141 and 143, so the group id repeats the id of its first effect.
        /// Both effects share Value 7, ChaserConfig 136, four colors, a background and BPMRange 3,
        /// and differ only in name and strobe settings.
        /// </summary>
        public static EffectGroup InitRandomMoverWithBg()
        {
            EffectGroup group = new EffectGroup(141, Localization.Current.effect_group_random_moving_with_bg);
            group.AddEffect(new Effect()
                {
                    EffectId = 141,
                    Value = 7,
                    Name = Localization.Current.effect_ramdom_with_background,
                    StrobePermission = 3,
                    ChaserEnabled = true,
                    ChaserConfig = 136,
                    DefaultStrobe = 0,
                    ColorsCount = 4,
                    HasBackground = true,
                    BPMRange = 3
                });
            // Compared with effect 141, StrobePermission drops from 3 to 2, DefaultStrobe is 5
            // instead of 0 and StrobeOverride is turned on.
            group.AddEffect(new Effect()
                {
                    EffectId = 143,
                    Value = 7,
                    Name = Localization.Current.effect_moving_strobe_with_background,
                    StrobePermission = 2,
                    ChaserEnabled = true,
                    ChaserConfig = 136,
                    DefaultStrobe = 5,
                    ColorsCount = 4,
                    HasBackground = true,
                    StrobeOverride = true,
                    BPMRange = 3
                });
            return group;
        }

        /// <summary>
        /// Group 121 holds effects 121 and 123, set up like the background group's pair except that
        /// HasBackground is false, SpeedMode is written out as 0 and the ChaserConfig values
        /// differ.
        /// </summary>
        public static EffectGroup InitRandomMover()
        {
            EffectGroup group = new EffectGroup(121, Localization.Current.effect_group_random_moving);
            // ChaserConfig is not set here, so effect 121 keeps the constructor's 0, while effect
            // 123 below uses 129.
            group.AddEffect(new Effect()
                {
                    EffectId = 121,
                    Value = 7,
                    Name = Localization.Current.effect_moving_random,
                    StrobePermission = 3,
                    ChaserEnabled = true,
                    DefaultStrobe = 0,
                    ColorsCount = 4,
                    HasBackground = false,
                    SpeedMode = 0,
                    BPMRange = 3
                });
            // Uses the same strobe settings as effect 143: permission 2, default strobe 5 and
            // override on.
            group.AddEffect(new Effect()
                {
                    EffectId = 123,
                    Value = 7,
                    Name = Localization.Current.effect_random_moving_strobe,
                    StrobePermission = 2,
                    ChaserEnabled = true,
                    ChaserConfig = 129,
                    DefaultStrobe = 5,
                    ColorsCount = 4,
                    HasBackground = false,
                    StrobeOverride = true,
                    SpeedMode = 0,
                    BPMRange = 3
                });
            return group;
        }

        /// <summary>
        /// Group 101 holds effects 101, 102 and 104, whose Values 0, 1 and 3 differ from their ids.
        /// All three use four colors, the chaser, no background, SpeedMode 2 and BPMRange 3.
        /// </summary>
        public static EffectGroup InitRandomFade()
        {
            EffectGroup group = new EffectGroup(101, Localization.Current.effect_group_random_simple);
            group.AddEffect(new Effect()
                {
                    EffectId = 101,
                    Value = 0,
                    Name = Localization.Current.effect_onecolor_random,
                    StrobePermission = 3,
                    ChaserEnabled = true,
                    DefaultStrobe = 0,
                    ColorsCount = 4,
                    HasBackground = false,
                    SpeedMode = 2,
                    BPMRange = 3
                });
            // Value alone does not identify an effect: 1 is also the Value of static effect 1, and
            // 7 is shared by fade effect 7 and the four random mover effects.
            group.AddEffect(new Effect()
                {
                    EffectId = 102,
                    Value = 1,
                    Name = Localization.Current.effect_twocolor_random,
                    StrobePermission = 3,
                    ChaserEnabled = true,
                    DefaultStrobe = 0,
                    ColorsCount = 4,
                    HasBackground = false,
                    SpeedMode = 2,
                    BPMRange = 3
                });
            // Apart from id, Value and name, this matches effects 101 and 102.
            group.AddEffect(new Effect()
                {
                    EffectId = 104,
                    Value = 3,
                    Name = Localization.Current.effect_fourcolor_random,
                    StrobePermission = 3,
                    ChaserEnabled = true,
                    DefaultStrobe = 0,
                    ColorsCount = 4,
                    HasBackground = false,
                    SpeedMode = 2,
                    BPMRange = 3
                });
            return group;
        }

        /// <summary>
        /// Rainbow is a single-effect group whose group id, effect id and Value are all 15. It asks
        /// for no colors, uses SpeedMode 3 and leaves the chaser off and BPMRange at 0.
        /// </summary>
        public static EffectGroup InitRainbow()
        {
            EffectGroup group = new EffectGroup(15, Localization.Current.effect_group_rainbow);
            group.AddEffect(new Effect()
                {
                    EffectId = 15,
                    Value = 15,
                    Name = Localization.Current.effect_group_rainbow,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 0,
                    HasBackground = false,
                    SpeedMode = 3
                });
            return group;
        }

        /// <summary>
        /// Fire is built like rainbow, with id and Value 16, but asks for two colors. Both effects
        /// reuse their group's localized name as their own.
        /// </summary>
        public static EffectGroup InitFire()
        {
            EffectGroup group = new EffectGroup(16, Localization.Current.effect_group_fire);
            group.AddEffect(new Effect()
                {
                    EffectId = 16,
                    Value = 16,
                    Name = Localization.Current.effect_group_fire,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 2,
                    HasBackground = false,
                    SpeedMode = 3
                });
            return group;
        }

        /// <summary>
        /// The layered-effect group uses id and Value 999 and sets nothing else. StrobePermission,
        /// ColorsCount and SpeedMode therefore stay 0, and ChaserEnabled and HasBackground stay
        /// false. Its effect name is a fixed string, while the group name comes from Localization.
        /// </summary>
        public static EffectGroup InitCustomAnimation()
        {
            EffectGroup group = new EffectGroup(999, Localization.Current.layers_layered_effects);
            group.AddEffect(new Effect()
                {
                    EffectId = 999,
                    Value = 999,
                    Name = "Layered effect 1"
                });
            return group;
        }

        /// <summary>
        /// Group 8 holds runner effects 8 to 12, added in the order 8, 9, 11, 10, 12. Each id
        /// equals its Value, the chaser is off, and SpeedMode and BPMRange stay 0.
        /// </summary>
        public static EffectGroup InitRunner()
        {
            EffectGroup group = new EffectGroup(8, Localization.Current.effect_group_runner);
            group.AddEffect(new Effect()
                {
                    EffectId = 8,
                    Value = 8,
                    Name = Localization.Current.effect_simple,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 2,
                    HasBackground = false
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 9,
                    Value = 9,
                    Name = Localization.Current.effect_double,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 2,
                    HasBackground = false
                });
            // Effect 11 asks for four colors, while effects 10 and 12 ask for three and effects 8
            // and 9 for two.
            group.AddEffect(new Effect()
                {
                    EffectId = 11,
                    Value = 11,
                    Name = Localization.Current.effect_flag,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 4,
                    HasBackground = false
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 10,
                    Value = 10,
                    Name = Localization.Current.effect_twocolors,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 3,
                    HasBackground = false
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 12,
                    Value = 12,
                    Name = Localization.Current.effect_doubleflag,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 3,
                    HasBackground = false
                });
            return group;
        }

        /// <summary>
        /// Spiral group 14 adds effect 14 with two colors before effect 13 with four, so the group
        /// id matches its first effect.
        /// </summary>
        public static EffectGroup InitSpiral()
        {
            EffectGroup group = new EffectGroup(14, Localization.Current.effect_group_spiral);
            group.AddEffect(new Effect()
                {
                    EffectId = 14,
                    Value = 14,
                    Name = Localization.Current.effect_spiral2color,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 2,
                    HasBackground = false
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 13,
                    Value = 13,
                    Name = Localization.Current.effect_spiral4color,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 4,
                    HasBackground = false
                });
            return group;
        }

        /// <summary>
        /// The fade group id is 7, which is also the id of its last effect. Effects 4 to 7 all ask
        /// for four colors, keep the chaser off and leave SpeedMode and BPMRange at 0.
        /// </summary>
        public static EffectGroup InitFade()
        {
            EffectGroup group = new EffectGroup(7, Localization.Current.effect_group_fade);
            group.AddEffect(new Effect()
                {
                    EffectId = 4,
                    Value = 4,
                    Name = Localization.Current.effect_fade1color,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 4,
                    HasBackground = false
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 5,
                    Value = 5,
                    Name = Localization.Current.effect_fade2colors,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 4,
                    HasBackground = false
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 6,
                    Value = 6,
                    Name = Localization.Current.effect_fade3colors,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 4,
                    HasBackground = false
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 7,
                    Value = 7,
                    Name = Localization.Current.effect_fade4colors,
                    StrobePermission = 3,
                    ChaserEnabled = false,
                    ColorsCount = 4,
                    HasBackground = false
                });
            return group;
        }

        /// <summary>
        /// Static group id 3 is also the id of its last effect, so group ids and effect ids share
        /// one number range and must not be mixed up. Effects 0 to 3 ask for one to four colors in
        /// step with their ids, all with SpeedMode 1 and no chaser.
        /// </summary>
        public static EffectGroup InitStatic()
        {
            var group = new EffectGroup(3, Localization.Current.effect_group_static);
            // Effect id 0 is a real key here. It is also the EffectId of the default Effect that
            // EffectsRepository.GetEffect returns for an unknown id.
            group.AddEffect(new Effect()
                {
                    EffectId = 0,
                    Value = 0,
                    Name = Localization.Current.effect_static1color, 
                    StrobePermission = 3, 
                    ChaserEnabled = false, 
                    ColorsCount = 1, 
                    HasBackground = false, 
                    SpeedMode = 1
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 1,
                    Value = 1,
                    Name = Localization.Current.effect_static2colors, 
                    StrobePermission = 3, 
                    ChaserEnabled = false, 
                    ColorsCount = 2, 
                    HasBackground = false, 
                    SpeedMode = 1
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 2,
                    Value = 2,
                    Name = Localization.Current.effect_static3colors, 
                    StrobePermission = 3, 
                    ChaserEnabled = false, 
                    ColorsCount = 3, 
                    HasBackground = false, 
                    SpeedMode = 1
                });
            group.AddEffect(new Effect()
                {
                    EffectId = 3,
                    Value = 3,
                    Name = Localization.Current.effect_static4colors, 
                    StrobePermission = 3, 
                    ChaserEnabled = false, 
                    ColorsCount = 4, 
                    HasBackground = false, 
                    SpeedMode = 1
                });
            return group;
        }
    }
}
