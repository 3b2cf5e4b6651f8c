using UnityEngine;

/// <summary>
/// Makes and removes effects.
/// </summary>
public static class EffectFactory {

	/// <summary>
	/// Shows the sheet's effect on the target: the prefab named by the sheet (or a bare object),
	/// placed at the target and carried along with it.
	/// </summary>
	public static Atom Create(EffectSheet sheet, Agent source, Agent target) {
		GameObject prefab = sheet.prefabName != string.Empty ? Resources.Load(sheet.prefabName) as GameObject : null;
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject(sheet.prefabName != string.Empty ? sheet.prefabName : "Effect");
		go.transform.position = target.transform.position;
		go.transform.parent = target.transform;
		Effect effect = go.GetComponent<Effect>();
		if (effect == null) {
			effect = go.AddComponent<Effect>();
		}
		effect.Begin(sheet, source, target);
		return effect;
	}

	public static void DestroyEffect(Atom effect) {
		Object.Destroy(effect.gameObject);
	}
}
