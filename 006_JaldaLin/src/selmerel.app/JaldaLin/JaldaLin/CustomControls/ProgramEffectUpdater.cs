namespace JaldaLin
{
    /// <summary>
    /// Для эффекта "Макросы" скорость меняется по-другому
    /// При переключении эффекта программы на "Макросы" - скорость должна устанавливаться:
    /// *1) Если за сессию уже когда-то переключали эффект "Макросы" на другой эффект - то та скорость по-которой переключались на другие эффекты
    /// *2) Начальная скорость при включении "Макросов" (120)
    /// При переключении с "Макросы" - скорость для эффектов программ поумолчанию (1000)
    /// *1) Если за сессию у программ скорость уже переключали на "Макросы" - то та скорость из программ (для которой ставили макросы)
    /// </summary>
    internal class ProgramEffectUpdater
    {
        private readonly IEditor _editor;
        private int? _programSpeedValue;
        private int? _layersSpeedValue;
        private int? _lastEffectId;

        public ProgramEffectUpdater(IEditor editor)
        {
            _editor = editor;
        }

        /// <summary>
        /// Every switch overwrites the effect fields from the repository entry and always resets
        /// Fade to 100. Only the speed depends on the previous effect.
        /// </summary>
        public void UpdateEffect(int effectId)
        {
            var eff = EffectsRepository.GetEffect(effectId);

            _editor.Program.Effect = eff.Value;
            _editor.Program.EffectId = effectId;
            _editor.Program.RandomChaserEnabled = eff.ChaserEnabled;
            _editor.Program.RandomChaserConfig = eff.ChaserConfig;
            _editor.Program.Strobe = eff.DefaultStrobe;
            _editor.Program.BPMRange = eff.BPMRange;
            _editor.Program.Fade = 100;

            // Entering effect 999 saves the current program speed so it can be restored when
            // leaving 999. The speed is then set to the last speed left in 999, or 120 if there is
            // none.
            if (effectId == 999)
            {
                _programSpeedValue = _editor.Program.Speed16bit;

                if (_layersSpeedValue != null)
                {
                    _editor.Program.Speed16bit = _layersSpeedValue.Value;
                    // Cleared after use, so a saved speed is restored at most once.
                    _layersSpeedValue = null;
                }
                else 
                    _editor.Program.Speed16bit = 120;
            }
            else if (_lastEffectId != null && _lastEffectId.Value == 999)
            {
                _layersSpeedValue = _editor.Program.Speed16bit;

                if (_programSpeedValue != null)
                {
                    _editor.Program.Speed16bit = _programSpeedValue.Value;
                    // Cleared after use, so a saved speed is restored at most once.
                    _programSpeedValue = null;
                }
                else
                    _editor.Program.Speed16bit = 1000;
            }

            _lastEffectId = effectId;
        }
    }
}
