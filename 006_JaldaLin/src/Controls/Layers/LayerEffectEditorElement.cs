/*
 * Edits one layer's effect. A horizontally scrolling radio group picks the effect, and a
 * brightness slider sits beside it. The controls for the effect's parameters fill grid rows
 * FxParam0 to FxParam3 and are rebuilt on every effect change. Before switching, the outgoing
 * effect's four parameter bytes are saved under that effect, and they are restored if the user
 * returns to it. Every edit first asks OnStartLayerChange, which can cancel it, and then reports
 * each changed LayerParam through OnLayerChanged. For the color gradient effect, the speed slider
 * and direction view share state: stopping stores the speed and zeroes it, and restarting puts it
 * back.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerEffectEditorElement: LayerEditorElement
    {
        /// <summary>
        /// Snapshot of the four raw effect parameter bytes of a layer, stored per effect so that
        /// switching back to an effect restores what the user had set.
        /// </summary>
        private class LayerFxParams
        {
            public byte Param0;
            public byte Param1;
            public byte Param2;
            public byte Param3;
        }

        /// <summary>
        /// Grid row numbers for the editor's controls. Effect-specific rows run from FxParam0 (5)
        /// up to but excluding Delete (10), so rebuilding them leaves the header, selector, name,
        /// brightness and delete rows in place.
        /// </summary>
        private static class LayerEffectEditorElementIndex
        {
            public  const int Header = 0;
            public const int Warning = 1;
            public const int EffectSelector = 2;
            public const int EffectName = 3;
            public const int Brightness = 4;
            public const int FxParam0 = 5;
            public const int FxParam1 = 6;
            public const int FxParam2 = 7;
            /// <summary>
            /// Shares row 7 with FxParam2. The random color effect uses FxParam2a and FxParam2b for
            /// two switches that both edit bits of FxParam2.
            /// </summary>
            public const int FxParam2a = 7;
            public const int FxParam2b = 8;
            public const int FxParam3 = 9;
            public const int Delete = 10;
        }
        private LayerEffectRadioGroup _effect;
        private DoubleLabel _effectNameLabel;
        /// <summary>
        /// Keyed by the effect being left. It lives only as long as this editor, because Initialize
        /// creates it afresh.
        /// </summary>
        private Dictionary<LayerFx, LayerFxParams> _savedFxParams;
        
        private CustomSlider _brightnessSlider;
        private LayerControlPair<CustomSlider> _colorGradient_Speed;
        /// <summary>
        /// Speed restored when the gradient direction view leaves the stopped state.
        /// </summary>
        private double _colorGradient_PreviousSpeedValue;
        private LayerDirectionView _colorGradient_Direction;

        public LayerEffectEditorElement(int elementIndex, IEditor editor, LayerElement layerElement) : base(elementIndex, editor, layerElement, LayerEditorType.Effect)
        {
        }

        protected override void Initialize()
        {
            // Created before any handler is attached, because EffectValueChangedHandler reads and
            // writes it.
            _savedFxParams = new Dictionary<LayerFx, LayerFxParams>();

            AddHeader(LayerEffectEditorElementIndex.Header);

            _effect = new LayerEffectRadioGroup();
            
            // Horizontal scrolling lets the radio group be wider than the editor.
            var scrollView = new ScrollView
            {
                HeightRequest = App.Sizes.StandardHeight,
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = _effect
            };
            
            ElementGrid.AddElementControls(LayerEffectEditorElementIndex.EffectSelector,
                scrollView);

            _effectNameLabel = new LayerDoubleLabel();
            ElementGrid.AddElementControls(LayerEffectEditorElementIndex.EffectName, _effectNameLabel);

            //Brightness
            _brightnessSlider = AddSliderControl(LayerEffectEditorElementIndex.Brightness, Localization.Current.editor_brightness, LayerParam.Brightness, new PercentSliderValueConverter()).Control;
            _brightnessSlider.ValueChanged += BrightnessChangedHander;

            // The current effect is assigned before the handlers are attached, so this initial
            // selection cannot run EffectValueChangedHandler.
            _effect.Value = LayerElement.Layer.Fx;
            _effect.ValueChanged += EffectValueChangedHandler;
            _effect.ValueChanging += EffectValueChangingHandler;

            var button = new TextButton {Text = Localization.Current.layers_delete_this_layer};
            button.TextColor = Color.Silver;
            button.FontAttributes = FontAttributes.Bold;
            button.HorizontalOptions = LayoutOptions.FillAndExpand;
            button.HeightRequest = App.Sizes.StandardHeight;
            button.Clicked += DeleteButtonHandler;
            ElementGrid.AddElementControls(LayerEffectEditorElementIndex.Delete, button);
            
            // Builds the controls for the layer's current effect, with isInitialization passed
            // through to the color update.
            UpdateControlsForEffect(LayerElement.Layer.Fx, true);
        }

        private async void DeleteButtonHandler(object sender, System.EventArgs e)
        {
            // A layer that is the program's only one, or the last highlighted one, is not deleted;
            // a popup explains why instead.
            if (Editor.Program.Layers.Count == 1 || Editor.IsLastHighlightedLayer(LayerElement.Layer))
            {
                new MessagePopup {Message = Localization.Current.layers_last_active_layer_delete_alert}.Show(App.CurrentPage);
                return;
            }

            if (Editor.Program.Layers.Count > 1)
            {
                // If the user declines the confirmation, the layer stays.
                var result = await App.CurrentPage.DisplayConfirmationAlert(Localization.Current.layers_delete_layer, Localization.Current.general_confirmation);
                if (!result)
                {
                    return;
                }
            }
            
            // The layer's open editor is hidden before the layer is removed from the editor.
            LayerElement.Hide();
            Editor.RemoveLayer(LayerElement);
        }

        private void BrightnessChangedHander(object sender, double e)
        {
            OnLayerChanged(LayerParam.Brightness);
        }

        private void EffectValueChangingHandler(object sender, ValueChangingEventArgs e)
        {
            // Returning false from OnStartLayerChange cancels the selection, so the old effect
            // stays selected.
            e.Cancel = !OnStartLayerChange();
        }

        private void EffectValueChangedHandler(object sender, ValueChangedEventArgs<LayerFx> e)
        {
            // An old value of -1 means no effect was selected, so there is nothing to save.
            if (e.OldValue != (LayerFx) (-1))
            {
                // Overwrites any earlier snapshot for the effect being left.
                _savedFxParams[e.OldValue] = new LayerFxParams
                {
                    Param0 = LayerElement.Layer.FxParam0,
                    Param1 = LayerElement.Layer.FxParam1,
                    Param2 = LayerElement.Layer.FxParam2,
                    Param3 = LayerElement.Layer.FxParam3
                };
            }
            {
                LayerElement.Layer.Fx = e.NewValue;
                OnLayerChanged(LayerParam.Fx);

                // Example: going from Chaser to Fire saves Chaser's bytes and resets Fire's. Going
                // back to Chaser then restores the bytes saved at the first switch.
                if (_savedFxParams.TryGetValue(e.NewValue, out var layerFxParams))
                {
                    LayerElement.Layer.FxParam0 = layerFxParams.Param0;
                    LayerElement.Layer.FxParam1 = layerFxParams.Param1;
                    LayerElement.Layer.FxParam2 = layerFxParams.Param2;
                    LayerElement.Layer.FxParam3 = layerFxParams.Param3;
                }
                else
                {
                    LayerElement.Layer.ResetFxParameters();
                }
                
                var layerParams = new List<LayerParam>
                {
                    LayerParam.Fx,
                    LayerParam.FxParam0,
                    LayerParam.FxParam1,
                    LayerParam.FxParam2,
                    LayerParam.FxParam3
                };
                

                // The LayerParams returned here are notified together with the effect parameters.
                var colorParams = LayerElement.Layer.InvalidateColorCount();
                layerParams.AddRange(colorParams);

                foreach (var layerParam in layerParams)
                {
                    OnLayerChanged(layerParam);
                }
            }

            // Rebuilds the parameter rows to match the new effect.
            UpdateControlsForEffect(e.NewValue);
        }

        private void UpdateControlsForEffect(LayerFx layerFx, bool isInitialization = false)
        {
            var name = layerFx.GetName();
            // An effect without a name shows an empty label.
            _effectNameLabel.Text = name ?? "";

            // Clears rows 5 to 9 before the new effect adds its own rows.
            RemoveEffectControls(LayerEffectEditorElementIndex.FxParam0, LayerEffectEditorElementIndex.Delete);

            // Strobe adds no rows but still refreshes colors and height. An unlisted effect
            // returns early, leaving the parameter rows empty and skipping the color and height
            // refresh.
            switch (layerFx)
            {
                case LayerFx.Chaser:
                    CreateControlsForChaser_0();
                    break;
                case LayerFx.Police:
                    CreateControlsForPolice_1();
                    break;
                case LayerFx.Fluorescent:
                    CreateControlsForFluorescent_2();
                    break;
                case LayerFx.Paparazzi:
                    CreateControlsForPaparazzi_3();
                    break;
                case LayerFx.Welding:
                    CreateControlsForWelding_4();
                    break;
                case LayerFx.Fire:
                    CreateControlsForFire_5();
                    break;
                case LayerFx.Random:
                    CreateControlsForRandomColor_6();
                    break;
                case LayerFx.Fireworks:
                    CreateControlsForFireworks_7();
                    break;
                case LayerFx.Tv:
                    CreateForTV_8();
                    break;
                case LayerFx.ColorGradient:
                    CreateControlsForColorGradient_9();
                    break;
                case LayerFx.Strobe:
                    break;
                default:
                    return;
            }

            // Colors are refreshed after the rows are rebuilt, and the editor height is then
            // recalculated for the new row count.
            LayerElement.UpdateColorsFromLayer(isInitialization);
            LayerElement.UpdateColorSelector();
            InvalidateEditorHeight();
        }

        private void CreateControlsForChaser_0()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new SpeedSliderValueConverter());
            AddSliderControl(LayerEffectEditorElementIndex.FxParam1, Localization.Current.layers_fade, LayerParam.FxParam1, new PercentSliderValueConverter());
        }
        
        private void CreateControlsForPolice_1()
        {
            // Police binds speed directly, but the pattern and phase rows are wired by hand
            // because phase depends on the pattern.
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter());

            const int initialRow = LayerEffectEditorElementIndex.FxParam1;
            var patternNameLabel = new LayerDoubleLabel(Localization.Current.layers_pattern);
            var patternSelector =
                new LayerPoliceEffectPatternComboBox
                {
                    Value = (LayerPoliceEffectPattern)LayerElement.Layer.FxParam1
                };

            ElementGrid.AddElementControls(initialRow, patternNameLabel, patternSelector);

            var phase = AddSliderControl(LayerEffectEditorElementIndex.FxParam2, Localization.Current.layers_phase,
                LayerParam.FxParam2,
                new PercentSliderValueConverter());

            // Phase is editable only for pattern values of 25 or more. Example: 10 disables it, 30
            // enables it.
            phase.IsEnabled = LayerElement.Layer.FxParam1 >= 25;

            patternSelector.ValueChanging += (sender, e) =>
            {
                e.Cancel = !OnStartLayerChange();
            };
            
            // On a pattern change, FxParam2 is set first: it is written as 0 when phase is
            // disabled, or copied from the phase slider's value cast to byte. Then FxParam1 takes
            // the pattern, and both are notified.
            patternSelector.ValueChanged += () =>
            {
                if ((byte)patternSelector.Value >= 25)
                {
                    phase.IsEnabled = true;
                    LayerElement.Layer.FxParam2 = (byte)(phase.Control.Value);
                }
                else
                {
                    phase.IsEnabled = false;
                    LayerElement.Layer.FxParam2 = 0;
                }

                LayerElement.Layer.FxParam1 = (byte)patternSelector.Value;
                OnLayerChanged(LayerParam.FxParam1);
                OnLayerChanged(LayerParam.FxParam2);
            };
        }

        private void CreateControlsForFluorescent_2()
        {
            // Fluorescent leaves row FxParam2 empty. Startup uses a time converter over 0 to 1000,
            // and a flicker value of zero shows the "never" text.
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.layers_startup, LayerParam.FxParam0, new TimeSliderValueConverter(0, 1000));
            AddSliderControl(LayerEffectEditorElementIndex.FxParam1, Localization.Current.layers_flicker, LayerParam.FxParam1, new PercentSliderValueConverter {ZeroReplacement = Localization.Current.layers_never});
            AddBoolControl(LayerEffectEditorElementIndex.FxParam3, Localization.Current.layers_sync, LayerParam.FxParam3);
        }

        private void CreateControlsForPaparazzi_3()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter { ZeroReplacement = Localization.Current.general_speed_stop });
            // Photographer count is limited to 1 to 32 and stored in FxParam2.
            AddNumericControl(LayerEffectEditorElementIndex.FxParam2, Localization.Current.layers_photographer_count, LayerParam.FxParam2, 1, 32);

        }

        private void CreateControlsForWelding_4()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter { ZeroReplacement = Localization.Current.general_speed_stop });
        }

        private void CreateControlsForFire_5()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter());
        }

        private void CreateControlsForRandomColor_6()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter());
            AddSliderControl(LayerEffectEditorElementIndex.FxParam1, Localization.Current.layers_crossfade_speed, LayerParam.FxParam1, new PercentSliderValueConverter());

            // These two switches are created without a LayerParam, so they are not bound directly.
            // Their handlers below write FxParam2 themselves, sync segments through bit 0 and use
            // pallet through bit 2.
            var syncSegments = AddBoolControl(LayerEffectEditorElementIndex.FxParam2a, Localization.Current.layers_sync_segments);
            
            var usePallet = AddBoolControl(LayerEffectEditorElementIndex.FxParam2b, Localization.Current.layers_use_pallet);
            
            // The initial values come from the layer's SyncSegments and UsePallet properties. They
            // are set before any handler is attached, so no change fires.
            syncSegments.Control.Value = LayerElement.Layer.SyncSegments;
            usePallet.Control.Value = LayerElement.Layer.UsePallet;

            syncSegments.Control.ValueChanging += (sender, e) =>
            {
                e.Cancel = !OnStartLayerChange();
            };
            
            syncSegments.Control.ValueChanged += (sender, e) =>
            {
                // A change to the same value is ignored, so the bit is not toggled when nothing
                // changed.
                if(e.NewValue == e.OldValue)
                    return;
                var param = BitUtils.ToggleBit(LayerElement.Layer.FxParam2, 0);
                ChangeLayer(LayerParam.FxParam2, param);
            };
            
            usePallet.Control.ValueChanging += (sender, e) =>
            {
                e.Cancel = !OnStartLayerChange();
            };
            
            usePallet.Control.ValueChanged += (sender, e) =>
            {
                if(e.NewValue == e.OldValue)
                    return;
                var param = BitUtils.ToggleBit(LayerElement.Layer.FxParam2, 2);
                ChangeLayer(LayerParam.FxParam2, param);
            };
            
            // Segment count is limited to 1 to 8 and stored in FxParam3.
            AddNumericControl(LayerEffectEditorElementIndex.FxParam3, Localization.Current.layers_segment_count, LayerParam.FxParam3, 1, 8);
        }

        private void CreateControlsForFireworks_7()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter());
            // Burn duration uses a time converter over 0 to 255, the full byte range.
            AddSliderControl(LayerEffectEditorElementIndex.FxParam1, Localization.Current.layers_burn_duration, LayerParam.FxParam1, new TimeSliderValueConverter(0, 255));
            AddBoolControl(LayerEffectEditorElementIndex.FxParam2, Localization.Current.layers_user_colors, LayerParam.FxParam2);
            AddNumericControl(LayerEffectEditorElementIndex.FxParam3, Localization.Current.layers_segment_count, LayerParam.FxParam3, 1, 8);
        }

        private void CreateForTV_8()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter());
            // TV leaves row FxParam1 empty; color change speed is stored in FxParam2.
            AddSliderControl(LayerEffectEditorElementIndex.FxParam2, Localization.Current.layers_color_change_speed, LayerParam.FxParam2, new PercentSliderValueConverter());
        }

        private void CreateControlsForColorGradient_9()
        {
            // Kept in a field because the direction handlers change the slider's value and enabled
            // state.
            _colorGradient_Speed =
                AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter { ZeroReplacement = Localization.Current.general_speed_stop });

            var directionLabel = new LayerDoubleLabel();
            // A stored speed of 0 shows the direction view as stopped; FxParam1 holds the
            // direction.
            _colorGradient_Direction = new LayerDirectionView(false)
            {
                IsStopped = LayerElement.Layer.FxParam0 == 0,
                Value = LayerElement.Layer.FxParam1
            };

            _colorGradient_Direction.ValueChanging += ColorGradientDirectionValueChangingHandler;
            _colorGradient_Direction.ValueChanged += ColorGradientDirectionValueChangedHandler;
            ElementGrid.AddElementControls(LayerEffectEditorElementIndex.FxParam1, directionLabel, _colorGradient_Direction);
            _colorGradient_Speed.Control.IsEnabled = !_colorGradient_Direction.IsStopped;
            // Example: a stored speed of 0 gives 255, so restarting runs at full speed. A stored
            // speed of 120 keeps 120.
            _colorGradient_PreviousSpeedValue = LayerElement.Layer.FxParam0 == 0 ? 255 : LayerElement.Layer.FxParam0;
        }

        private void ColorGradientDirectionValueChangingHandler(object sender, ValueChangingEventArgs e)
        {
            e.Cancel = !OnStartLayerChange();
        }

        /// <summary>
        /// wasStopped tells whether the view was stopped before this change, which separates a
        /// restart from a plain direction change.
        /// </summary>
        private void ColorGradientDirectionValueChangedHandler(bool wasStopped)
        {
            if (_colorGradient_Direction.IsStopped)
            {
                // The current slider value is saved before it is zeroed, so a later restart can
                // restore it.
                _colorGradient_PreviousSpeedValue = _colorGradient_Speed.Control.Value;
                _colorGradient_Speed.Control.IsEnabled = false;
                _colorGradient_Speed.Control.Value = 0;
                _colorGradient_Speed.UpdateLabel();
                LayerElement.Layer.FxParam0 = 0;
                OnLayerChanged(LayerParam.FxParam0);
            }
            else
            {
                // A restart restores both speed and direction, since the direction may have been
                // chosen while stopped.
                if (wasStopped)
                {
                    _colorGradient_Speed.Control.IsEnabled = true;
                    _colorGradient_Speed.Control.Value = _colorGradient_PreviousSpeedValue;
                    _colorGradient_Speed.UpdateLabel();
                    LayerElement.Layer.FxParam0 = (byte)_colorGradient_PreviousSpeedValue;
                    
                    LayerElement.Layer.FxParam1 = _colorGradient_Direction.Value;
                    
                    OnLayerChanged(LayerParam.FxParam0);
                    OnLayerChanged(LayerParam.FxParam1);
                }
                else
                {
                    // Only the direction changed; speed is left as it is.
                    LayerElement.Layer.FxParam1 = _colorGradient_Direction.Value;
                    OnLayerChanged(LayerParam.FxParam1);
                }
            }
        }

        protected override void RemoveControls()
        {
            // The grid is removed from the editor and its reference dropped before the base
            // cleanup runs.
            Editor.RemoveElementControls(ElementGrid);
            ElementGrid = null;
            base.RemoveControls();
        }

        private void RemoveEffectControls(int from, int to)
        {
            // Picks children in rows from up to but excluding to. Example: (5, 10) removes rows 5
            // to 9.
            var effectControls = ElementGrid.Children.Where(c =>
            {
                var index = Grid.GetRow(c);
                return index >= from && index < to;
            });

            // ToArray evaluates the lazy Where before removal, so Children is not modified while
            // being enumerated.
            ElementGrid.RemoveElementControls(effectControls.ToArray());
        }
    }
}
