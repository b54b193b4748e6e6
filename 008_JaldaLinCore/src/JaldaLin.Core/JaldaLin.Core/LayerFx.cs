/*
 * Gives each LayerFx value a display name taken from Localization.Current, so the text follows the
 * active localization.
 */
namespace JaldaLin
{
    public static class LayerFxExtension
    {
        public static string GetName(this LayerFx fx)
		{
			switch (fx)
			{
			    case LayerFx.Chaser:
			        return Localization.Current.layers_fx_chaser;
				case LayerFx.Fire:
					return Localization.Current.layers_fx_fire;
				case LayerFx.Fireworks:
					return Localization.Current.layers_fx_fireworks;
			    case LayerFx.Fluorescent:
			        return Localization.Current.layers_fx_fluorescent;
			    case LayerFx.Gradient:
			        return Localization.Current.layers_fx_gradient;
			    case LayerFx.Paparazzi:
			        return Localization.Current.layers_fx_paparazzi;
			    case LayerFx.Police:
			        return Localization.Current.layers_fx_police;
				case LayerFx.RandomColor:
					return Localization.Current.layers_fx_random_color;
                case LayerFx.TV:
					return Localization.Current.layers_fx_tv;
				case LayerFx.Welding:
					return Localization.Current.layers_fx_welding;
			    case LayerFx.Zebra:
			        return Localization.Current.layers_fx_zebra;
				// None has no display name and yields an empty string.
				case LayerFx.None:
					return string.Empty;
			}
			// Any value without a case falls back to ToString(), which gives the member name, or
			// the number for an undefined value.
			return fx.ToString();
		}
    }
}
