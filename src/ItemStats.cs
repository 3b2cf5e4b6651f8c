/// <summary>
/// One stat shown on an item shop row: its name, its value at the current level and at the
/// next, and the row's stat widget that shows them.
/// </summary>
public class ItemStats {

	public string statName = string.Empty;
	public string value = string.Empty;
	/// <summary>The value at the next level; the current value when there is no next level.</summary>
	public string nextValue = string.Empty;
	public ItemShopStatsWidget widget;

	/// <summary>Writes the stat into its widget.</summary>
	public void fillWidget() {
		widget.statNameLabel.text = statName;
		widget.statValue1Label.text = value;
		widget.statValue2Label.text = nextValue;
	}
}
