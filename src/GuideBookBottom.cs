using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The guide book's lower half: three matrices of element buttons - the enemies, the floors and
/// the powers - of which one is shown, picked by the matrix tabs. Tapping an element opens its
/// page in the guide book. Elements the player does not own yet are greyed out.
/// </summary>
public class GuideBookBottom : MonoBehaviour {

	public const int ENEMIES_MATRIX = 0;
	public const int FLOORS_MATRIX = 1;
	public const int POWERS_MATRIX = 2;

	public static GuideBookBottom manager;

	/// <summary>The selected element of each matrix (an enemy's agent name, a floor or a power kind name).</summary>
	public static string currentClassNameEnemies = string.Empty;
	public static string currentClassNameFloors = string.Empty;
	public static string currentClassNamePowers = string.Empty;

	/// <summary>The guide book whose pages the elements open.</summary>
	public GuideBook guideBook;
	/// <summary>The hidden element button every element is cloned from: UIButton, with IconSprite and Label children.</summary>
	public GameObject elementTemplate;
	/// <summary>The tabs of the enemies, floors and powers matrices, in that order.</summary>
	public GameObject[] matrixTabs;
	/// <summary>Distance between two element buttons.</summary>
	public float elementSpacing = 90f;
	/// <summary>Element buttons per matrix row.</summary>
	public int elementsPerRow = 5;

	/// <summary>The matrix shown: ENEMIES_MATRIX, FLOORS_MATRIX or POWERS_MATRIX.</summary>
	[HideInInspector]
	public int typeElementsInMatrix = ENEMIES_MATRIX;

	List<GameObject>[] elements = { new List<GameObject>(), new List<GameObject>(), new List<GameObject>() };
	bool elementsMade;

	void Awake() {
		manager = this;
		for (int i = 0; i < matrixTabs.Length; i++) {
			UIEventListener.Get(matrixTabs[i]).onClick += onMatrixTabTapHandler;
		}
	}

	void OnDestroy() {
		if (manager == this) {
			manager = null;
		}
	}

	/// <summary>The selected element of the matrix shown.</summary>
	public static string currentClassName {
		get {
			switch (manager.typeElementsInMatrix) {
			case FLOORS_MATRIX:
				return currentClassNameFloors;
			case POWERS_MATRIX:
				return currentClassNamePowers;
			default:
				return currentClassNameEnemies;
			}
		}
		set {
			switch (manager.typeElementsInMatrix) {
			case FLOORS_MATRIX:
				currentClassNameFloors = value;
				break;
			case POWERS_MATRIX:
				currentClassNamePowers = value;
				break;
			default:
				currentClassNameEnemies = value;
				break;
			}
		}
	}

	/// <summary>Makes the element buttons of every matrix again from the sheets, with nothing selected and the enemies shown.</summary>
	public void ReloadAllElementsInEachMatrix() {
		foreach (List<GameObject> matrix in elements) {
			foreach (GameObject element in matrix) {
				UIEventListener.Get(element).onClick -= onElementTapHandler;
				Destroy(element);
			}
			matrix.Clear();
		}
		// The enemies, weakest first.
		List<string> enemies = new List<string>();
		foreach (AgentSheet agent in Sheets.agentOrder) {
			enemies.Add(agent.name);
		}
		List<string> floors = new List<string>();
		foreach (ShopItemDefinition def in Sheets.sortedFloors.Values) {
			floors.Add(ShopItemSheetUtil.kindToString(def.kind, def.shopType));
		}
		List<string> powers = new List<string>();
		foreach (ShopItemDefinition def in Sheets.sortedPowers.Values) {
			powers.Add(ShopItemSheetUtil.kindToString(def.kind, def.shopType));
		}
		makeElements(ENEMIES_MATRIX, enemies);
		makeElements(FLOORS_MATRIX, floors);
		makeElements(POWERS_MATRIX, powers);
		elementsMade = true;

		typeElementsInMatrix = ENEMIES_MATRIX;
		currentClassNameEnemies = string.Empty;
		currentClassNameFloors = string.Empty;
		currentClassNamePowers = string.Empty;
		EnableUnlockedElementsInAllMatrix();
	}

