// Stand-in for the TabTale SDK's injection: the [Inject] attribute and GameView, whose [Inject]
// properties are filled from the SDK's one registry of services.
using System;
using System.Reflection;
using UnityEngine;

namespace TabTale {

	/// <summary>Marks a public property of a GameView that the SDK fills with its service of that type.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectAttribute : Attribute {
	}

	/// <summary>
	/// A behaviour whose [Inject] properties are filled, by type, from GameApplication's registry in
	/// Start, before its first Update. A subclass that needs its own Start overrides this one and
	/// calls base.Start().
	/// </summary>
	public class GameView : MonoBehaviour {

		protected virtual void Start() {
			foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
				if (p.CanWrite && p.IsDefined(typeof(InjectAttribute), true)) {
					p.SetValue(this, GameApplication.Instance.Resolve(p.PropertyType));
				}
			}
		}
	}
}
