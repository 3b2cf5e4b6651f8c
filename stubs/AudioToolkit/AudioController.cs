// Stand-in for the Audio Toolkit's AudioController: playing prints a line; category volumes are
// kept, so what is set reads back.
using System;
using System.Collections.Generic;
using System.Globalization;

public class AudioController {

	static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

	/// <summary>The one controller; it always exists.</summary>
	public static AudioController Instance { get; } = new AudioController();

	public static void Play(string audioID) {
		Console.WriteLine("[Audio] play " + audioID);
	}

	public static void PlayMusic(string audioID) {
		Console.WriteLine("[Audio] music " + audioID);
	}

	public static void SetCategoryVolume(string name, float volume) {
		categoryVolumes[name] = volume;
		Console.WriteLine("[Audio] volume " + name + " " + volume.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>The volume last set for the category, 1 if none was set.</summary>
	public static float GetCategoryVolume(string name) {
		return categoryVolumes.TryGetValue(name, out float volume) ? volume : 1f;
	}
}
