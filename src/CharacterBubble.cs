/*
 * Shows a single speech bubble, with an optional character portrait, for tutorial steps, run by a
 * state machine of hidden, delay, animating in, shown and animating out. Show stores the request
 * and then either waits in DELAY, starts animating in, or swaps the text in place when a bubble is
 * already shown. Update runs the start delay, the optional stay timer and the tap lockout, and
 * Hide plays the scale tween backwards. ScaleTweenFinished closes each animation: after growing it
 * anchors the bubble to the label and fills in the text, and after shrinking it deactivates the
 * object. All static calls go through the one instance registered in Awake.
 */
using UnityEngine;

public class CharacterBubble : MonoBehaviour {

	/// <summary>
	/// Seconds before a full-screen-click bubble accepts a tap and shows the tap-to-continue hint.
	/// The countdown restarts on Hide and whenever Show swaps text into an already shown bubble.
	/// </summary>
	const float TAP_DISABLE_TIME = 1f; 

	/// <summary>
	/// Lifecycle: HIDDEN, then DELAY (only when Show gets a positive delay), then ANIMATING_IN,
	/// SHOWN and ANIMATING_OUT, and back to HIDDEN.
	/// </summary>
	public enum State { 
		HIDDEN,
		ANIMATING_IN,
		SHOWN,	
		ANIMATING_OUT,
		DELAY,
	};

	public enum ShowIcon {
		NONE,
		PRINCESS,
		KING,
		BARON
	}
	public enum Side {
		MIDDLE, LEFT, RIGHT
	}
	
	/// <summary>
	/// Picks the locator widget the bubble is moved to in StartAnimatingIn; HELP also swaps the
	/// main label for labelHelp.
	/// </summary>
	public enum BubbleLocator {
		NONSENSE,
		TUTORIAL_BOTTOM,
		TUTORIAL_TOP,
		TAP_TO_UPGRADE,
		DONT_FORGET,
		YOU_ARE_HURT,
		ESSENCE,
		BUILD,
		POWER,
		TRAP,
		PRINCESS,
		BREADTH,
		BARON,
		HELP
	}

	public UILabel label;
	public TweenScale scaleTween;
	public UISprite speakerPointer;
	public UISprite speechBubble;
	public UISprite leftCharacter;
	public UISprite rightCharacter;
	public UILabel tapToContinue;

	public UILabel labelHelp;
    [HideInInspector]
    public static CharacterBubble characterBubble;

	
	/// <summary>
	/// Remaining stay time. At or below zero there is no automatic hide, and it is set to -1 once
	/// it expires.
	/// </summary>
	private float timer = -1f;
	/// <summary>
	/// Remaining start delay. Update counts it down and starts animating in once it reaches zero
	/// while in DELAY.
	/// </summary>
	private float startingDelayTimer;
	private float allowClickTimer = TAP_DISABLE_TIME;

	private CharacterBubble.State state;
	private bool fullScreenClick;
	/// <summary>
	/// Guards the one-time capture of layout defaults in Show.
	/// </summary>
	private bool firstTimeOpening = true;
	private bool usePauseInStep;
	private bool startImmediatly;
	private ShowIcon showIcon;
	private string text;
	private Side side;

	public UIWidget locatorNonsense;
	public UIWidget locatorTapToUpgrade;
	public UIWidget locatorTutorialBottom;
	public UIWidget locatorTutorialTop;
	public UIWidget locatorEssence;
	public UIWidget locatorTrap;
	public UIWidget locatorBreadth;
	public UIWidget locatorBuild;
	public UIWidget locatorBaron;
	public UIWidget locatorPrincess;
	public UIWidget locatorDontForget;
	public UIWidget locatorrYouAreHurt;
	private BubbleLocator bubbleLocator;

