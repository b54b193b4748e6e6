/*
 * Base for editor rows that appear and vanish as the program changes. OnProgramUpdated renders
 * controls once when IsActive turns true, refreshes them on every call while active, and removes
 * them once it turns false. Overrides must call the base render and remove methods, since those
 * keep the rendered flag that stops controls being added or removed twice.
 */
namespace JaldaLin
{
    public abstract class EditorElement
    {
        public int ElementIndex => _elementIndex;

        protected readonly int _elementIndex;
        protected readonly IEditor _editor;

        private bool _rendered;

        protected EditorElement(int elementIndex, IEditor editor)
        {
            _elementIndex = elementIndex;
            _editor = editor;
        }

        public void OnProgramUpdated()
        {
            if (!IsActive())
            {
                if (_rendered)
                    RemoveControls();
            }
            else
            {
                if (!_rendered)
                    RenderControls();
                UpdateControls();
            }
        }

        protected virtual bool IsActive()
        {
            return false;
        }

        protected virtual void RemoveControls()
        {
            _rendered = false;
        }

        protected virtual void RenderControls()
        {
            _rendered = true;
        }

        protected virtual void UpdateControls()
        {
        }

        protected virtual void UpdateProgram()
        {
            _editor.OnProgramUpdated(this);
        }
    }
}
