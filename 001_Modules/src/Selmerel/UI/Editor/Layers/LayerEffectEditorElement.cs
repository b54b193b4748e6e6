/*
 * Builds and runs the effect editor panel for one layer. The panel holds an effect selector, a
 * name label, a brightness slider, a block of per-effect parameter controls and a delete button,
 * each placed in an ElementGrid row given by the index constants at the bottom. Choosing an effect
 * writes it to LayerElement.Layer and stores the outgoing effect's four parameter bytes in
 * _savedFxParams. It then restores or resets the new effect's bytes, reports each changed
 * parameter through OnLayerChanged, and rebuilds the parameter rows for the new effect. Each edit
 * control first asks OnStartLayerChange and cancels its change when that returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerEffectEditorElement : LayerEditorElement
    {
        private LayerEffectRadioGroup _effect;
        private DoubleLabel _effectNameLabel;
        /// <summary>
        /// Snapshot of FxParam0..3 per effect, kept for this editor's lifetime so that switching
        /// away from an effect and back restores its settings instead of defaults. For example,
        /// Chaser at 10/20/0/0, then Fire, then Chaser again gives 10/20/0/0.
        /// </summary>
        private Dictionary<LayerFx, LayerFxParams> _savedFxParams;
        private CustomSlider _brightnessSlider;
        
        public LayerEffectEditorElement(int elementIndex, IEditor editor, LayerElement layerElement) : base(elementIndex, editor, layerElement, LayerEditorType.Effect)
        {
        }

        /// <summary>
        /// Rows are added in index order, and the effect-specific rows are built last by
        /// UpdateControlsForEffect with isInitialization set to true.
        /// </summary>
        protected override void Initialize()
        {
            _savedFxParams = new Dictionary<LayerFx, LayerFxParams>();
            
            AddHeader(LayerEffectEditorElementIndex.Header);
            
            _effect = new LayerEffectRadioGroup();
            ElementGrid.AddElementControls(LayerEffectEditorElementIndex.EffectSelector, new ScrollView
            {
                HeightRequest = SelmerelSizes.StandardHeight,
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = _effect
            });
            
            _effectNameLabel = new LayerDoubleLabel("");
            ElementGrid.AddElementControls(LayerEffectEditorElementIndex.EffectName, _effectNameLabel);
            
            _brightnessSlider = AddSliderControl(LayerEffectEditorElementIndex.Brightness, Localization.Current.editor_brightness, LayerParam.Brightness, new PercentSliderValueConverter(0)).Control;
            _brightnessSlider.ValueChanged += BrightnessChangedHander;
            
            // Set effect value because it can be already selected because of opening to edit already selected layer
            _effect.Value = LayerElement.Layer.Fx;
            
            // The handlers are attached only after the initial Value assignment above, so loading
            // the current effect does not save, reset or report any parameters.
            _effect.ValueChanged += EffectValueChangedHandler;
            _effect.ValueChanging += EffectValueChangingHandler;
            
            // DELETE (final control)
            var deleteButton = new TextButton
            {
                Text = Localization.Current.layers_delete_this_layer,
                TextColor = Color.Silver,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = SelmerelSizes.StandardHeight
            };
            
            deleteButton.Clicked += DeleteButtonHandler;
            
            // Delete sits in row 10, the upper bound that RemoveEffectControls excludes, so
            // rebuilding the effect rows leaves this button in place.
            ElementGrid.AddElementControls(LayerEffectEditorElementIndex.Delete, deleteButton);
            
            // INIT
            UpdateControlsForEffect(LayerElement.Layer.Fx, true);
        }

        /// <summary>
        /// Refuses with an alert when this is the program's only layer or the last highlighted one.
        /// Otherwise, with more than one layer, it asks for confirmation before hiding the layer's
        /// editor bar and removing the layer from the editor.
        /// </summary>
        private async void DeleteButtonHandler(object sender, EventArgs e)
        {
            if (Editor.Program.Layers.Count == 1 || Editor.IsLastHighlightedLayer(LayerElement.Layer))
            {
                await SelmerelNavigation.Current.DisplayAlert(Localization.Current.layers_last_active_layer_delete_alert);
                return;
            }

            if (Editor.Program.Layers.Count > 1)
            {
                if (!await SelmerelNavigation.Current.CreateAlert().SetTitle(Localization.Current.layers_delete_layer).SetMessage(Localization.Current.general_confirmation)
                    .DisplayConfirmation())
                {
                    return;
                }
            }

            // Hide is not awaited, so its delayed scroll and editor-bar teardown continue while
            // RemoveLayer runs.
            LayerElement.Hide();
            Editor.RemoveLayer(LayerElement);
        }

        private void BrightnessChangedHander(object sender, double e)
        {
            OnLayerChanged(LayerParam.Brightness);
        }

        /// <summary>
        /// Cancelling here keeps the selector on the old effect when the editor does not let a
        /// layer change start.
        /// </summary>
        private void EffectValueChangingHandler(object sender, ValueChangingEventArgs e)
        {
            e.Cancel = !OnStartLayerChange();
        }

        /// <summary>
        /// Order matters here. First the old effect's bytes are saved, then the new effect is
        /// written, then its bytes are restored or reset, then every affected parameter is
        /// reported, and only then are the controls rebuilt.
        /// </summary>
        private void EffectValueChangedHandler(object sender, ValueChangedEventArgsT<LayerFx> e)
        {
            // Skip init
            if (e.OldValue != LayerFx.None)
            {
                _savedFxParams[e.OldValue] = new LayerFxParams()
                {
                    Param0 = LayerElement.Layer.FxParam0, Param1 = LayerElement.Layer.FxParam1,
                    Param2 = LayerElement.Layer.FxParam2, Param3 = LayerElement.Layer.FxParam3
                };
            }
            {
                LayerElement.Layer.Fx = e.NewValue;
                OnLayerChanged(LayerParam.Fx);

                // A stored snapshot takes precedence; an effect not yet visited in this editor
                // gets ResetFxParameters.
                if (_savedFxParams.TryGetValue(e.NewValue, out var savedFxParams))
                {
                    LayerElement.Layer.FxParam0 = savedFxParams.Param0;
                    LayerElement.Layer.FxParam1 = savedFxParams.Param1;
                    LayerElement.Layer.FxParam2 = savedFxParams.Param2;
                    LayerElement.Layer.FxParam3 = savedFxParams.Param3;
                }
                else
                {
                    LayerElement.Layer.ResetFxParameters();
                }

                // Fx and all four parameter slots are reported because any of them can differ
                // after a restore or reset; InvalidateColorCount adds whatever further params it
                // returns.
                var changedLayerParams = new List<LayerParam> { LayerParam.Fx, LayerParam.FxParam0, LayerParam.FxParam1, LayerParam.FxParam2, LayerParam.FxParam3 };
                
                changedLayerParams.AddRange(LayerElement.Layer.InvalidateColorCount());

                foreach (var layerParam in changedLayerParams)
                {
                    OnLayerChanged(layerParam);
                }
            }

            // Controls are rebuilt after the layer holds the new bytes, so controls that read the
            // layer, such as the Police pattern selector and the gradient direction view, see the
            // current values.
            UpdateControlsForEffect(e.NewValue);
        }

        /// <summary>
        /// Clears rows FxParam0 (5) up to but not including Delete (10), then adds the controls for
        /// layerFx. A value matching no case returns right after clearing, skipping the colour
        /// refresh and height invalidation. ColorGradient + 1 builds no controls but still
        /// refreshes colours and height.
        /// </summary>
        private void UpdateControlsForEffect(LayerFx layerFx, bool isInitialization = false)
        {
            var name = layerFx.GetName();
            // A null name from GetName shows as an empty title.
            _effectNameLabel.Title = name ?? "";

            RemoveEffectControls(LayerEffectEditorElementIndex.FxParam0, LayerEffectEditorElementIndex.Delete);
            
            switch (layerFx)
            {
                case LayerFx.Chaser: CreateControlsForChaser_0(); break;
                case LayerFx.Police: CreateControlsForPolice_1(); break;
                case LayerFx.Fluorescent: CreateControlsForFluorescent_2(); break;
                case LayerFx.Paparazzi: CreateControlsForPaparazzi_3(); break;
                case LayerFx.Welding: CreateControlsForWelding_4(); break;
                case LayerFx.Fire: CreateControlsForFire_5(); break;
                case LayerFx.RandomColor: CreateControlsForRandomColor_6(); break;
                case LayerFx.Fireworks: CreateControlsForFireworks_7(); break;
                case LayerFx.TV: CreateForTV_8(); break;
                case LayerFx.ColorGradient: CreateControlsForColorGradient_9(); break;
                case LayerFx.ColorGradient + 1: break;
                default: return;
            }
            
            LayerElement.UpdateColorsFromLayer(isInitialization);
            LayerElement.UpdateColorSelector();

            InvalidateEditorHeight();
        }

        private void CreateControlsForChaser_0()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new SpeedSliderValueConverter());
            AddSliderControl(LayerEffectEditorElementIndex.FxParam1, Localization.Current.layers_fade, LayerParam.FxParam1, new PercentSliderValueConverter(0));
        }
        
        private void CreateControlsForPolice_1()
        {
            // The Police effect uses FxParam1 as a pattern value chosen from a combo box rather
            // than a slider.
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter(0));

            var patternLabel = new LayerDoubleLabel(Localization.Current.layers_pattern);
            var patternSelector = new LayerPoliceEffectPatternComboBox { Value = (LayerPoliceEffectPattern)LayerElement.Layer.FxParam1 };
            ElementGrid.AddElementControls(LayerEffectEditorElementIndex.FxParam1, patternLabel, patternSelector);

            var phase = AddSliderControl(LayerEffectEditorElementIndex.FxParam2, Localization.Current.layers_phase, LayerParam.FxParam2, new PercentSliderValueConverter(0));

            // The phase row is enabled only when the stored pattern value is 25 or higher.
            phase.IsEnabled = LayerElement.Layer.FxParam1 >= 25;
            
            patternSelector.ValueChanging += (sender, e) =>
            {
                e.Cancel = !OnStartLayerChange();
            };
            patternSelector.ValueChanged += () =>
            {
                // A pattern of 25 or above copies the phase slider's value back into FxParam2; a
                // lower one forces FxParam2 to 0. For example, pattern 30 with the slider at 40
                // gives FxParam2 = 40, and pattern 3 gives 0.
                if ((byte) patternSelector.Value >= 25)
                {
                    phase.IsEnabled = true;
                    LayerElement.Layer.FxParam2 = (byte) phase.Control.Value;
                }
                else
                {
                    phase.IsEnabled = false;
                    LayerElement.Layer.FxParam2 = 0;
                }

                // Both FxParam1 and FxParam2 are reported because the phase rule changes FxParam2
                // along with the pattern.
                LayerElement.Layer.FxParam1 = (byte) patternSelector.Value;
                OnLayerChanged(LayerParam.FxParam1);
                OnLayerChanged(LayerParam.FxParam2);
            };
        }
        
        private void CreateControlsForFluorescent_2()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.layers_startup, LayerParam.FxParam0, new TimeSliderValueConverter(0, 1000));
            AddSliderControl(LayerEffectEditorElementIndex.FxParam1, Localization.Current.layers_flicker, LayerParam.FxParam1, new PercentSliderValueConverter(0){ZeroReplacement = Localization.Current.layers_never});
            // FxParam2 gets no control for this effect, so row 7 stays empty.
            AddBoolControl(LayerEffectEditorElementIndex.FxParam3, Localization.Current.layers_sync, LayerParam.FxParam3);
        }
        
        private void CreateControlsForPaparazzi_3()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter(0){ZeroReplacement = Localization.Current.general_speed_stop});
            // The photographer count is limited to the range 1 to 32.
            AddNumericControl(LayerEffectEditorElementIndex.FxParam2, Localization.Current.layers_photographer_count, LayerParam.FxParam2, 1, 32);
        }
        
        private void CreateControlsForWelding_4()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter(0){ZeroReplacement = Localization.Current.general_speed_stop});
        }
        
        private void CreateControlsForFire_5()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter(0));
        }
        
        /// <summary>
        /// Here FxParam2 is a bit field: two toggles in rows 7 and 8 (FxParam2a/2b) each toggle one
        /// bit of it instead of binding the whole byte.
        /// </summary>
        private void CreateControlsForRandomColor_6()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter(0));
            AddSliderControl(LayerEffectEditorElementIndex.FxParam1, Localization.Current.layers_crossfade_speed, LayerParam.FxParam1, new PercentSliderValueConverter(0));

            var syncSegmentsControl = AddBoolControl(LayerEffectEditorElementIndex.FxParam2a, Localization.Current.layers_sync_segments);
            var usePalletControl = AddBoolControl(LayerEffectEditorElementIndex.FxParam2b, Localization.Current.layers_use_pallet);
            
            // The initial toggle states come from the layer's SyncSegments and UsePallet
            // properties, not directly from FxParam2.
            syncSegmentsControl.Control.Value = LayerElement.Layer.SyncSegments;
            usePalletControl.Control.Value = LayerElement.Layer.UsePallet;

            syncSegmentsControl.Control.ValueChanging += (sender, e) =>
            {
                e.Cancel = !OnStartLayerChange();
            };
            syncSegmentsControl.Control.ValueChanged += (sender, e) =>
            {
                // Without this check, an event with unchanged values would still toggle the bit
                // and invert the stored flag.
                if (e.NewValue == e.OldValue)
                    return;

                // The sync-segments toggle flips bit 0 of FxParam2 and passes the resulting byte
                // to ChangeLayer.
                var bit1mask = BitUtils.ToggleBit(LayerElement.Layer.FxParam2, 0);
                ChangeLayer(LayerParam.FxParam2, bit1mask);
            };
            
            usePalletControl.Control.ValueChanging += (sender, e) =>
            {
                e.Cancel = !OnStartLayerChange();
            };
            usePalletControl.Control.ValueChanged += (sender, e) =>
            {
                if (e.NewValue == e.OldValue)
                    return;

                // The use-pallet toggle flips bit 2 of FxParam2.
                var bit2mask = BitUtils.ToggleBit(LayerElement.Layer.FxParam2, 2);
                ChangeLayer(LayerParam.FxParam2, bit2mask);
            };

            AddNumericControl(LayerEffectEditorElementIndex.FxParam3, Localization.Current.layers_segment_count, LayerParam.FxParam3, 1, 8);
        }

        private void CreateControlsForFireworks_7()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter(0));
            // The burn duration slider spans 0 to 255, and the segment count below is limited to 1
            // to 8.
            AddSliderControl(LayerEffectEditorElementIndex.FxParam1, Localization.Current.layers_burn_duration, LayerParam.FxParam1, new TimeSliderValueConverter(0, 255));
            AddBoolControl(LayerEffectEditorElementIndex.FxParam2, Localization.Current.layers_user_colors, LayerParam.FxParam2);
            AddNumericControl(LayerEffectEditorElementIndex.FxParam3, Localization.Current.layers_segment_count, LayerParam.FxParam3, 1, 8);
        }
        
        private void CreateForTV_8()
        {
            AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed, LayerParam.FxParam0, new PercentSliderValueConverter(0));
            AddSliderControl(LayerEffectEditorElementIndex.FxParam2, Localization.Current.layers_color_change_speed, LayerParam.FxParam2, new PercentSliderValueConverter(0));
        }

        /// <summary>
        /// These ColorGradient fields are reassigned each time its controls are built, and are used
        /// only by the direction handlers below.
        /// </summary>
        private LayerControlPair<CustomSlider> _colorGradient_Speed;
        /// <summary>
        /// Speed to put back when the direction view leaves the stopped state.
        /// </summary>
        private double _colorGradient_PreviousSpeedValue;
        private LayerDirectionView _colorGradient_Direction;

        private void CreateControlsForColorGradient_9()
        {
            _colorGradient_Speed = AddSliderControl(LayerEffectEditorElementIndex.FxParam0, Localization.Current.editor_speed,
                LayerParam.FxParam0, new PercentSliderValueConverter(0) {ZeroReplacement = Localization.Current.general_speed_stop});
            
            var label = new LayerDoubleLabel("");
            _colorGradient_Direction = new LayerDirectionView(false)
            {
                IsStopped = LayerElement.Layer.FxParam0 == 0,
                Value = LayerElement.Layer.FxParam1
            };
            
            _colorGradient_Direction.ValueChanging += ColorGradientDirectionValueChangingHandler;
            _colorGradient_Direction.ValueChanged += ColorGradientDirectionValueChangedHandler;
            
            ElementGrid.AddElementControls(LayerEffectEditorElementIndex.FxParam1, label, _colorGradient_Direction);
            _colorGradient_Speed.Control.IsEnabled = !_colorGradient_Direction.IsStopped;
            // Restoring a speed of 0 would leave the gradient stopped, so 255 is used instead. For
            // example, FxParam0 = 0 stores 255 for a later un-stop, and FxParam0 = 80 stores 80.
            _colorGradient_PreviousSpeedValue = LayerElement.Layer.FxParam0 == 0 ? 255 : LayerElement.Layer.FxParam0;
        }

        private void ColorGradientDirectionValueChangingHandler(object sender, ValueChangingEventArgs e)
        {
            e.Cancel = !OnStartLayerChange();
        }
        
        /// <summary>
        /// Handles three cases. Entering stop saves the slider value, then zeroes and disables the
        /// slider and writes FxParam0 = 0. Leaving stop (wasStopped true) re-enables the slider,
        /// restores the saved speed into it and into FxParam0, and writes the direction to
        /// FxParam1. Otherwise only the direction changed, so only FxParam1 is written.
        /// </summary>
        private void ColorGradientDirectionValueChangedHandler(bool wasStopped)
        {
            if (_colorGradient_Direction.IsStopped)
            {
                _colorGradient_PreviousSpeedValue = _colorGradient_Speed.Control.Value;
                _colorGradient_Speed.Control.IsEnabled = false;
                _colorGradient_Speed.Control.Value = 0;
                _colorGradient_Speed.UpdateLabel();
                
                LayerElement.Layer.FxParam0 = 0;
                
                OnLayerChanged(LayerParam.FxParam0);
            }
            else
            {
                if (wasStopped)
                {
                    _colorGradient_Speed.Control.IsEnabled = true;
                    _colorGradient_Speed.Control.Value = _colorGradient_PreviousSpeedValue;
                    _colorGradient_Speed.UpdateLabel();
                    // The byte cast truncates the slider's double; for example, 127.8 is stored as
                    // 127.
                    LayerElement.Layer.FxParam0 = (byte) _colorGradient_PreviousSpeedValue;
                    LayerElement.Layer.FxParam1 = _colorGradient_Direction.Value;
                    
                    OnLayerChanged(LayerParam.FxParam0);
                    OnLayerChanged(LayerParam.FxParam1);
                }
                else
                {
                    LayerElement.Layer.FxParam1 = _colorGradient_Direction.Value;
                    OnLayerChanged(LayerParam.FxParam1);
                }
            }
        }

        /// <summary>
        /// Detaches the whole effect grid from the editor before base teardown. ElementGrid is null
        /// afterwards, so RemoveEffectControls cannot run until a grid is built again.
        /// </summary>
        protected override void RemoveControls()
        {
            Editor.RemoveElementControls(ElementGrid);
            ElementGrid = null;
            
            base.RemoveControls();
        }

        /// <summary>
        /// Selects the children whose Grid row lies in [from, to). ToArray fixes that list before
        /// removal, so the children collection is not modified while it is being enumerated.
        /// </summary>
        private void RemoveEffectControls(int from, int to)
        {
            var controls = ElementGrid.Children.Where((c) =>
            {
                var row = Grid.GetRow(c);
                return row >= from && row < to;
            }).Cast<View>().ToArray();
            ElementGrid.RemoveElementControls(controls);
        }

        /// <summary>
        /// Snapshot of one effect's four parameter bytes.
        /// </summary>
        private class LayerFxParams
        {
            public byte Param0;
            public byte Param1;
            public byte Param2;
            public byte Param3;
        }
        
        /// <summary>
        /// Row numbers in ElementGrid. FxParam2 and FxParam2a both map to row 7, so an effect fills
        /// that row with one or the other, and FxParam2b takes row 8.
        /// </summary>
        private static class LayerEffectEditorElementIndex
        {
            public const int Header = 0;
            public const int Warning = 1;
            public const int EffectSelector = 2;
            public const int EffectName = 3;
            public const int Brightness = 4;
            public const int FxParam0 = 5;
            public const int FxParam1 = 6;
            public const int FxParam2 = 7;
            public const int FxParam2a = 7;
            public const int FxParam2b = 8;
            public const int FxParam3 = 9;
            public const int Delete = 10;
        }
    }
}