	/// <summary>
	/// Layout values captured from the inspector setup on the first Show, before lockLabel or
	/// SetCharachterSide change anything, and restored from here afterwards.
	/// </summary>
	private float leftAnchorDefault;
	private float rightAnchorDefault;
	private float labelAspectRatioDefault;
	private float bubbleAspectRatioDefault;
	private float bubbleTopAnchorRelative;
	private float bubbleBottomAnchorRelative;
	//true when ANIMATING_IN showed one frame
	private bool animatingInFramePassed;
	//when true animation is reseted in next Update()
	private bool animatingInShouldResetAnimation;
	//when true if ScaleTween has to be toggled after the first frame of ANIMATING_IN
	private bool animatingInSpeechBubbleMoved;
	
    /// <summary>
    /// Starts inactive; Show activates the object.
    /// </summary>
    void Awake() 
	{
        characterBubble = this;
        gameObject.SetActive(false);
    }

    void OnDestroy() 
	{
        characterBubble = null;
    }


	/// <summary>
	/// The bubble background stays transparent until Update starts the scale tween.
	/// </summary>
	void Start () {
		hideSpeechBubble();
	}


	void Update () {
		//sometimes the scale spring needs a frame to calculate correct dimensions for label background so we wait for one frame
		if (state == CharacterBubble.State.ANIMATING_IN){
			if (!animatingInFramePassed){
				animatingInFramePassed = true;
			} else if(animatingInShouldResetAnimation){
				showSpeechBubble();
				//if I play backawards the next step the speech bubble hade the problem that it got back to scale 0 on screen
				scaleTween.enabled = true;
				// A negative amountPerDelta means Hide last played the tween in reverse. Toggle
				// flips it back so ResetToBeginning and PlayForward grow the bubble from its start
				// scale.
				if (scaleTween.amountPerDelta < 0){
					scaleTween.Toggle();
				}
				scaleTween.ResetToBeginning();
				scaleTween.PlayForward();
				animatingInShouldResetAnimation = false;
			}
		}

		// Delay countdown, using RealTime.deltaTime instead of Game.deltaTime when usePauseInStep
		// is set. For example, a delay of 2 with 0.5 per frame reaches 0 on the fourth frame and
		// starts animating in. startImmediatly keeps the block running for a zeroed timer.
		if (startingDelayTimer >= 0 || startImmediatly){
			if (!usePauseInStep){
				startingDelayTimer -= Game.deltaTime;
			} else {
				startingDelayTimer -= RealTime.deltaTime;
			}

			if (startingDelayTimer <= 0 && characterBubble.state == CharacterBubble.State.DELAY){
				StartAnimatingIn();
			}
		} 

		// The stay timer runs only after the delay has elapsed and while the bubble is fully
		// shown. A stayTime of 0 leaves the bubble up until a tap or Hide.
		if (timer > 0 && startingDelayTimer <= 0 && characterBubble.state == CharacterBubble.State.SHOWN){
			if (!usePauseInStep){
				timer -= Game.deltaTime;
			} else {
				timer -= RealTime.deltaTime;
			}

			if (timer <= 0){
				timer = -1f;
				Hide();
			}
		}
		
		// Tap lockout for full-screen-click bubbles. When it runs out the hint appears and Tapped
		// starts accepting taps.
		if (fullScreenClick && allowClickTimer > 0) {
			if (!usePauseInStep){
				allowClickTimer -= Game.deltaTime;
			} else {
				allowClickTimer -= RealTime.deltaTime;
			}

			if (allowClickTimer <= 0) {
				characterBubble.tapToContinue.gameObject.SetActive(fullScreenClick);
			}
		}
	}

	/// <summary>
	/// A tap hides the bubble only for full-screen-click bubbles, never during a scale animation
	/// and never before the lockout ends.
	/// </summary>
	public void Tapped() {
		if (!fullScreenClick){
			return;
		}
		if (characterBubble.state != CharacterBubble.State.ANIMATING_IN &&
		    characterBubble.state != CharacterBubble.State.ANIMATING_OUT 
		    && allowClickTimer <= 0) {
			Hide();
		}
	}
	

