/// <summary>
/// One queued message: its text, a map target name and an alert kind.
/// </summary>
public class Announcement
{
	public string text;
	public string targetName;
	public Alert.Kind alertKind;

	public Announcement(string text, string targetName, Alert.Kind alertKind)
	{
		this.text = text;
		this.targetName = targetName;
		this.alertKind = alertKind;
	}
}