	/// <summary>One element button per class name, cloned from the (hidden) template and laid out in rows.</summary>
	void makeElements(int matrixIndex, List<string> classNames) {
		List<GameObject> matrix = elements[matrixIndex];
		foreach (string className in classNames) {
			GameObject element = Instantiate(elementTemplate, elementTemplate.transform.position, elementTemplate.transform.rotation) as GameObject;
			element.transform.parent = elementTemplate.transform.parent;
			element.transform.localScale = elementTemplate.transform.localScale;
			int index = matrix.Count;
			element.name = className;
			element.transform.localPosition = elementTemplate.transform.localPosition
				+ new Vector3((index % elementsPerRow) * elementSpacing, -(index / elementsPerRow) * elementSpacing, 0f);
			element.transform.Find("Label").GetComponent<UILabel>().text = elementTitle(matrixIndex, className);
			UIEventListener.Get(element).onClick += onElementTapHandler;
			matrix.Add(element);
		}
	}

	/// <summary>
	/// Floors and powers the player owns (level above 0) can be opened; the others are greyed out.
	/// Every enemy can be opened. Only the matrix shown is visible.
	/// </summary>
	public void EnableUnlockedElementsInAllMatrix() {
		if (!elementsMade) {
			ReloadAllElementsInEachMatrix();
			return;
		}
		for (int i = 0; i < elements.Length; i++) {
			foreach (GameObject element in elements[i]) {
				bool unlocked = isUnlocked(i, element.name);
				element.GetComponent<UIButton>().isEnabled = unlocked;
				element.transform.Find("IconSprite").GetComponent<UISprite>().spriteName = elementIcon(i, element.name) + (unlocked ? string.Empty : "_gray");
				element.SetActive(i == typeElementsInMatrix);
			}
		}
		for (int i = 0; i < matrixTabs.Length; i++) {
			matrixTabs[i].transform.Find("SelectedSprite").gameObject.SetActive(i == typeElementsInMatrix);
		}
	}

	/// <summary>The selected floor or power has a new level: its page shows the level's stats again.</summary>
	public void RefillStatsListForFloorsAndPowers() {
		EnableUnlockedElementsInAllMatrix();
		if (typeElementsInMatrix != ENEMIES_MATRIX && guideBook.gameObject.activeInHierarchy) {
			guideBook.ShowPage();
		}
	}

	/// <summary>Shows the given matrix.</summary>
	public void ShowMatrix(int matrixIndex) {
		typeElementsInMatrix = matrixIndex;
		EnableUnlockedElementsInAllMatrix();
	}

	public void onMatrixTabTapHandler(GameObject tab) {
		AudioController.Play("button");
		ShowMatrix(System.Array.IndexOf(matrixTabs, tab));
		guideBook.ShowPage();
	}

	public void onElementTapHandler(GameObject element) {
		if (!element.GetComponent<UIButton>().isEnabled) {
			return;
		}
		AudioController.Play("button");
		currentClassName = element.name;
		guideBook.ShowPage();
	}

	/// <summary>The first element of the matrix shown that can be opened, or "".</summary>
	public string FirstUnlockedElement() {
		foreach (GameObject element in elements[typeElementsInMatrix]) {
			if (isUnlocked(typeElementsInMatrix, element.name)) {
				return element.name;
			}
		}
		return string.Empty;
	}

	/// <summary>The shop item a floor or power element stands for.</summary>
	public static ShopItemDefinition itemDefinition(int matrixIndex, string className) {
		ShopItemSheet sheet = matrixIndex == FLOORS_MATRIX ? Sheets.floorItemSheet : Sheets.powerItemSheet;
		return sheet.shopItemDefinitions[className];
	}

	/// <summary>The player's state of a floor or power element.</summary>
	public static ShopItemState itemState(int matrixIndex, string className) {
		ShopItemDefinition def = itemDefinition(matrixIndex, className);
		Dictionary<int, ShopItemState> states = matrixIndex == FLOORS_MATRIX ? HQ.center.mapState.floorItemStates : HQ.center.mapState.powerItemStates;
		return states[def.kind];
	}

	static bool isUnlocked(int matrixIndex, string className) {
		return matrixIndex == ENEMIES_MATRIX || itemState(matrixIndex, className).currentLevel > 0;
	}

	static string elementTitle(int matrixIndex, string className) {
		return matrixIndex == ENEMIES_MATRIX ? className : itemDefinition(matrixIndex, className).name;
	}

	static string elementIcon(int matrixIndex, string className) {
		return matrixIndex == ENEMIES_MATRIX ? "enemy_" + className : itemState(matrixIndex, className).getCurrentLevelDefinition().iconName;
	}
}