	/// <summary>
	/// Prepares to animate in: clears the per-animation flags, fixes the label and bubble sizes,
	/// makes the background transparent and moves the whole bubble to the chosen locator. The tween
	/// itself is restarted by Update one frame later.
	/// </summary>
	private void StartAnimatingIn(){
		animatingInFramePassed = false;
		animatingInShouldResetAnimation = false;
		animatingInSpeechBubbleMoved = false;
		
		// Consumes a pending StartCurrentTutorialStepImmediatly request so later updates stop
		// forcing the delay block.
		if (characterBubble.state == CharacterBubble.State.DELAY){
			characterBubble.startImmediatly = false;
		}
		
		
		//position label at bottom of new bubble locator
		lockLabel();
		unanchorBubbleLockSize();
		hideSpeechBubble();


		characterBubble.transform.position = getLocator(bubbleLocator).transform.position;

		if(state == CharacterBubble.State.ANIMATING_OUT || 
		   state == CharacterBubble.State.HIDDEN || 
		   state == CharacterBubble.State.DELAY) {
			// Arms the delayed tween restart handled in Update.
			animatingInShouldResetAnimation = true;
			state = CharacterBubble.State.ANIMATING_IN;
		}
	}
	
	//when scale is completed, this function is called 
	public void ScaleTweenFinished(){
		// The bubble has finished growing, so the background can follow the label and the text can
		// be laid out at full size.
		if (state == CharacterBubble.State.ANIMATING_IN) {
			state = CharacterBubble.State.SHOWN;

			//label is upfront and bubble background is locked so every animation that happens from here 
			//on with the label is visible on screen
			anchorBubbleUnlockSize();

			SetCharachterSide(this.side);

			characterBubble.unlockLabel();
			
			//put text in label and lock label in place (on the correct bubble locator)
			characterBubble.label.text = this.text;
			// Recomputes the label's anchors after its text and anchor targets changed.
			characterBubble.label.ResetAnchors();

			// HELP keeps the main label transparent, though it still sets the bubble's height, and
			// shows labelHelp anchored to it instead.
			if (bubbleLocator  == BubbleLocator.HELP) {
				hideLabel();
				labelHelp.gameObject.SetActive(true);
				helpLabelLock();
			} else {
				showLabel();
			}

			// Listeners hear that the step started only once the text is visible.
			EventManager.manager.TutorialStepStarted();
		} else if (state == CharacterBubble.State.ANIMATING_OUT) {
			state = CharacterBubble.State.HIDDEN;
			EventManager.manager.TutorialStepFinished();
			characterBubble.gameObject.SetActive(false);

		}
	}

	/// <summary>
	/// ShowIcon.NONE leaves the sprite name as it was.
	/// </summary>
	private void SetCharachterIcon(UISprite character){
		if (this.showIcon == ShowIcon.PRINCESS) {
			character.spriteName = "tut_bubble_princess_distressed";	
		} else if (this.showIcon == ShowIcon.KING) {
			character.spriteName = "tut_bubble_king";	
		} else if (this.showIcon == ShowIcon.BARON) {
			character.spriteName = "tut_bubble_baron";
		}
	}
	
	/// <summary>
	/// MIDDLE hides both portraits and spans the label across the bubble with the captured
	/// defaults. LEFT or RIGHT shows that portrait and ends the label at the portrait's inner edge
	/// (relative 1 of the left one, 0 of the right one) so text and portrait do not overlap.
	/// </summary>
	private void SetCharachterSide(Side characterSide){
		if (characterSide == Side.MIDDLE) {
			leftCharacter.gameObject.SetActive(false);
			rightCharacter.gameObject.SetActive(false);
			
			label.leftAnchor.target = speechBubble.transform;
			label.leftAnchor.relative = leftAnchorDefault;
			label.rightAnchor.target = speechBubble.transform;
			label.rightAnchor.relative = rightAnchorDefault;
		} else if (characterSide == Side.RIGHT) {
			leftCharacter.gameObject.SetActive(false);
			rightCharacter.gameObject.SetActive(true);
			SetCharachterIcon(rightCharacter);
			
			//set Label anchor to be displayed properly
			label.leftAnchor.target = speechBubble.transform;
			label.leftAnchor.relative = leftAnchorDefault;
			label.rightAnchor.target = rightCharacter.transform;
			label.rightAnchor.relative = 0;
			
			//set Guy and Text in correct position (relative to each other)
			rightCharacter.UpdateAnchors();
		} else if (characterSide == Side.LEFT) {
			leftCharacter.gameObject.SetActive(true);
			rightCharacter.gameObject.SetActive(false);
			SetCharachterIcon(leftCharacter);
			
			label.leftAnchor.target = leftCharacter.transform;
			label.leftAnchor.relative = 1;
			label.rightAnchor.target = speechBubble.transform;
			label.rightAnchor.relative = rightAnchorDefault;
			
			leftCharacter.UpdateAnchors();
		}
	}
	
