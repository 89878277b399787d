namespace SegPlan.DeviceCatalogEditor
{
	/// <summary>
	/// Edge length in pixels of a user device's icon (16) and drawing (26).
	/// </summary>
	public enum enumBitmapSize
	{
		size16x16 = 16,
		size26x26 = 26
	}
}
