/*
 * Helpers for editing a program's effect. ProgramEffectUpdater copies an effect's defaults into
 * the editor's program and swaps speed values when switching into or out of effect 999.
 * ProgramTransmitThrottler defers the editor's program transmission, passing the full-send flag
 * fixed at construction.
 */
using Selmerel.Core;
using JaldaLin.Util;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace JaldaLin
{
    class ProgramEffectUpdater
    {
        private readonly IEditor _editor;

        /// <summary>
        /// Each speed is kept while the other side is active and cleared when it is restored. Null
        /// means nothing is stored, and a fixed default is used instead.
        /// </summary>
        private int? _programSpeedValue;
        private int? _layersSpeedValue;
        private int? _lastEffectId;

        public ProgramEffectUpdater(IEditor editor)
        {
            _editor = editor;
        }

        public void UpdateEffect(int effectId)
        {
            var effect = EffectsRepository.GetEffect(effectId);
            _editor.Program.Effect           = effect.Value;
            _editor.Program.EffectId         = effectId;
            _editor.Program.RandomChaserEnabled = effect.ChaserEnabled;
            _editor.Program.RandomChaserConfig  = effect.ChaserConfig;
            _editor.Program.Strobe          = effect.DefaultStrobe;
            _editor.Program.BPMRange        = effect.BPMRange;
            _editor.Program.Fade            = 100;

            // switch program<->layer speed to maintain last options
            if (effectId == 999)
            {
                _programSpeedValue = _editor.Program.Speed16bit;
                if (_layersSpeedValue.HasValue)
                {
                    _editor.Program.Speed16bit = _layersSpeedValue.Value;
                    _layersSpeedValue = null;
                }
                else _editor.Program.Speed16bit = 120;
            }
            else
            {
                if (_lastEffectId.HasValue && _lastEffectId.Value == 999)
                {
                    _layersSpeedValue = _editor.Program.Speed16bit;
                    if (_programSpeedValue.HasValue)
                    {
                        _editor.Program.Speed16bit = _programSpeedValue.Value;
                        _programSpeedValue = null;
                    }
                    else _editor.Program.Speed16bit = 1000;
                }
            }

            _lastEffectId = effectId;
        }
    }

    class ProgramTransmitThrottler : GenericThrottler
    {
        private readonly IEditor _editor;
        private readonly bool _sendFull;

        public ProgramTransmitThrottler(IEditor editor, bool sendFull)
        :base(100)
        {
            _editor = editor;
            _sendFull = sendFull;
        }

        public void Send()
        {
            QueueSend();
        }

        protected override void OnSend()
        {
            _editor.TransmitProgramThrottled(_sendFull);
        }
    }
}
