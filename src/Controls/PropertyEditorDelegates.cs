namespace SegPlan.Controls {
	/// <summary>
	/// Raised by a property editor element when the user selects it.
	/// </summary>
	public delegate void PEEditorElementSelectedDelegate(clsPropertyEditorElement element);

	/// <summary>
	/// Raised by the property editor panel when its selected element changes.
	/// </summary>
	public delegate void PEPannelSelectionChangeDeletgate(clsPropertyEditorElement element);
}