	/// <summary>
	/// Starts a tutorial step. usePauseInStep makes all three timers use RealTime.deltaTime, and
	/// tutorialBg picks the second bubble sprite. Must be called after Awake has registered the
	/// instance.
	/// </summary>
	public static void Show(string text, float startingDelayTimer = 0f, ShowIcon showIcon = ShowIcon.NONE, bool fullScreenClick = false, 
	                        float stayTime = 0f, bool usePauseInStep = false, bool tutorialBg = false, Side side = Side.MIDDLE, 
							BubbleLocator bubbleLocator = BubbleLocator.TUTORIAL_BOTTOM) {

		characterBubble.gameObject.SetActive(true);

		// Captures the defaults before lockLabel below, which needs labelAspectRatioDefault, and
		// before anchors are rewritten.
		if (characterBubble.firstTimeOpening) {
			characterBubble.labelAspectRatioDefault = characterBubble.label.aspectRatio;
			characterBubble.bubbleAspectRatioDefault = characterBubble.speechBubble.aspectRatio;
			characterBubble.bubbleTopAnchorRelative = characterBubble.speechBubble.topAnchor.relative;
			characterBubble.bubbleBottomAnchorRelative = characterBubble.speechBubble.bottomAnchor.relative;
			characterBubble.firstTimeOpening = false;
			characterBubble.leftAnchorDefault = characterBubble.label.leftAnchor.relative;
			characterBubble.rightAnchorDefault = characterBubble.label.rightAnchor.relative;
		}

		//reset Animations and Components
		characterBubble.scaleTween.enabled = false;
		characterBubble.tapToContinue.gameObject.SetActive(false);
		characterBubble.lockLabel();
		characterBubble.label.text = string.Empty;
		characterBubble.label.gameObject.SetActive(true);
		characterBubble.hideLabel();

		characterBubble.labelHelp.gameObject.SetActive(false);

		//pass relevant variables (that are used in Update or StartAnimatingIn())
		characterBubble.text = text;
		characterBubble.fullScreenClick = fullScreenClick;
		characterBubble.showIcon = showIcon;
		characterBubble.timer = stayTime;
		characterBubble.startingDelayTimer = startingDelayTimer;
		characterBubble.usePauseInStep = usePauseInStep;
		characterBubble.side = side;
		characterBubble.bubbleLocator = bubbleLocator;

		if (!tutorialBg) {
			characterBubble.speechBubble.spriteName = "tut_txtbaloon";
		} else {
			characterBubble.speechBubble.spriteName = "tut_txtbaloon2";
		}

		characterBubble.hideSpeechBubble();

		//hide old Bubble
		if(characterBubble.state == CharacterBubble.State.ANIMATING_OUT || 
		   characterBubble.state == CharacterBubble.State.HIDDEN) {

			// A positive delay parks the bubble in DELAY for Update to count down; otherwise
			// animation starts now. From ANIMATING_OUT, Update turns the reversed tween forward
			// again.
			if (startingDelayTimer > 0) {
				characterBubble.state = CharacterBubble.State.DELAY;
			} else {
				characterBubble.StartAnimatingIn();
			}
		} else if (characterBubble.state == CharacterBubble.State.SHOWN){
			characterBubble.allowClickTimer = TAP_DISABLE_TIME;
			characterBubble.SetCharachterSide(side);

			characterBubble.label.gameObject.SetActive(true); //Just to make sure			
			characterBubble.label.text = text;
			
			//show speechBubble
			characterBubble.speechBubble.gameObject.SetActive(true); //Just to make sure			
			characterBubble.showSpeechBubble();

			if (bubbleLocator == BubbleLocator.HELP) {
				characterBubble.labelHelp.gameObject.SetActive(true); // Just to make sure		
				characterBubble.helpLabelLock();
			} else {
				characterBubble.showLabel();
			}

			characterBubble.label.gameObject.SetActive(false); // Just to make sure.
			characterBubble.label.gameObject.SetActive(true); // Just to make sure.

			EventManager.manager.TutorialStepStarted();
		}
	}

