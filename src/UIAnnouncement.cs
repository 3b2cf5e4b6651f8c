/*
 * Shows a queue of text announcements in a panel, sliding each new one in from the side and
 * optionally pointing the map at a named object. Callers add entries with enqueueAnnouncement and
 * start playback with showAnnouncementsFromThisTurn; the first Update after Start also plays the
 * first entry. A slide copies the outgoing and incoming texts into two cloned labels and moves
 * them a fixed step each frame. It then copies incomingAnnouncementIndex into
 * currentAnnouncementIndex and redraws the static label through showAnnouncement. While
 * shouldFocus is false, a countdown timer advances to the next entry and hides the panel after the
 * last one.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAnnouncement : MonoBehaviour
{
	public UIButton prevButton;
	public UIButton nextButton;
	public UIButton closeButton;
	public UIButton panelButton;
	public UILabel tapToFocusLabel;

	/// <summary>
	/// Entries in display order; currentAnnouncementIndex and incomingAnnouncementIndex both index
	/// into this list.
	/// </summary>
	public List<Announcement> announcements = new List<Announcement>();
	/// <summary>
	/// Static label that shows the settled announcement; it is hidden while a slide runs, and its
	/// position and width are the reference for both clones.
	/// </summary>
	private UILabel textLabel;

	/// <summary>
	/// Clones of textLabel created in Start; during a slide one carries the outgoing text and the
	/// other the incoming text.
	/// </summary>
	private UILabel leftScrollLabel;
	private UILabel rightScrollLabel;

	/// <summary>
	/// Map object under which showAnnouncement looks up a target by name.
	/// </summary>
	private Transform mapTransf;

	private Timer timer = new Timer();
	/// <summary>
	/// Value passed to timer.SetTime whenever an entry is shown without focus; when the timer
	/// finishes, Update advances automatically.
	/// </summary>
	private float timeout = 4.0f;

	/// <summary>
	/// currentAnnouncementIndex is the entry on screen, while incomingAnnouncementIndex is the
	/// slide's destination and is copied into the current index only when the slide ends.
	/// </summary>
	private int currentAnnouncementIndex = 0;
	private int incomingAnnouncementIndex = 0;
	/// <summary>
	/// Horizontal distance each clone moves per frame, set in Start to a tenth of the label width,
	/// so a slide lasts about ten frames whatever the width.
	/// </summary>
	private float scrollSpeed = 0.0f;
	private bool startedShowing = false;
	/// <summary>
	/// Set by the first Update; until then showAnnouncementsFromThisTurn only activates the panel
	/// and leaves the opening slide to Update.
	/// </summary>
	private bool initialized = false;
	/// <summary>
	/// True when the current slide was started by the user; it blocks the timer-driven advance in
	/// Update and makes showAnnouncement stop the timer and scroll the map.
	/// </summary>
	private bool shouldFocus = false;

	/// <summary>
	/// SCROLLING_LEFT means new text enters from the right, SCROLLING_RIGHT means it enters from
	/// the left, and NONE means no slide is running.
	/// </summary>
	private enum ScrollDirection
	{
		SCROLLING_LEFT,
		SCROLLING_RIGHT,
		NONE
	}

	private ScrollDirection scrollDirection = ScrollDirection.NONE;

	// Use this for initialization
	void Start()
	{
		// The map is reached by a fixed child path from this panel's parent; if any node is
		// renamed, Find returns null and the following Find call throws.
		mapTransf = transform.parent.Find("Anchor").Find("MapPanel").Find("map");

		textLabel = transform.Find("ScrollView").Find("AnnouncementLabel").gameObject.GetComponent<UILabel>();

		// The inspector-assigned button references are overwritten with the children found by
		// name.
		prevButton = transform.Find("PrevButton").gameObject.GetComponent<UIButton>();
		nextButton = transform.Find("NextButton").gameObject.GetComponent<UIButton>();
		closeButton = transform.Find("CloseButton").gameObject.GetComponent<UIButton>();
		panelButton = transform.Find("BkgButton").gameObject.GetComponent<UIButton>();

		// The arrows stay hidden until showAnnouncement decides whether a neighbouring entry
		// exists.
		nextButton.gameObject.SetActive(false);
		prevButton.gameObject.SetActive(false);

		textLabel.text = string.Empty;
		// Example: a 400-wide label gives a step of 40, so the incoming clone, which starts 400
		// away, arrives after ten Update calls.
		scrollSpeed = textLabel.width / 10.0f;

		// Each clone starts exactly over textLabel, with its anchors cleared so that moving
		// localPosition is not undone by anchoring; it stays hidden until a slide starts.
		leftScrollLabel = (Instantiate(textLabel.gameObject) as GameObject).GetComponent<UILabel>();
		leftScrollLabel.transform.parent = textLabel.transform.parent;
		leftScrollLabel.transform.localScale = textLabel.transform.localScale;
		leftScrollLabel.transform.localPosition = textLabel.transform.localPosition;
		leftScrollLabel.leftAnchor.target = null;
		leftScrollLabel.rightAnchor.target = null;
		leftScrollLabel.topAnchor.target = null;
		leftScrollLabel.bottomAnchor.target = null;
		leftScrollLabel.depth = 2;
		leftScrollLabel.gameObject.SetActive(false);

		rightScrollLabel = (Instantiate(textLabel.gameObject) as GameObject).GetComponent<UILabel>();
		rightScrollLabel.transform.parent = textLabel.transform.parent;
		rightScrollLabel.transform.localScale = textLabel.transform.localScale;
		rightScrollLabel.transform.localPosition = textLabel.transform.localPosition;
		rightScrollLabel.leftAnchor.target = null;
		rightScrollLabel.rightAnchor.target = null;
		rightScrollLabel.topAnchor.target = null;
		rightScrollLabel.bottomAnchor.target = null;
		rightScrollLabel.gameObject.SetActive(false);
		// Depth 3 draws the right clone above the left clone (depth 2) where they overlap.
		rightScrollLabel.depth = 3;

		// Only the clones are visible until the first slide completes and showAnnouncement
		// reactivates this label.
		textLabel.gameObject.SetActive(false);

		// The timer counts down on its own; Update polls justFinished to trigger the auto-advance.
		timer.countDown = true;
		timer.autoUpdate = true;
		timer.forgetAfterFinish = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		// On the first frame after Start, the opening entry slides in from the right over an empty
		// outgoing text; the list is indexed without a check, so it must hold at least one entry
		// by then.
		if (!this.initialized)
		{
			this.initialized = true;
			this.incomingAnnouncementIndex = 0;
			this.leftScrollLabel.text = string.Empty;
			this.scrollInFromRight(announcements[incomingAnnouncementIndex].text, false);
		}

		// Each frame advances a running slide by one step; the scroll methods return false on the
		// frame the incoming clone snaps into place.
		bool stillScrolling = false;
		if (this.scrollDirection != ScrollDirection.NONE)
		{
			if (this.scrollDirection == ScrollDirection.SCROLLING_LEFT)
			{
				stillScrolling = this.scrollLeft();
			}
			else
			{
				stillScrolling = this.scrollRight();
			}

			// On the snapping frame the destination becomes current and showAnnouncement redraws
			// it, either restarting the timer or, for a user-started slide, stopping it and
			// scrolling the map.
			if (!stillScrolling)
			{
				this.leftScrollLabel.gameObject.SetActive(false);
				this.rightScrollLabel.gameObject.SetActive(false);

				this.prevButton.isEnabled = true;
				this.nextButton.isEnabled = true;
			
				this.currentAnnouncementIndex = this.incomingAnnouncementIndex;
				this.showAnnouncement(this.currentAnnouncementIndex, this.shouldFocus);

				this.scrollDirection = ScrollDirection.NONE;
			}
		}

		// Auto-advance applies only to slides the user did not start. Example: with three entries
		// the timer moves 0 to 1 to 2, and when it expires on index 2 the panel deactivates, which
		// also stops Update from running.
		if (!this.shouldFocus && this.timer.justFinished)
		{
			if (this.currentAnnouncementIndex < this.announcements.Count - 1)
			{
				this.nextAnnouncement(false);
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Moves the outgoing left clone one step left, then moves the incoming right clone; when one
	/// more step would reach or pass textLabel's x, it snaps the right clone onto textLabel instead
	/// and returns false. Example: with width 400 and step 40, the right clone sits at 40 before
	/// the tenth call, which snaps it.
	/// </summary>
	public bool scrollLeft()
	{
		move(leftScrollLabel, -this.scrollSpeed);

		if (rightScrollLabel.transform.localPosition.x - scrollSpeed <= textLabel.transform.localPosition.x)
		{
			rightScrollLabel.transform.localPosition = textLabel.transform.localPosition;
			return false;
		}
		else
		{
			move(rightScrollLabel, -this.scrollSpeed);
			return true;
		}
	}

	/// <summary>
	/// Mirror of scrollLeft: the outgoing right clone moves right, and the incoming left clone
	/// moves right until one more step would reach textLabel's x, at which point it snaps there and
	/// the method returns false.
	/// </summary>
	public bool scrollRight()
	{
		move(rightScrollLabel, scrollSpeed);

		if (leftScrollLabel.transform.localPosition.x + scrollSpeed >= textLabel.transform.localPosition.x)
		{
			leftScrollLabel.transform.localPosition = textLabel.transform.localPosition;
			return false;
		}
		else
		{
			move(leftScrollLabel, scrollSpeed);
			return true;
		}
	}

	/// <summary>
	/// Shifts only the x of the label's local position; a negative amount moves it left.
	/// </summary>
	public void move(UILabel label, float amount)
	{
		Vector3 position = label.transform.localPosition;
		position.x += amount;
		label.transform.localPosition = position;
	}

	/// <summary>
	/// Appends to the queue without showing anything; showAnnouncementsFromThisTurn starts
	/// playback.
	/// </summary>
	public void enqueueAnnouncement(string announcementText, string targetName, Alert.Kind alertKind)
	{
		Announcement newAnnouncement = new Announcement(announcementText, targetName, alertKind);
		this.announcements.Add(newAnnouncement);
	}

	/// <summary>
	/// Does nothing on an empty queue. Otherwise it activates the panel and, once initialized,
	/// restarts from index 0 with textLabel cleared, so the first entry slides in over blank space
	/// while the existing shouldFocus value is kept.
	/// </summary>
	public void showAnnouncementsFromThisTurn()
	{
		if (this.announcements.Count == 0)
		{
			return;
		}

		this.gameObject.SetActive(true);

		if (!this.initialized)
		{
			return;
		}

		this.incomingAnnouncementIndex = 0;
		this.textLabel.text = string.Empty;
		this.scrollInFromRight(announcements[incomingAnnouncementIndex].text, this.shouldFocus);
	}

	/// <summary>
	/// Draws the entry at index directly, without a slide, and ignores out-of-range indexes.
	/// Example: with three entries, index 0 shows only the next arrow and index 2 shows only the
	/// previous arrow.
	/// </summary>
	public void showAnnouncement(int index, bool focus)
	{
		if (index > announcements.Count - 1 || index < 0)
		{
			return;
		}

		Announcement announcement = this.announcements[index];

		string announcementText = announcement.text;
		string targetName = announcement.targetName;
		Alert.Kind alertKind = announcement.alertKind;

		this.textLabel.text = announcementText;
		this.textLabel.gameObject.SetActive(true);

		this.gameObject.SetActive(true);

		this.nextButton.gameObject.SetActive(index < announcements.Count - 1);
		this.prevButton.gameObject.SetActive(index > 0);
		// The focus hint appears whenever targetName differs from the empty string, including when
		// it is null.
		this.tapToFocusLabel.gameObject.SetActive(targetName != string.Empty);

		// The map scroller is taken from the UIManager registered on HQ.center, so that manager
		// must already have run Awake.
		UIScrollMap uiScrollMap = HQ.center.uiManager.mapScrollPanel.GetComponent<UIScrollMap>();

		Transform targetTransform = null;
		// A marker is placed only for MAP alerts whose non-empty name matches a path under the
		// map; otherwise targetTransform stays null and no map scroll happens below.
		if (alertKind == Alert.Kind.MAP && targetName != string.Empty && this.mapTransf != null)
		{
			targetTransform = this.mapTransf.Find(targetName);
			if (targetTransform != null)
			{
				uiScrollMap.setMarker(targetTransform.gameObject);
			}
		}

		// An unfocused display restarts the countdown. A focused display stops it, so the entry
		// stays until the user acts, and centres the map on the target when one was found.
		if (!focus)
		{
			this.timer.SetTime(this.timeout);
		}
		else
		{
			this.timer.Stop();

			if (targetTransform != null)
			{
				uiScrollMap.scrollMap(targetTransform.gameObject, false, true);
			}
		}
	}

	/// <summary>
	/// Empties the queue and resets both indexes and the focus flag; labels and panel visibility
	/// are left as they are.
	/// </summary>
	public void clearAnnouncements()
	{
		this.announcements.Clear();

		this.currentAnnouncementIndex = 0;
		this.incomingAnnouncementIndex = 0;

		this.shouldFocus = false;
	}

	public void onClose()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Both arrow handlers pass focus as true, so user navigation turns off auto-advance and
	/// scrolls the map to each target.
	/// </summary>
	public void onPrev()
	{
		this.prevAnnouncement(true);
	}

	public void onNext()
	{
		this.nextAnnouncement(true);
	}

	/// <summary>
	/// Tapping the panel redisplays the current entry with focus, which stops the timer and scrolls
	/// the map to its target if it has one.
	/// </summary>
	public void onPanelTap()
	{
		this.showAnnouncement(this.currentAnnouncementIndex, true);
	}

	/// <summary>
	/// Slides to the following entry; the caller must make sure one exists, which Update checks and
	/// which the hidden next arrow on the last entry enforces.
	/// </summary>
	public void nextAnnouncement(bool focus)
	{
		this.incomingAnnouncementIndex = this.currentAnnouncementIndex + 1;
		this.scrollInFromRight(announcements[incomingAnnouncementIndex].text, focus);
	}

	/// <summary>
	/// Slides to the preceding entry; the previous arrow is hidden at index 0, which keeps the
	/// index from going negative.
	/// </summary>
	public void prevAnnouncement(bool focus)
	{
		this.incomingAnnouncementIndex = this.currentAnnouncementIndex - 1;
		this.scrollInFromLeft(announcements[incomingAnnouncementIndex].text, focus);
	}

	/// <summary>
	/// Starts a slide toward the left neighbour: the new text sits on the left clone one
	/// label-width left of textLabel, the current text sits on the right clone over textLabel, and
	/// both move right each frame. The arrows are disabled until Update finishes the slide, so a
	/// second tap cannot start another slide midway.
	/// </summary>
	public void scrollInFromLeft(string newText, bool focus)
	{
		this.gameObject.SetActive(true);

		this.leftScrollLabel.text = newText;
		this.leftScrollLabel.gameObject.SetActive(true);
		Vector3 position = this.textLabel.transform.localPosition;
		position.x -= this.textLabel.width;
		this.leftScrollLabel.transform.localPosition = position;

		this.rightScrollLabel.text = this.textLabel.text;
		this.rightScrollLabel.gameObject.SetActive(true);
		this.rightScrollLabel.transform.localPosition = this.textLabel.transform.localPosition;

		this.scrollDirection = ScrollDirection.SCROLLING_RIGHT;

		this.shouldFocus = focus;

		this.textLabel.gameObject.SetActive(false);
		this.prevButton.isEnabled = false;
		this.nextButton.isEnabled = false;
	}

	/// <summary>
	/// Mirror of scrollInFromLeft: the current text sits on the left clone over textLabel and the
	/// new text one label-width to the right, with both moving left. A call while a slide is
	/// running restarts the clones from these positions.
	/// </summary>
	public void scrollInFromRight(string newText, bool focus)
	{
		this.gameObject.SetActive(true);

		this.leftScrollLabel.text = this.textLabel.text;
		this.leftScrollLabel.gameObject.SetActive(true);
		this.leftScrollLabel.transform.localPosition = this.textLabel.transform.localPosition;
		
		this.rightScrollLabel.text = newText;
		this.rightScrollLabel.gameObject.SetActive(true);
		Vector3 position = this.textLabel.transform.localPosition;
		position.x += this.textLabel.width;
		this.rightScrollLabel.transform.localPosition = position;

		this.scrollDirection = ScrollDirection.SCROLLING_LEFT;

		this.shouldFocus = focus;

		this.textLabel.gameObject.SetActive(false);
		this.prevButton.isEnabled = false;
		this.nextButton.isEnabled = false;
	}
}
