namespace Capture.WPF3 {
	/// <summary>
	/// Defines a WPF element that can be a child of a collection control - the child has an index
	/// </summary>
	public interface IIndexedItem {
		/// <summary>
		/// Add an index property which is useful for in case the items are not otherwise uniquely identified.
		/// In addition, the ordered index is turned into a relative UniqueId, i.e., if the parent is "Win1/Win2", then this
		/// controlID will become "Win1/Win2/(Item,Index)".
		/// </summary>
		/// <param name="wpfParentElement">An ItemContainer or a Containing ItemsControl</param>
		/// <param name="index">The item's 0-based position in the parent's item collection</param>
		void SetItemIndex(WPFElement wpfParentElement, int index);
	}
}