	/// <summary>
	/// Each declared locator value maps to a widget; POWER reuses the build locator and HELP reuses
	/// the princess locator.
	/// </summary>
	private UIWidget getLocator(BubbleLocator bubbleLoc) {
		UIWidget locator = null;

		switch (bubbleLoc) {
		case BubbleLocator.NONSENSE:
			locator = locatorNonsense;
			break;
		case BubbleLocator.TUTORIAL_BOTTOM:
			locator = locatorTutorialBottom;
			break;
		case BubbleLocator.TUTORIAL_TOP:
			locator = locatorTutorialTop;
			break;
		case BubbleLocator.TAP_TO_UPGRADE:
			locator = locatorTapToUpgrade;
			break;
		case BubbleLocator.YOU_ARE_HURT:
			locator = locatorrYouAreHurt;
			break;
		case BubbleLocator.DONT_FORGET:
			locator = locatorDontForget;
			break;
		case BubbleLocator.ESSENCE:
			locator = locatorEssence;
			break;
		case BubbleLocator.BUILD:
			locator = locatorBuild;
			break;
		case BubbleLocator.POWER:
			locator = locatorBuild;
			break;
		case BubbleLocator.TRAP:
			locator = locatorTrap;
			break;
		case BubbleLocator.BREADTH:
			locator = locatorBreadth;
			break;
		case BubbleLocator.BARON:
			locator = locatorBaron;
			break;
		case BubbleLocator.PRINCESS:
			locator = locatorPrincess;
			break;
		case BubbleLocator.HELP:
			locator = locatorPrincess;
			break;
		}
		return locator;
	}
	
	/// <summary>
	/// Begins hiding; the state becomes HIDDEN and the object inactive in ScaleTweenFinished when
	/// the reversed tween ends.
	/// </summary>
	public static void Hide() {
		// The tween is reversed only from ANIMATING_IN or SHOWN; from other states only the state
		// and the fields below change.
		if (characterBubble.state == CharacterBubble.State.ANIMATING_IN || 
		    characterBubble.state == CharacterBubble.State.SHOWN) {
			//enable ScaletTween and play Backwards
			characterBubble.scaleTween.enabled = true;
			characterBubble.scaleTween.PlayReverse();
		} 

		//hide label (not the background)
		characterBubble.hideLabel();

		characterBubble.state = CharacterBubble.State.ANIMATING_OUT;
		
		characterBubble.leftCharacter.gameObject.SetActive(false);
		characterBubble.rightCharacter.gameObject.SetActive(false);
		
		//reset Animation Variables
		characterBubble.allowClickTimer = TAP_DISABLE_TIME;
		characterBubble.startingDelayTimer = 0;
		characterBubble.usePauseInStep = false;
		characterBubble.tapToContinue.gameObject.SetActive(false);
		characterBubble.labelHelp.gameObject.SetActive(false);
	}
	

	//The Label and the bubble Background are two separate UILabels that handle different things.
	//The Label is only visible when we started the animation of the background in order to prevent bugs with UILabel
	//but at the end of the animation we can show the text;
	//The bubble is invisible until we start animating the background but the label is shown to set the Label at its position
	public void showLabel() {

		// Visibility is switched through alpha alone, so the label stays active and keeps its
		// layout.
		Color tmpColor;

		tmpColor = label.color;
		tmpColor.a = 255;
		label.color = tmpColor;
	}

