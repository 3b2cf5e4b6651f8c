// Stand-in for the Audio Toolkit's AudioController: playing and setting a category volume print a line.
using System;
using System.Globalization;

public class AudioController {

	/// <summary>The one controller; it always exists.</summary>
	public static AudioController Instance { get; } = new AudioController();

	public static void Play(string audioID) {
		Console.WriteLine("[Audio] play " + audioID);
	}

	public static void PlayMusic(string audioID) {
		Console.WriteLine("[Audio] music " + audioID);
	}

	public static void SetCategoryVolume(string name, float volume) {
		Console.WriteLine("[Audio] volume " + name + " " + volume.ToString(CultureInfo.InvariantCulture));
	}
}
