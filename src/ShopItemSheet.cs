using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The shop items of one shop, loaded from Resources/FloorItemSheet.xml (floors) or
/// Resources/PowerItemSheet.xml (powers), the way MapSheet.Load reads MapSheet.xml.
/// </summary>
public class ShopItemSheet {

	public ShopItemSheetUtil.ShopType shopType;
	/// <summary>The items by kind name (ShopItemSheetUtil.kindToString), e.g. "CROSSBOW".</summary>
	public Dictionary<string, ShopItemDefinition> shopItemDefinitions = new Dictionary<string, ShopItemDefinition>();
	/// <summary>The same items by kind number, in the order the shop lists them.</summary>
	public SortedList<int, ShopItemDefinition> sortedItemDefs = new SortedList<int, ShopItemDefinition>();

	public ShopItemSheet(ShopItemSheetUtil.ShopType shopType) {
		this.shopType = shopType;
	}

	/// <summary>The Resources file the sheet is read from.</summary>
	public string ResourceName {
		get { return shopType == ShopItemSheetUtil.ShopType.FLOOR_SHOP ? "FloorItemSheet" : "PowerItemSheet"; }
	}

	/// <summary>Reads every Item of the sheet's root element; a repeated kind replaces the earlier one.</summary>
	public void Load() {
		shopItemDefinitions.Clear();
		sortedItemDefs.Clear();
		foreach (XmlNode node in SheetXml.Root(ResourceName).ChildNodes) {
			if (node.Name == ShopItemDefinition.TagName) {
				ShopItemDefinition def = ShopItemDefinition.CreateFrom(node, shopType);
				shopItemDefinitions[ShopItemSheetUtil.kindToString(def.kind, shopType)] = def;
				sortedItemDefs[def.kind] = def;
			}
		}
	}
}
