/*
 * Combo box of the layer's police effect patterns, each keyed by its enum value with a numbered
 * display label; the AutomationId gives UI automation a fixed handle on it.
 */
using System.Collections.Generic;
using Selmerel.UI.Forms;

namespace JaldaLin
{
    public class LayerPoliceEffectPatternComboBox : TextComboBox<LayerPoliceEffectPattern>
    {
        public LayerPoliceEffectPatternComboBox()
        {
            AutomationId = "layer_police_effect_pattern";

            // Each pattern may appear only once, since a duplicate key makes this dictionary
            // initializer throw. The first entry is keyed on -1 cast to the enum and is shown as
            // dashes. The label numbers jump from 17 to 21.
            Data = new Dictionary<LayerPoliceEffectPattern, string>
            {
                {(LayerPoliceEffectPattern)(-1), "- - -"},
                {LayerPoliceEffectPattern.Quint_RL_RL, "1: Quint RL-RL"},
                {LayerPoliceEffectPattern.Quint_RL_LR, "2: Quint RL-LR"},
                {LayerPoliceEffectPattern.Quint_P1_P1, "3: P1-P1"},
                {LayerPoliceEffectPattern.Quint_P1_P2, "4: P1-P2"},
                {LayerPoliceEffectPattern.Single_RL_RL, "5: Single RL-RL"},
                {LayerPoliceEffectPattern.Single_RL_LR, "6: Single RL-LR"},
                {LayerPoliceEffectPattern.Single_P1_P1, "7: Single P1-P1"},
                {LayerPoliceEffectPattern.Single_P1_P2, "8: Single P1-P2"},
                {LayerPoliceEffectPattern.Double_RL_RL, "9: Double RL-RL"},
                {LayerPoliceEffectPattern.Double_RL_LR, "10: Double RL-LR"},
                {LayerPoliceEffectPattern.Double_P1_P1, "11: Double P1-P1"},
                {LayerPoliceEffectPattern.Double_P1_P2, "12: Double P1-P2"},
                {LayerPoliceEffectPattern.Quad_RL_RL, "13: Quad RL-RL"},
                {LayerPoliceEffectPattern.Quad_RL_LR, "14: Quad RL-LR"},
                {LayerPoliceEffectPattern.Quad_P1_P1, "15: Quad P1-P1"},
                {LayerPoliceEffectPattern.Quad_P1_P2, "16: Quad P1-P2"},
                {LayerPoliceEffectPattern.Cycle_All, "17: Cycle All"},
                {LayerPoliceEffectPattern.EU_1_Flash, "21: EU 1 Flash"},
                {LayerPoliceEffectPattern.EU_2_Flashes, "22: EU 2 Flashes"},
                {LayerPoliceEffectPattern.EU_3_Flashes, "23: EU 3 Flashes"},
                {LayerPoliceEffectPattern.EU_4_Flashes, "24: EU 4 Flashes"},
                {LayerPoliceEffectPattern.EU_1_Flash_Alt, "25: EU 1 Flash Alternating"},
                {LayerPoliceEffectPattern.EU_2_Flashes_Alt, "26: EU 2 Flashes Alternating"},
                {LayerPoliceEffectPattern.EU_3_Flashes_Alt, "27: EU 3 Flashes Alternating"},
                {LayerPoliceEffectPattern.EU_4_Flashes_Alt, "28: EU 4 Flashes Alternating"},
            };
        }
    }
}
