using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The guide book in the item shop's guide tab: a page about the enemy, floor or power selected
/// in its lower half (GuideBookBottom). It remembers where it was opened from, so the shop's back
/// button can return there.
/// </summary>
public class GuideBook : MonoBehaviour {

	public enum GuideBookOpenedFrom {
		NONE,
		FROM_PRE_BATTLE_ON_ENEMY,
		FROM_PRE_BATTLE_BOTTOM,
		FROM_BS_BOTTOM
	}

	public UILabel titleLabel;
	public UILabel descLabel;
	public UILabel statsLabel;
	public UISprite iconSprite;

	[HideInInspector]
	public GuideBookOpenedFrom openedFrom = GuideBookOpenedFrom.NONE;

	/// <summary>Opens the book on the matrix and element last selected (the first one that can be opened when none is).</summary>
	public void ShowGuideBook() {
		gameObject.SetActive(true);
		GuideBookBottom bottom = GuideBookBottom.manager;
		bottom.ShowMatrix(bottom.typeElementsInMatrix);
		ShowPage();
	}

	/// <summary>Opens the book on the enemy of the pre-battle enemy button tapped (the button's name is the enemy's).</summary>
	public void ShowGuideBookBattleScreen(UIButton enemyButton) {
		GuideBookBottom.manager.typeElementsInMatrix = GuideBookBottom.ENEMIES_MATRIX;
		GuideBookBottom.currentClassNameEnemies = enemyButton.name;
		ShowGuideBook();
	}

	/// <summary>Shows the page of the selected element of the matrix shown.</summary>
	public void ShowPage() {
		GuideBookBottom bottom = GuideBookBottom.manager;
		int matrix = bottom.typeElementsInMatrix;
		if (GuideBookBottom.currentClassName == string.Empty) {
			GuideBookBottom.currentClassName = bottom.FirstUnlockedElement();
		}
		string className = GuideBookBottom.currentClassName;
		if (className == string.Empty) {
			titleLabel.text = string.Empty;
			descLabel.text = string.Empty;
			statsLabel.text = string.Empty;
			iconSprite.spriteName = string.Empty;
			return;
		}
		if (matrix == GuideBookBottom.ENEMIES_MATRIX) {
			AgentSheet agent = Sheets.agentSheets[className];
			titleLabel.text = className;
			descLabel.text = string.Empty;
			statsLabel.text = string.Format(CultureInfo.InvariantCulture, "Health: {0}\nSpeed: {1}\nArmor: {2}\nOre: {3}",
				agent.traits.health, agent.traits.speed, agent.traits.armor, agent.oreReward);
			iconSprite.spriteName = "enemy_" + className;
			return;
		}
		ShopItemDefinition def = GuideBookBottom.itemDefinition(matrix, className);
		ShopItemState state = GuideBookBottom.itemState(matrix, className);
		ShopItemLevel level = state.getCurrentLevelDefinition();
		titleLabel.text = def.name + "  (level " + state.currentLevel + "/" + def.numLevels + ")";
		descLabel.text = level.description;
		iconSprite.spriteName = level.iconName;
		string stats = string.Empty;
		foreach (KeyValuePair<string, string> stat in level.stats) {
			stats += (stats == string.Empty ? string.Empty : "\n") + stat.Key + ": " + stat.Value;
		}
		statsLabel.text = stats;
	}
}