	public void hideLabel() {

		Color tmpColor;

        tmpColor = label.color;
        tmpColor.a = 0;
        label.color = tmpColor;
	}

	public void hideSpeechBubble() {

		Color tmpColor;

		tmpColor = speechBubble.color;
		tmpColor.a = 0;
		speechBubble.color = tmpColor;
	}

	public void showSpeechBubble() {
		
		Color tmpColor;

		tmpColor = this.speechBubble.color;
		tmpColor.a = 255;
		this.speechBubble.color = tmpColor;
	}

	/// <summary>
	/// While animating, the label clamps its content and keeps the captured aspect ratio based on
	/// width, so the text cannot change its size during the scale tween.
	/// </summary>
	public void lockLabel() {

		label.overflowMethod = UILabel.Overflow.ClampContent;
		label.Update();
		label.aspectRatio = this.labelAspectRatioDefault;
		label.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		label.UpdateNGUIText();
	}

	/// <summary>
	/// Lets the label's height grow to fit its text once the tween has finished.
	/// </summary>
	public void unlockLabel() {
		label.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		label.overflowMethod = UILabel.Overflow.ResizeHeight;
		label.UpdateNGUIText();
	}

	/// <summary>
	/// Detaches the bubble's top and bottom from the label and fixes its default aspect ratio, so
	/// the tween scales a fixed-shape, transparent background.
	/// </summary>
	public void unanchorBubbleLockSize() {

		Color tmpColor;

		speechBubble.topAnchor.target = null;
		speechBubble.bottomAnchor.target = null;
		speechBubble.aspectRatio = bubbleAspectRatioDefault;
		speechBubble.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;

		tmpColor = speechBubble.color;
		tmpColor.a = 0;
		speechBubble.color = tmpColor;
	}

	/// <summary>
	/// Reattaches the top and bottom to the label with the captured relatives so the background
	/// follows the label's height, and makes the background opaque.
	/// </summary>
	public void anchorBubbleUnlockSize() {

		Color tmpColor;

		speechBubble.keepAspectRatio = UIWidget.AspectRatioSource.Free;

		speechBubble.topAnchor.target = label.transform;
		speechBubble.topAnchor.relative = bubbleTopAnchorRelative;
		speechBubble.bottomAnchor.target = label.transform;
		speechBubble.bottomAnchor.relative = bubbleBottomAnchorRelative;

		tmpColor = speechBubble.color;
		tmpColor.a = 255;
		speechBubble.color = tmpColor;
	}

	/// <summary>
	/// Fits labelHelp to the main label's vertical extent using the bubble's captured relatives.
	/// </summary>
	public void helpLabelLock() {

		labelHelp.topAnchor.target = label.transform;
		labelHelp.topAnchor.relative = bubbleTopAnchorRelative;
		labelHelp.bottomAnchor.target = label.transform;
		labelHelp.bottomAnchor.relative = bubbleBottomAnchorRelative;
		labelHelp.UpdateAnchors();
	}

	/// <summary>
	/// Cuts the delay of a pending step. The next Update counts the zero timer below zero and
	/// starts animating in if the state is DELAY.
	/// </summary>
	public static void StartCurrentTutorialStepImmediatly(){
		characterBubble.startImmediatly = true;
		characterBubble.startingDelayTimer = 0;
	}

	/// <summary>
	/// True from Show until the reversed tween finishes, including DELAY and ANIMATING_OUT.
	/// </summary>
	public static bool IsShown() {
		return characterBubble.gameObject.activeSelf;
	}
	
	/// <summary>
	/// Narrower than IsShown: true only while growing or fully shown.
	/// </summary>
	public static bool IsOnScreen() {
		if (characterBubble.state == CharacterBubble.State.ANIMATING_IN || 
		    characterBubble.state == CharacterBubble.State.SHOWN) {
			return true;
		} else {
			return false;
		}
	}
}
