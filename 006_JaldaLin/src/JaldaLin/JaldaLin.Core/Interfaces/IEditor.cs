/*
 * Contract for the program editor. It holds an IProgram, places element controls in rows by int
 * index, scrolls and sizes those rows, and manages layers and their effect, geometry and color
 * editors. It transmits the program in full, partially, for chaser configuration or throttled.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public interface IEditor
	{
		IProgram Program { get; }
		void ColorUpdated();

		bool ScrollEnabled { get; set; }

		bool IsEffectInGroupSelectedByUser { get; set; }

		double AbsoluteY { get; }
		double Height { get; }

		void AddView(View view);

		/// <summary>
		/// The overloads add an optional spacing and a DoubleLabel in front of the params controls.
		/// </summary>
		void AddElementControls(int rowIndex, params View[] controls);
		void AddElementControls(int rowIndex, double spacing, params View[] controls);

		void AddElementControls(int rowIndex, DoubleLabel labels, params View[] controls);
		void AddElementControls(int rowIndex, double spacing, DoubleLabel label, params View[] controls);

		void RemoveElementControls(params View[] controls);

		void UpdateProgramEffect(int effectId);

		void OnProgramUpdated(EditorElement sender);

		/// <summary>
		/// dy and callback are optional and default to 0 and null.
		/// </summary>
		void ScrollToControl(int index, double dy = 0, System.Action callback = null);

		void TransmitFullProgram();

		void TransmitProgram();

		void TransmitProgramForChaserConfig();
		void TransmitProgramThrottled(bool sendFull);

		bool AddLayer(bool withCall);

		void RemoveLayer(LayerElement layerElement);

		void ToggleEditor(LayerElement layerElement, LayerEditorType editorType);

		bool OnStartLayerChange(LayerElement layerElement);

		void OnLayerChanged(ILayer layer, LayerParam parameter);

		void HighlightLayer(LayerElement layer);

		void DebugLayer(LayerElement layerElement);

		LayerGeometryEditorElement FindLayerGeometryEditor(ILayer layer);
		LayerEditorElement FindLayerEditor();

		void UpdateHeight(int index, double height);

		bool IsLastHighlightedLayer(ILayer layer);

		bool CanSave();
	}
}
