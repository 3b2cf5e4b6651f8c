// Stand-in for the Unity engine's legacy Animation, TextMesh and renderers: each clip plays for 0.5 s
// of game time, queued clips follow it; a TextMesh keeps its text. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {

	public class Animation : Behaviour {

		public const float ClipLength = 0.5f;

		string clip;
		float endsAt;
		readonly Queue<string> queued = new Queue<string>();

		public bool Play(string name) {
			queued.Clear();
			clip = name;
			endsAt = Time.time + ClipLength;
			return true;
		}

		public void PlayQueued(string name) {
			Catch();
			if (clip == null) {
				Play(name);
			} else {
				queued.Enqueue(name);
			}
		}

		public bool IsPlaying(string name) {
			Catch();
			return clip == name;
		}

		/// <summary>Moves on to the queued clips whose turn has come, and ends a finished one.</summary>
		void Catch() {
			while (clip != null && Time.time >= endsAt) {
				if (queued.Count == 0) {
					clip = null;
				} else {
					clip = queued.Dequeue();
					endsAt += ClipLength;
				}
			}
		}
	}

	public class TextMesh : Component {

		public string text = string.Empty;
	}

	public class Renderer : Component {}

	public class MeshRenderer : Renderer {}
}
