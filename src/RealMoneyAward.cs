using System.Xml;

/// <summary>
/// What a real-money pack gives: an amount of gold (kind 0) or gems (kind 1), the values of
/// ShopItemState.RewardKind. Written as &lt;Award kind="0" amount="..."/&gt; inside a RealMoneyItem.
/// </summary>
public class RealMoneyAward {
	public const string TagName = "Award";

	/// <summary>0 = gold, 1 = gems.</summary>
	public int kind;
	/// <summary>How much of it the pack gives.</summary>
	public int amount;

	/// <summary>Reads an Award element.</summary>
	public static RealMoneyAward CreateFrom(XmlNode node) {
		RealMoneyAward award = new RealMoneyAward();
		award.kind = SheetXml.Int(node, "kind", award.kind);
		award.amount = SheetXml.Int(node, "amount", award.amount);
		return award;
	}

	public RealMoneyAward Clone() {
		RealMoneyAward award = new RealMoneyAward();
		award.kind = kind;
		award.amount = amount;
		return award;
	}
}
