/*
 * Drives one on-screen card as a Unity UI component, handling its input, motion and appearance.
 * Pointer and drag callbacks pass control to gameDelegate, which calls back into pickup, drag and
 * drop. Those methods, along with dropThrow and updateStackPosition, fill the shared fields
 * dropTarget, dropVel, dropDelay and dropDone. Update then runs a per-frame stepper chosen by
 * state, such as the spring, throw, drag, shake or shift stepper. Flips, bounces and the tear-drop
 * throw run instead as Anims.interp coroutines. Spring, throw, tear-drop and flip-drop motion all
 * end in finishDrop, which parents the card under parentStack.cardTransform and asks the stack to
 * reorder.
 */
using System;                    // For Action.
using System.Collections;        // For IEnumerator (coroutines).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;  // For the pointer and drag handler interfaces.
using UnityEngine.UI;

#pragma warning disable CS0414

/// <summary>
/// Every pointer handler below calls gameDelegate, so it must be assigned before the EventSystem
/// sends the card any event.
/// </summary>
public class PlayingCard :
	MonoBehaviour,
	IBeginDragHandler,
	IPointerEnterHandler,
	IDragHandler,
	IEndDragHandler,
	IPointerClickHandler,
	IPointerDownHandler
{
	/// <summary>
	/// Update only steps DroppingToStack, Moving, Thrown, Dragging, Shaking and Shifting. In every
	/// other state Update does nothing, and any motion comes from a coroutine started by the method
	/// that set that state.
	/// </summary>
	public enum CardState
	{
		Static,
		Flipping,
		Dragging,
		DroppingToStack,
		Moving,
		Thrown,
		TearDropThrow,
		DropFlipping,
		Shaking,
		BouncingToStack,
		BouncingToCard,
		Shifting,
	}
	
	public Card model;
	public Transform mTransform;
	public CardState state;
	public CardStack originStack;

	public Image front;
	public bool faceUp = true;
	public GameObject shadow;
	/// <summary>
	/// Fetched from shadow in Awake, so shadow must already be assigned when the card wakes.
	/// </summary>
	Image shadowImage;
	/// <summary>
	/// True while a fade-out coroutine runs. It stops a second fade from starting, and it makes
	/// updateShadow keep fading instead of hiding the shadow at once.
	/// </summary>
	bool shadowFading;
	
	public Text frontText;
	public Image back;
	
	public bool moveable = true;
	/// <summary>
	/// Latches the first change to moveable after resetCard; setMoveable returns true only on that
	/// change.
	/// </summary>
	public bool wasMoveable;
	public bool raycastDisabled;
	
	GameObject secondaryHighlight;
	GameObject highlightObj;
	
	/// <summary>
	/// Poll interval in seconds for updateHighlight. HighlightTimeDefault is used whenever
	/// setHighlight gets a time of zero or less.
	/// </summary>
	static public float HighlightUpdateSetp = 0.2f;
	static public float HighlightTimeDefault = 2.0f;
	/// <summary>
	/// Absolute expiry time, measured on Time.timeSinceLevelLoad.
	/// </summary>
	float highlightTime;
	public bool highlightActive;
	public bool selected;

	/// <summary>
	/// Offset at the peak of a shift: 30 up on y and -30 on z, the same negative-z direction that
	/// drag lift uses.
	/// </summary>
	static Vector3 shiftMax = new Vector3(0, 30, -30);
	static Anims.Modes shiftModeUp = Anims.Modes.EaseOut;
	static Anims.Modes shiftModeDown = Anims.Modes.EaseOut;
	float shiftStart;
	Vector3 shiftPosStart;
	/// <summary>
	/// x is rise time, y is hold time (overwritten by startShift) and z is fall time. With a hold
	/// of 0.5 the shift lasts 0.25 + 0.5 + 0.13 = 0.88 s.
	/// </summary>
	Vector3 shiftTimes = new Vector3(0.25f, 0.7f, 0.13f);

	/// <summary>
	/// A shake lasts 0.15 s with amplitude 12. The sine argument advances 60 rad/s, so it covers
	/// about 9 rad, roughly 1.4 swings.
	/// </summary>
	static float shakeMax = 0.15f;
	static float shakeMag = 12f;
	static float shakeSpeed = 60f;
	float shakeStart;
	Vector3 shakePosStart;
	
	/// <summary>
	/// Stays -1 until a touch sets it; it is passed to Tools.getDragInputPos to pick the pointer.
	/// </summary>
	int dragFinger = -1;
	/// <summary>
	/// Card position minus the pointer's world position, so the card keeps its grab point while
	/// dragged. updateDragging clamps it to half the card size.
	/// </summary>
	Vector2 dragOffset;
	/// <summary>
	/// Velocity measured during drag. drop copies it into dropVel so a released card keeps its
	/// motion.
	/// </summary>
	Vector3 dragVel;
	Vector3 lastDragPos;
	/// <summary>
	/// Used both for tap detection in drop and for the lift ramp in updateDragHeight.
	/// </summary>
	float pickupTime;

	/// <summary>
	/// A drag released sooner than this many seconds after pickup counts as a tap.
	/// </summary>
	static float activeTapTime = 0.3f;
	public static float pickupTapTime = 0.3f;
	public static float pickupTapTimeFast = 0.2f;
	public static float dragVertical = -30f;
	public float dropHeight;
	public bool dropHeightActive;

	/// <summary>
	/// Copies the current value of the public static, so later edits to pickupTapTime or
	/// pickupTapTimeFast only apply after this is called again.
	/// </summary>
	public static void setPickupTapTimeFast(bool fast) {
		activeTapTime = (fast ? pickupTapTimeFast : pickupTapTime);
	}
	/// <summary>
	/// Lift ramp time. For example, 0.05 s after pickup the z height is -30 × 0.05 / 0.1 = -15.
	/// </summary>
	float dragVertTime2 = 0.1f;
	
	/// <summary>
	/// Set when a pickup starts from OnPointerEnter, which makes updateDragging poll input itself.
	/// setState clears it on any state other than Dragging.
	/// </summary>
	public bool smearDrag;
	/// <summary>
	/// Becomes true once the thrown card's velocity points toward its target; only after that can
	/// passing the target end the throw.
	/// </summary>
	public bool dropThrownApproaching;
	/// <summary>
	/// Marks the end of the physics phase; finishDrop still waits for parentStack.canTransition.
	/// </summary>
	public bool dropDone;
	Vector3 dropVel;
	Vector3 dropTarget;
	/// <summary>
	/// Plane through dropTarget whose normal points back toward where the card was. The spring
	/// stops once the card crosses it.
	/// </summary>
	Plane dropPlane;
	Vector3 dropAngles;
	/// <summary>
	/// Seconds counted down in the steppers before the card starts moving.
	/// </summary>
	public float dropDelay;
	
	/// <summary>
	/// Tilt lean grows linearly from 0 at a side speed of 10 to throwTiltLeanMax at a side speed of
	/// 100. throwSpin is in degrees per second. throwGravity is multiplied by Screen.height, and
	/// the negative friction scales velocity each frame.
	/// </summary>
	static public float throwTimeDeltaMax = 0.333f;
	static public float throwTiltInterp = 0.333f;
	static public float throwTiltSpeedMin = 10f;
	static public float throwTiltSpeedMax = 100f;
	static public float throwTiltLeanMax = 0.8f;
	static public float throwSpin = 1000f;
	static public float throwGravity = 5f;
	/// <summary>
	/// Static, so the value set by dropThrow applies to every card until resetCard sets it back to
	/// 1.
	/// </summary>
	static public float throwGravityScale = 1f;
	static public float throwFriction = -10f;
	
	/// <summary>
	/// Bounds for the random launch velocity: x and y are fractions of the canvas size, and z is
	/// used as is. On a 1000×800 canvas, x falls in -600..600 and y in 800..1200.
	/// </summary>
	static public Vector3 throwJumpMin = new Vector3(-0.6f, 1f, -300f);	
	static public Vector3 throwJumpMax = new Vector3(0.6f, 1.5f, -100f);
	
	static public Vector3 throwJumpMinSuper = new Vector3(-0.25f, 1f, -750f);	
	static public Vector3 throwJumpMaxSuper = new Vector3(0.25f, 1.5f, -500f);
	
	/// <summary>
	/// The tear-drop lasts 0.5 s. The first 25% rises 150 units with ease-out, the rest eases into
	/// the target, and the spin unwinds from 720° to 0.
	/// </summary>
	static float tearDropUpSplit = 0.25f;
	static float tearDropSpeed = 0.5f;
	static float tearDropSpin = 720f;
	static float tearDropUp = 150f;
	Vector3 tearDropStart;
	Vector3 tearDropEnd;
	
	/// <summary>
	/// Tilt state read and written by updateSpinTilt: last position, last velocity, accumulated
	/// sideways velocity and the smoothed facing direction.
	/// </summary>
	Vector3 tiltSideVel;
	Vector3 tiltVel;
	Vector3 tiltPos;
	Vector3 tiltLook;

	/// <summary>
	/// The spring step uses dt capped at 0.333 s and stops once speed falls below springRestVel.
	/// </summary>
	static float springTimeDeltaMax = 0.333f;
	static float springRestVel = 3f;
	static Vector3 springStiffness3 = new Vector3(12.0f, 12.0f, 12.0f);
	static Vector3 springDamping3 = new Vector3(-0.8f, -0.8f, -0.8f);

	/// <summary>
	/// These are statics, so the change applies to every card. Hard mode doubles the z stiffness
	/// and raises damping to -0.85.
	/// </summary>
	public static void setSpringHardness(bool hard) {
		if (hard) {
			springStiffness3 = new Vector3(12.0f, 12.0f, 24.0f);
			springDamping3 = Vector3.one * -0.85f;
		} else {
			springStiffness3 = Vector3.one * 12.0f;
			springDamping3= Vector3.one * -0.8f;
		}
	}
	
	static float flipSpeed = 0.225f;
	static Anims.Modes flipMode = Anims.Modes.EaseOut;
	
	Vector3 bounceRot = new Vector3(0f, 0f, 360f);
	Anims.Modes bounceStackMode = Anims.Modes.Linear;
	Anims.Modes bounceCardMode = Anims.Modes.Linear;
	/// <summary>
	/// Fraction of the bounce on each side of the halfway point where the card rests on the stack,
	/// 0.5 ± 0.0333. The speeds are measured in canvas diagonals per second.
	/// </summary>
	static float bounceStall = 0.0333f;
	static float bounceStackSpeed = 1f;
	static float bounceCardSpeed = 1.5f;
	
	Color colorHighlight = new Color(1f, 1f, 0.95f);
	Color colorImmobile = new Color(0.8f, 0.85f, 0.94f);
	Color colorNormal = Colors.white(1f);
	
	public ICardGameDelegate gameDelegate;
	
	/// <summary>
	/// World-space size captured in Awake. It is used by scaleToSize and by the drag-offset clamp.
	/// </summary>
	Vector2 baseSize;
	
	public int parentStackPosition;
	public CardStack parentStack;
	/// <summary>
	/// When set, dragging moves this stack's transform instead of the card, so the cards on top
	/// travel with it.
	/// </summary>
	public CardStack childStack;
	/// <summary>
	/// -1 means no forced sibling index; drop and dropAndFlip fall back to the last sibling.
	/// </summary>
	int forcedParentIndex = -1;
	
	/// <summary>
	/// Comparison delegates for sorting lists of cards by their model. The inverted form negates
	/// the result to sort in descending order.
	/// </summary>
	public static int CompareByValue(PlayingCard a, PlayingCard b) {
		return Card.CompareByValue(a.model, b.model);
	}
	public static int CompareByValueStrict(PlayingCard a, PlayingCard b) {
		return Card.CompareValueStrict(a.model, b.model);
	}
	public static int CompareByValueInverted(PlayingCard a, PlayingCard b) {
		return -Card.CompareByValue(a.model, b.model);
	}
	/// <summary>
	/// Divides the requested size by baseSize. For example, a baseSize of 100×140 and a size of
	/// 50×70 give a scale of 0.5×0.5.
	/// </summary>
	public void scaleToSize(Vector2 size) {
		mTransform.localScale = Vector3.one;
		Vector3 curScale = new Vector3(size.x, size.y, 1f);
		mTransform.localScale = new Vector3(curScale.x / baseSize.x, curScale.y / baseSize.y, 1f);
	}
	
	public void setBaseSize() {
		Rect r1 = mTransform.worldRect();
		this.baseSize = r1.size;
	}
	public Vector2 getSize() {
		// Local rect size, so unlike baseSize it ignores scaling.
		return ((RectTransform)(this.mTransform)).rect.size;
	}
	
	public Vector3 getPosition() {
		return mTransform.position;
	}
	/// <summary>
	/// A negative dot product between the direction to the camera and the front's forward axis
	/// means the front faces the camera. The method swaps the front and back objects to match. It
	/// returns true only when it swaps them, which dropAndFlip uses to reparent at the flip
	/// midpoint.
	/// </summary>
	bool setVisibleSide(Camera useCam = null) {
		Vector3 camPos;
		if (useCam != null) {
			camPos = useCam.transform.position;
 		} else {
			camPos = Camera.main.transform.position;
		}
		Vector3 toCamera = (camPos - front.transform.position);
		float dot = Vector3.Dot(toCamera, front.transform.forward);
		if (dot < 0f) {
			if (!front.gameObject.activeSelf) {
				front.gameObject.SetActive(true);
				updateShadow();
				back.gameObject.SetActive(false);
				return true;
			}
		} else {
			if (front.gameObject.activeSelf) {
				front.gameObject.SetActive(false);
				updateShadow();
				back.gameObject.SetActive(true);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The parent stack decides whether the shadow shows; with no stack it is hidden. Hiding fades
	/// when fadeOut is requested or a fade is already running. Showing from inactive resets alpha
	/// to 1 first.
	/// </summary>
	public void updateShadow(bool fadeOut = false) {
		if (shadow == null) {
			return;
		}
		bool shouldActivate = false;
		if (parentStack != null) {
			shouldActivate = parentStack.shouldShowShadow(this);
			
			if (shouldActivate) {
				shadowImage.sprite = parentStack.getShadowSprite();
			}
		}
		if (!shouldActivate && shadow.activeSelf) {
			if (fadeOut || shadowFading) {
				fadeOutShadow();
				return;
			}
		}
		if (shouldActivate && shadow.activeSelf == false) {
			Tools.setAlpha(shadow, 1f);
		}
		
		shadowFading = false;
		shadow.SetActive(shouldActivate);
	}
	/// <summary>
	/// Fades over 0.2 s, then deactivates the shadow; the guard keeps one fade at a time.
	/// </summary>
	void fadeOutShadow() {
		if (shadowFading) {
			return;
		}
		shadowFading = true;
		float fadeTime = 0.2f;
		StartCoroutine(Anims.fadeOut(shadow, fadeTime, 0f, Anims.Modes.EaseInOut, ()=>{
			shadowFading = false;
			shadow.Deactivate();
		}));
	}
	
	public void setModel(Card newModel) {
		model = newModel;
		
		if (frontText != null) {
			frontText.text = model.ToString();
		}
		name = "Card " + model.ToString() + model.SuitString();
	}
	
	public void setOrigin(CardStack stack) {
		originStack = stack;
	}
	/// <summary>
	/// faceUp changes at once, before the animation ends, and a second call while the card is
	/// already face up does nothing. The angle eases from ±180 to 0 around y, or around x when
	/// yaxis is set. z lifts by half the card extent × |sin|, so a card 100 wide sits at -50 when
	/// edge-on. setVisibleSide swaps sides as the card passes 90°.
	/// </summary>
	public void showFace(bool animated = true, bool yaxis = false, bool ccw = false, float delay = 0f) {
		if (faceUp == true) {
			return;
		}
		faceUp = true;
		if (animated) {
			float faceTarget = (ccw ? - 180f : 180f);
			Rect cardRect = front.transform.worldRect();
			float posMax = yaxis ? cardRect.height : cardRect.width;
			StartCoroutine(Anims.interp(flipSpeed, delay, flipMode, 
			(float pct)=>{
				float curFace = Mathf.Lerp(faceTarget, 0f, pct);
				Vector3 axis = yaxis ? Vector3.right : Vector3.up;
				mTransform.eulerAngles = curFace * axis;
				Vector3 pos = mTransform.position;
				pos.z = -0.5f * Mathf.Abs(Mathf.Sin(curFace * Mathf.Deg2Rad) * posMax);
				mTransform.position = pos;
				setVisibleSide();
			}));
		} else {
			// Without animation the card snaps flat and both sides and the shadow update at once.
			mTransform.eulerAngles = Vector3.zero;
			front.gameObject.SetActive(faceUp);
			back.gameObject.SetActive(!faceUp);
			updateShadow();
		}
	}
	/// <summary>
	/// Mirror of showFace, going from 0 to ±180, but it is not animated by default.
	/// </summary>
	public void hideFace(bool animated = false, bool yaxis = false, bool ccw = false, float delay = 0f) {
		if (faceUp == false) {
			return;
		}
		faceUp = false;
		if (animated) {
			float faceTarget = (ccw ? -180f : 180f);
			Rect cardRect = front.transform.worldRect();
			float posMax = yaxis ? cardRect.height : cardRect.width;
			StartCoroutine(Anims.interp(flipSpeed, delay, flipMode, 
			(float pct)=>{
				float curFace = Mathf.Lerp(0f, faceTarget, pct);
				Vector3 axis = yaxis ? Vector3.right : Vector3.up;
				mTransform.eulerAngles = curFace * axis;
				Vector3 pos = mTransform.position;
				pos.z = -0.5f * Mathf.Abs(Mathf.Sin(curFace * Mathf.Deg2Rad) * posMax);
				mTransform.position = pos;
				setVisibleSide();
			}));
		} else {
			mTransform.eulerAngles = new Vector3(0, 180, 0);
			front.gameObject.SetActive(faceUp);
			back.gameObject.SetActive(!faceUp);
			updateShadow();
		}
	}
	/// <summary>
	/// mTransform must be cached before resetTilt and setBaseSize, which both read it.
	/// </summary>
	void Awake() {
		mTransform = transform;
		shadowImage = shadow.GetComponent<Image>();
		dragVel = Vector3.zero;
		dropVel = Vector3.zero;
		resetTilt();
		setBaseSize();
	}
	
	public void setColors(Color newNormal, Color newImmobile, Color newHighlight) {
		this.colorHighlight = newHighlight;
		this.colorImmobile = newImmobile;
		this.colorNormal = newNormal;
	}
	/// <summary>
	/// The highlight tint takes priority over the moveable and immobile tints.
	/// </summary>
	void updateColor() {
		if (highlightActive) {
			front.color = colorHighlight;
		} else if (moveable) {
			front.color = colorNormal;
		} else {
			front.color = colorImmobile;
		}
	}
	/// <summary>
	/// Returns true only on the first switch to moveable since wasMoveable was cleared. forced
	/// reapplies the colour even when the value is unchanged.
	/// </summary>
	public bool setMoveable(bool val, bool forced = false) {
		bool endedShake = false;
			if (val == moveable && !forced) {
				return false;
			}
			moveable = val;
			if (val == true && wasMoveable == false) {
				wasMoveable = true;
				endedShake = true;
			}
			updateColor();
		
		return endedShake;
	}
	/// <summary>
	/// wasMoveable is cleared first so the next setMoveable(true) reports the change. Forced calls
	/// apply the values even if they are unchanged.
	/// </summary>
	public void resetCard() {
		dropHeightActive = false;
		dropHeight = 0f;
		wasMoveable = false;
		setMoveable(false, true);
		
		
		setState(CardState.Static, true);
		updateColor();
		throwGravityScale = 1f;
	}
	/// <summary>
	/// Returns true in every case, so callers that test the result always proceed. Entering
	/// DroppingToStack or Moving clears dropDone so the stepper runs again.
	/// </summary>
	bool setState(CardState newState, bool forced = false) {
		if (!forced && this.state == newState) {
			return true;
		}
		
		switch (newState) {
		case CardState.DroppingToStack:
			dropDone = false;
			break;
		case CardState.Moving:
			dropDone = false;
			break;
		}

		
		
		if (smearDrag) {
			if (newState != CardState.Dragging) {
				smearDrag = false;
			}
		}
		this.state = newState;

		return true;
	}
	/// <summary>
	/// raycastDisabled is a lasting block that is combined with the temporary raycastActive flag;
	/// blocksRaycasts is on only when both allow it.
	/// </summary>
	public void allowRaycasts(bool allow) {
		this.raycastDisabled = !allow;
		activateRaycasts (raycastActive);
	}
	public bool raycastActive = true;
	/// <summary>
	/// Without a CanvasGroup only the flag changes.
	/// </summary>
	void activateRaycasts(bool isActive) {
		this.raycastActive = isActive;
		var cg = this.GetComponent<CanvasGroup>();
		if (cg != null) {
		    if (this.raycastActive && raycastDisabled == false) {
		        cg.blocksRaycasts = true;
		    } else {
		        cg.blocksRaycasts = false;
		    }
		}
	}
	
	/// <summary>
	/// Taps on press only when dragging is off; when dragging is on, OnPointerClick handles taps
	/// instead.
	/// </summary>
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (gameDelegate.dragAllowed()) {
			return;
		}
		gameDelegate.tapCard(this);
	}
	
	/// <summary>
	/// Ignored while dragging so that releasing a drag does not also count as a tap.
	/// </summary>
	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!gameDelegate.dragAllowed()) {
			return;
		}
		if (state == CardState.Dragging) {
			return;
		}
		gameDelegate.tapCard(this);
	}

	/// <summary>
	/// Starts a smear pickup when the pointer slides onto a resting card with the mouse held, or
	/// when the newest touch has just begun. Its finger is kept for later input reads.
	/// </summary>
	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!gameDelegate.dragAllowed()) {
			return;
		}
		if (gameDelegate.isDraggingCard()) {
			return;
		}
		
		if (state != CardState.Static) {
			return;
		}
		bool doDrag = false;
		if (Input.touchCount > 0) {
			Touch touch = Input.touches[Input.touchCount - 1];
			if (touch.phase == TouchPhase.Began) {
				doDrag = true;
				this.dragFinger = touch.fingerId;
			}
		} else {
			doDrag = Input.GetMouseButton(0);
		}
		if (doDrag) {
			if (this.parentStack == null || this.parentStack.canPickup(this)) {
				smearDrag = gameDelegate.pickupCard(this, false);
			}
		}
	}
	/// <summary>
	/// Draws a box in the scene view while smearDrag is set.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = new Color(255, 0, 0, 0.5f);
		if (smearDrag) {
			Gizmos.DrawCube(mTransform.position, new Vector3(80, 100, 2f));
		}
	}
	/// <summary>
	/// Stores the newest touch's finger so that later position reads follow it, then asks the
	/// delegate to pick the card up if the stack allows.
	/// </summary>
	public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!gameDelegate.dragAllowed()) {
			return;
		}
		if (gameDelegate.isDraggingCard()) {
			return;
		}

		if (Input.touchCount > 0) {
			dragFinger = Input.touches[Input.touchCount - 1].fingerId;
		}
		if (parentStack == null || parentStack.canPickup(this)) {
			gameDelegate.pickupCard(this, false);
		}
	}
	/// <summary>
	/// Casts a ray through the screen point and takes the point at the card's distance from the
	/// camera, then flattens z to get the pointer position in the card's plane.
	/// </summary>
	Vector2 getLocalInputPos(Vector2 inputPos) {
		var mousePosCam = Camera.main.ScreenPointToRay(inputPos);
		Vector3 toCam = Camera.main.transform.position - mTransform.position;
		Vector3 worldPosCam = mousePosCam.GetPoint(toCam.magnitude);
		var targetPos = worldPosCam;
		targetPos.z = 0;
		return targetPos;
	}
	
	/// <summary>
	/// setSibling below 0 moves the card to the first sibling, above 0 to the last, and 0 leaves
	/// the order unchanged. The card is reparented before dragOffset is taken, keeping world
	/// position, and tilt tracking restarts from the pickup spot.
	/// </summary>
	public bool pickup(Transform newParent, int setSibling = 0) {
		DeviceMonitor.highFPS();

		
		setState(CardState.Dragging);
		pickupTime = Time.timeSinceLevelLoad;
		Vector2 inputPos = Tools.getDragInputPos(dragFinger);
		
		if (newParent != mTransform.parent && newParent != null) {
			mTransform.SetParent(newParent, true);
		}
		if (setSibling < 0) {
			mTransform.SetAsFirstSibling();
		} else if (setSibling > 0)  {
			mTransform.SetAsLastSibling();
		}
		
		Vector2 localInputPos = getLocalInputPos(inputPos);
		dragOffset = new Vector2(mTransform.position.x - localInputPos.x, mTransform.position.y - localInputPos.y);

		lastDragPos = mTransform.position;
		resetTilt();
		return true;
	}
	
	/// <summary>
	/// Forwards only for the delegate's current drag card, so other cards that get drag events
	/// don't move twice.
	/// </summary>
	public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!gameDelegate.dragAllowed()) {
			return;
		}
		if (state != CardState.Dragging) {
			return;
		}
		PlayingCard dragCard = gameDelegate.getDragCard();
		if (dragCard == this) {
			gameDelegate.dragCard(this);
		}
	}
	/// <summary>
	/// dt is clamped to 1/60–0.5 s. For example, 10 units moved in a 1/120 s frame gives 10 /
	/// 0.01667 ≈ 600, not 1200.
	/// </summary>
	void computeDragVel() {
		Vector3 delta = mTransform.position - lastDragPos;
		this.lastDragPos = mTransform.position;
		float dt = Mathf.Clamp(Time.deltaTime, 0.01667f, 0.5f);
		dragVel = delta / dt;
	}
	/// <summary>
	/// Moves the grabbed point to follow the pointer while keeping the current z; updateDragHeight
	/// sets z separately each frame.
	/// </summary>
	public void drag() {
		DeviceMonitor.highFPS();
		Vector2 inputPos = Tools.getDragInputPos(dragFinger);
		
		Vector2 localInputPos = getLocalInputPos(inputPos);

		Vector2 targetPos = localInputPos + dragOffset;
		GameTimerView.lastDragPos = targetPos;
		GameTimerView.lastTouchPos = inputPos;
		GameTimerView.lastOffsetPos = dragOffset;
		if (childStack != null) {
			Vector3 newPos = new Vector3(targetPos.x, targetPos.y, childStack.mTransform.position.z);
		childStack.mTransform.position = newPos;
		} else {
			Vector3 newPos = new Vector3(targetPos.x, targetPos.y, mTransform.position.z);
			mTransform.position = newPos;
		}
		computeDragVel();
	}
	
	/// <summary>
	/// Sets z outright each frame, ramping from 0 to dragVertical over dragVertTime2 seconds after
	/// pickup.
	/// </summary>
	void updateDragHeight() {
		DeviceMonitor.highFPS();
		float fHeight = 0f;
		
		if (dragVertTime2 <= 0) {
			fHeight = PlayingCard.dragVertical;
		} else{
			fHeight = dragVertical * Mathf.Clamp01((Time.timeSinceLevelLoad - pickupTime) / dragVertTime2);
		}
		if (childStack != null) {
			Vector3 dragPos1 = childStack.mTransform.position;
			dragPos1.z = fHeight; //just set z directly
			childStack.mTransform.position = dragPos1;
		} else {
			Vector3 dragPos1 = mTransform.position;
			dragPos1.z = fHeight; //just set z directly
			mTransform.position = dragPos1;
		}
		
	}
	public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!gameDelegate.dragAllowed()) {
			return;
		}
		if (state != CardState.Dragging) {
			return;
		}
		PlayingCard dragCard = gameDelegate.getDragCard();
		if (dragCard == this) {
			gameDelegate.dropCard(this);
		}
	}
	/// <summary>
	/// Calling setMoveable with the current value changes nothing. updateColor then restores the
	/// normal or immobile tint.
	/// </summary>
	public void clearHighlight() {
		this.highlightActive = false;
		this.highlightTime = 0f;
		if (highlightObj != null) {
			Destroy(highlightObj);
			highlightObj = null;
		}
		setMoveable(moveable);
		updateColor();
	}
	/// <summary>
	/// When the highlight is already active, only its expiry is extended and the method returns
	/// false. Only the first call creates the highlight object and starts the poll coroutine.
	/// </summary>
	public bool setHighlight(float time = 0f) {
		float hTime = time > 0f ? time : HighlightTimeDefault;
		this.highlightTime = Time.timeSinceLevelLoad + hTime;
		if (highlightActive == false) {
			highlightActive = true;
			highlightObj = GameObject.Instantiate(VisibleCards.instance.cardHighlight);
			highlightObj.transform.SetParent(transform, false);
			highlightObj.transform.SetAsFirstSibling();
			updateColor();
			StartCoroutine(updateHighlight());
			return true;
		}
		return false;
	}
	/// <summary>
	/// Only one secondary highlight at a time. It comes from VisibleCards, is placed under the card
	/// and fades in over 0.1333 s.
	/// </summary>
	public void setSecondaryHighlight(bool isMuggins = true) {
		if (secondaryHighlight == null) {
			secondaryHighlight = isMuggins ? VisibleCards.instance.getHighlightMuggins() : VisibleCards.instance.getHighlightSecondary();
			if (secondaryHighlight != null) {
				Transform hlTrans = secondaryHighlight.transform;
				hlTrans.SetParent(mTransform, false);
				hlTrans.SetAsFirstSibling();
				hlTrans.localPosition = Vector3.zero;
				hlTrans.localScale = Vector3.one;
				StartCoroutine(Anims.fadeIn(secondaryHighlight, 0.1333f));
			}
		}
	}
	/// <summary>
	/// With animation the highlight is handed back to VisibleCards; without it, the highlight is
	/// simply deactivated.
	/// </summary>
	public void clearSecondaryHighlight(bool animated = true) {
		if (secondaryHighlight == null) {
			return;
		}
		if (animated) {
			VisibleCards.instance.releaseHighlightSecondary(secondaryHighlight);
			secondaryHighlight = null;
		} else if (secondaryHighlight != null) {
			Extensions.Deactivate(secondaryHighlight);
			secondaryHighlight = null;
		}
	}
	/// <summary>
	/// selected keeps the highlight alive past its timer in updateHighlight.
	/// </summary>
	public void setSelected() {
		setHighlight(0);
		this.selected = true;
	}
	public void clearSelected() {
		clearHighlight();
		this.selected = false;
	}
	
	public void forceParentIndex(int newIndex) {
		this.forcedParentIndex = newIndex;
	}
	public void clearForcedIndex() {
		this.forcedParentIndex = -1;
	}
	
	public void stopDrop() {
	}
	/// <summary>
	/// The travel time is the distance divided by 1.5 canvas diagonals per second. On a 1000×800
	/// canvas (diagonal ≈ 1281), 400 units take about 0.21 s. The card is set back to Static only
	/// when onDone is given. With zero distance onDone runs at once and 0 is returned.
	/// </summary>
	public float bounceToCard(PlayingCard card, Action onDone) {
		setState(CardState.BouncingToCard);
		Vector3 startPos = mTransform.position;
		Vector3 midPos = card.mTransform.position;
		Vector3 drop = startPos - midPos;
		float dist = drop.magnitude;
		if (dist <= Mathf.Epsilon) {
			if (onDone != null) {
				onDone();
			}
			return 0f;
		}
		Vector2 canvasSize = new Vector2(SmartCanvas.width, SmartCanvas.height);
		float dropTime = drop.magnitude / (bounceCardSpeed * canvasSize.magnitude);
		resetTilt();
		StartCoroutine(Anims.interp(dropTime, 0f, bounceCardMode, 
		(float pct)=>{
			mTransform.position = Vector3.Lerp(startPos, midPos, pct);
			updateSpinTilt(throwSpin);
			setVisibleSide();
		}, null, ()=>{
			if (onDone != null) {
				setState(CardState.Static);
				onDone();
			}
		}));
		return dropTime;
	}
	
	/// <summary>
	/// The card flies to the stack's top position, pauses, then returns to where it started. The
	/// state is left unchanged. It returns the duration, or 0 and calls onDone at once when it is
	/// already there.
	/// </summary>
	public float bounceOffStack(CardStack stack, Action onDone, Action onHalf = null) {
		Vector3 startPos = mTransform.position;
		Vector3 midPos = Vector3.zero;
		Vector3 midRot = Vector3.zero;
		stack.topPosition(out midPos, out midRot);
		
		midRot = bounceRot;
		bool hitHalf = false;
		Vector3 drop = startPos - midPos;
		float dist = drop.magnitude;
		if (dist <= Mathf.Epsilon) {
			if (onDone != null) {
				onDone();
			}
			return 0f;
		}
		Vector2 canvasSize = new Vector2(SmartCanvas.width, SmartCanvas.height);
		float dropTime = drop.magnitude / (bounceStackSpeed * canvasSize.magnitude);
		resetTilt();
		StartCoroutine(Anims.interp(dropTime, 0f, bounceStackMode, 
		(float pct)=>{
			// The timeline covers 46.67% outward, a 6.67% pause with no spin, and 46.67% back.
			// onHalf fires once, on the first frame past the outward leg.
			float startPtnStop = 0.5f - bounceStall;
			float stopPtnEnd = 0.5f + bounceStall;
			float spin = throwSpin;
			if (pct < startPtnStop) {
				float movePct = pct / startPtnStop;
				mTransform.position = Vector3.Lerp(startPos, midPos, movePct);
			} else if (pct < stopPtnEnd) {
				if (!hitHalf) {
					hitHalf = true;
					if (onHalf != null) {
						onHalf();
					}
				}
				mTransform.position = midPos;
				spin = 0f;
			} else {
				if (!hitHalf) {
					hitHalf = true;
					if (onHalf != null) {
						onHalf();
					}
				}
				float movePct = (pct - stopPtnEnd) / (1f - stopPtnEnd);
				mTransform.position = Vector3.Lerp(midPos, startPos, movePct);
			}
			updateSpinTilt(spin);
			setVisibleSide();
		}, null, ()=>{
			if (onDone != null) {
				onDone();
			}
		}));
		return dropTime;
	}
	
	/// <summary>
	/// drop reassigns the stack and computes dropTarget. The state is then changed to TearDropThrow
	/// so Update's spring does not also move the card, and the coroutine alone moves it, with z
	/// forced to 0.
	/// </summary>
	public void tearDropThrow(CardStack stack = null, float delay = 0f, Transform travelTransform = null) {
		setMoveable(true);
		drop (stack, true, delay, travelTransform, false, true);
		setState(CardState.TearDropThrow);
		activateRaycasts(false);
		tearDropStart = mTransform.position;
		tearDropEnd = dropTarget;
		dropAngles = Vector3.zero;
		StartCoroutine(Anims.interp(tearDropSpeed, delay, Anims.Modes.Linear,
		(float pct)=>{
			mTransform.eulerAngles = Vector3.forward * Mathf.Lerp(tearDropSpin, 0f, pct);
			float curX = Mathf.Lerp(tearDropStart.x, tearDropEnd.x, pct);
			float curY;
			// y rises tearDropUp during the first part, then eases from that peak down to the
			// target's y while x moves linearly across the whole time.
			if (pct < tearDropUpSplit) {
				curY = tearDropStart.y + (tearDropUp * Anims.getPct(pct, tearDropUpSplit, Anims.Modes.EaseOut));
			} else {
				curY = Mathf.Lerp(tearDropStart.y + tearDropUp, tearDropEnd.y, Anims.getPct(pct - tearDropUpSplit, 1f - tearDropUpSplit, Anims.Modes.EaseIn));
			}
			mTransform.position = new Vector3(curX, curY, 0f);
		}, null, ()=>{
			finishDrop();
		}));
		resetTilt();
	}
	
	/// <summary>
	/// drop assigns the stack and target. The state then becomes Thrown, which runs
	/// updateThrowTransition, and the random launch velocity replaces the drag velocity that drop
	/// copied.
	/// </summary>
	public void dropThrow(CardStack stack = null, bool animated = true, float delay = 0f, Transform travelTransform = null, bool superDrop = false, float extraGravityScale = 1f) {
		setMoveable(true);
		drop (stack, animated, delay, travelTransform, false, true);
		setState(CardState.Thrown);
		dropThrownApproaching = false;
		activateRaycasts(false);
		throwGravityScale = extraGravityScale;
		if (superDrop) {
			dropVel = new Vector3(
				Mathf.Lerp(throwJumpMinSuper.x, throwJumpMaxSuper.x, UnityEngine.Random.value) * SmartCanvas.width, 
				Mathf.Lerp(throwJumpMinSuper.y, throwJumpMaxSuper.y, UnityEngine.Random.value) * SmartCanvas.height, 
				Mathf.Lerp(throwJumpMinSuper.z, throwJumpMaxSuper.z, UnityEngine.Random.value)
			);
		} else {
			dropVel = new Vector3(
				Mathf.Lerp(throwJumpMin.x, throwJumpMax.x, UnityEngine.Random.value) * SmartCanvas.width, 
				Mathf.Lerp(throwJumpMin.y, throwJumpMax.y, UnityEngine.Random.value) * SmartCanvas.height, 
				Mathf.Lerp(throwJumpMin.z, throwJumpMax.z, UnityEngine.Random.value)
			);
		}
		resetTilt();
	}
	/// <summary>
	/// When the card moves to a new stack it leaves the old one, and the old top is flipped if this
	/// card was on top. Releasing on the same stack within the tap time is offered to the delegate
	/// as a tap; if the delegate handles it, the card is left where it is. parentStack must be
	/// non-null from here on. With animation the spring in Update moves the card; without it the
	/// card snaps and is reparented under the stack.
	/// </summary>
	public void drop (CardStack stack = null, bool animated = true, float delay = 0f,
		Transform travelTransform = null, bool ignoreStackUpdate = false, bool canTap = true) {
		DeviceMonitor.highFPS();
		clearHighlight();
		if (stack != null && stack != parentStack) {
			if (parentStack != null) {
				bool wasTop = parentStack.isTop(this);
				parentStack.removeCard(this, ignoreStackUpdate);
				if (wasTop) {
					parentStack.flipTop();
				}
			}
			parentStack = stack;
			parentStackPosition = stack.getIndex(this);
		} else {
			if (canTap && state == CardState.Dragging) {
				float tapTime = (Time.timeSinceLevelLoad - pickupTime);
				if (tapTime < activeTapTime) {
					if (gameDelegate.tapCard(this)) {
						return;
					}
				}
			}
		}
		// Runs after parentStack may have changed, so the stack that now owns the card decides on
		// the shadow.
		updateShadow();
		
		Vector3 targetAngles = Vector3.zero;
		parentStack.cardPosition(this, out dropTarget, out targetAngles);

		updateDropPlane();
		dropAngles = targetAngles;
		mTransform.eulerAngles = targetAngles;

		if (dropHeightActive) {
			this.dropTarget.z = dropHeight;
		}
		// Carries the release velocity into the spring so the card keeps moving the way it was
		// flung.
		dropVel = dragVel;
		dragVel = Vector3.zero;
		if (animated) {
			if (travelTransform != null && travelTransform != mTransform.parent) {
				mTransform.SetParent(travelTransform, true);
			}
			setState(CardState.DroppingToStack);
			
			dropDelay = delay;
		} else {
			setState(CardState.Static);
			mTransform.position = dropTarget;
			if (parentStack.mTransform != mTransform.parent) {
				mTransform.SetParent(parentStack.mTransform, true);
			}
		}
		//applied regardless of what comes about
		if (!ignoreStackUpdate)
		{
			if (forcedParentIndex >= 0) {
				mTransform.SetSiblingIndex(forcedParentIndex);
			} else {

				mTransform.SetAsLastSibling();
			}
		}
	}
	
	/// <summary>
	/// StopAllCoroutines cancels any running flip, shadow fade or highlight poll on this card.
	/// DropFlipping is not stepped by Update, so the coroutine alone moves the card and calls
	/// finishDrop.
	/// </summary>
	public void dropAndFlip(CardStack stack, float delay = 0f, bool endFaceUp = false, bool yaxis = false, bool ccw = false, bool bottomSorted = false) {
		DeviceMonitor.highFPS();
		StopAllCoroutines();
		if (stack != parentStack) {
			if (parentStack != null) {
				bool wasTop = parentStack.isTop(this);
				parentStack.removeCard(this, false);
				if (wasTop) {
					parentStack.flipTop();
				}
			}
			parentStack = stack;
			parentStackPosition = stack.getIndex(this);
			updateShadow();
		}
		setState(CardState.DropFlipping);
		
		Vector3 targetAngles = Vector3.zero;
		parentStack.cardPosition(this, out dropTarget, out targetAngles);

		updateDropPlane();
		dropAngles = targetAngles;
		mTransform.eulerAngles = targetAngles;
		
		dropVel = Vector3.zero;
		dropDelay = delay;
		if (forcedParentIndex >= 0) {
			mTransform.SetSiblingIndex(forcedParentIndex);
		} else if (bottomSorted) {
			mTransform.SetAsFirstSibling();
		} else {
			mTransform.SetAsLastSibling();
		}
		Vector3 startPos = mTransform.position;
		Vector3 endPos = dropTarget;
		if (dropHeightActive) {
			endPos.z = dropHeight;
		}
		if (endFaceUp != faceUp) {
			this.faceUp = endFaceUp;

			float faceTarget = (ccw ? - 180f : 180f);
			Rect cardRect = front.transform.worldRect();
			float posMax = yaxis ? cardRect.height : cardRect.width;
			activateRaycasts(false);
			StartCoroutine(Anims.interp(flipSpeed, delay, flipMode, 
			(float pct)=>{
				float curFace;
				if (endFaceUp) {
					curFace = Mathf.Lerp(faceTarget, 0f, pct);
				} else {
					curFace = Mathf.Lerp(0f, faceTarget, pct);
				}
				Vector3 axis = yaxis ? Vector3.right : Vector3.up;
				mTransform.eulerAngles = curFace * axis;
				// endPos is re-read from dropTarget every frame, so retargeting through
				// updateStackPosition during the flip is followed.
				endPos = dropTarget;
				if (dropHeightActive) {
					endPos.z = dropHeight;
				}
				
				Vector3 pos = Vector3.Lerp(startPos, endPos, pct);
				// The lerped z is replaced by the flip lift, which returns to 0 as sin reaches 0
				// at the end.
				pos.z = -0.5f * Mathf.Abs(Mathf.Sin(curFace * Mathf.Deg2Rad) * posMax);
				mTransform.position = pos;
				// When the visible side swaps, the card is reparented into the stack's card
				// transform, so it joins the stack's ordering from the flip's midpoint.
				if (setVisibleSide()) {
					mTransform.SetParent(parentStack.cardTransform, true);
					if (forcedParentIndex >= 0) {
						mTransform.SetSiblingIndex(forcedParentIndex);
					} else {
						mTransform.SetAsLastSibling();
					}
				}
			}, null, ()=>{
				finishDrop();
			}));
		} else {
			setVisibleSide();
			StartCoroutine(Anims.interp(flipSpeed, delay, flipMode, 
			(float pct)=>{
				mTransform.position = Vector3.Lerp(startPos, endPos, pct);
			}, null, ()=>{
				finishDrop();
			}));
		}
	}

	public void setDropHeight(float newHeight) {
		dropHeight = newHeight;
		dropTarget.z = newHeight;
		dropHeightActive = true;
	}
	public void disableDropHeight() {
		dropHeightActive = false;
	}
	/// <summary>
	/// Moves smaller than 1 unit and 1° snap instead of animating. A card already dropping or
	/// flip-dropping only gets a new target, which its running motion then follows.
	/// </summary>
	public void updateStackPosition(CardStack stack, Vector3 pos, Vector3 rot, bool animated = true) {

		Vector3 toDest = (pos - mTransform.position);
		Vector3 toRot = (rot - mTransform.eulerAngles);
		if (toDest.magnitude <= 1f && toRot.magnitude <= 1f) {
			animated = false;
		}
		
		dropVel = Vector3.zero;

		if (dropHeightActive) {
			pos.z = dropHeight;
		}

		if (state == CardState.DroppingToStack || state == CardState.DropFlipping) {
			//To handle if the card is already in transitioning to another spot, and all we need to do is move the target
			dropTarget = pos;
			updateDropPlane();
		} else if (animated) {
			setState(CardState.Moving);
			dropTarget = pos;
			
			updateDropPlane();
		} else {
			mTransform.position = pos;
		}
		mTransform.eulerAngles = rot;
		dropAngles = rot;
	}
	/// <summary>
	/// Each frame the card is pulled toward the target along a direction whose x part is weighted
	/// double, with gravity scaled by Screen.height plus friction. The pull uses throwGravityScale
	/// only once the card is approaching. After it has started approaching, the throw ends when the
	/// velocity points away from the target, meaning it has passed it.
	/// </summary>
	void updateThrowTransition() {
		DeviceMonitor.highFPS();
		if (dropDelay > 0) {
			dropDelay -= Time.deltaTime;
		}else {
		if (!dropDone) {
			Vector3 dropDir = (dropTarget - mTransform.position).normalized;
			Vector3 dropDirWarp = new Vector3(dropDir.x * 2f, dropDir.y, dropDir.z).normalized;
			
			float drag = 0;
			float dirVel = Vector3.Dot(dropDirWarp, dropVel);

			if (dirVel >= 0f) {
				dropThrownApproaching = true;
				drag = throwGravity * throwGravityScale;
			} else {
				drag = throwGravity;
			}
			
			float dt = Mathf.Min(throwTimeDeltaMax, Time.deltaTime);
			Vector3 gVel = dropDirWarp * drag * (float)Screen.height;
			Vector3 slowDown = (dropVel)  * throwFriction * dt;
			dropVel += (gVel + slowDown)* dt;
			
			mTransform.position += dropVel * dt;
			if (dropThrownApproaching) {
				Vector3 dropDiff = dropTarget - mTransform.position;
				float dropDirVel = Vector3.Dot(dropDiff, dropVel);
				if (dropDirVel < 0) {
					dropDone = true;
				}
			}
			
			updateSpinTilt(throwSpin);
		} else {
			// After the physics phase the card homes in at its last speed, snapping onto the
			// target when one step would overshoot.
			Vector3 toCorrectSpot = dropTarget - mTransform.position;
			float dist = toCorrectSpot.magnitude;
			float speed = dropVel.magnitude;
			float limitSpeed = speed * Time.deltaTime;
			if (dist > limitSpeed) {
				mTransform.position += toCorrectSpot.normalized * speed * Time.deltaTime;
			} else {
				mTransform.position = dropTarget;
			}
			Vector3 eulerAngles = mTransform.eulerAngles;
			if (eulerAngles.z > Mathf.Epsilon) {
				// Unwinds z at 600° per second. When the next step would pass 360° the angle snaps
				// to 0; for example, from 355° at 60 fps a 10° step gives 365, so it snaps.
				Vector3 newStep = new Vector3(0f, 0f, 600) * Time.deltaTime;
				if (newStep.z + eulerAngles.z > 360f) {
					mTransform.eulerAngles = Vector3.zero;
				} else {
					mTransform.eulerAngles = eulerAngles + newStep;
				}
			}
		}
		if (dropDone && parentStack.canTransition(this)) {
			finishDrop();
		}
		}
	}
	/// <summary>
	/// A smear pickup has no EventSystem drag behind it, so this method polls input itself and
	/// drops the card on release. The offset clamp keeps the pointer inside the card: with
	/// baseSize.x 100 and lossyScale.x 1, xPad is 50, so an offset of 80 becomes 50.
	/// </summary>
	void updateDragging() {
		updateDragHeight();
		if (smearDrag) {
			
			if ((Input.touchCount > 0) || Input.GetMouseButton(0)) {
				gameDelegate.dragCard(this);
			} else {
				gameDelegate.dropCard(this);
				smearDrag = false;
			}
		}

		float xPad = baseSize.x * mTransform.lossyScale.x * 0.5f;
		float yPad = baseSize.y * mTransform.lossyScale.y * 0.5f;
		if (Mathf.Abs(dragOffset.x) > xPad) {
			dragOffset.x = Mathf.Clamp(dragOffset.x, -xPad, xPad);
		}
		if (Mathf.Abs(dragOffset.y) > yPad) {
			dragOffset.y = Mathf.Clamp(dragOffset.y, -yPad, yPad);
		}
	}
	
	/// <summary>
	/// Each call keeps 75% of the side speed minus 2. For example, 20 becomes 13, and anything at
	/// or below about 2.67 becomes 0.
	/// </summary>
	void decaySideTilt() {
		//drag it back
		float sideDecayFrac = 0.75f;
		float sideDecayLit = 2f;
		float sideChange = tiltSideVel.magnitude;
		float sideMag = sideChange * sideDecayFrac - sideDecayLit;
		if (sideMag < 0f) {
			tiltSideVel = Vector3.zero;
		} else {
			tiltSideVel *= sideMag / sideChange;
		}
	}
	
	/// <summary>
	/// The card's velocity is taken from its movement since the last call. The part perpendicular
	/// to the previous velocity, meaning turning, adds to the side velocity. A side speed of 55
	/// gives (55 - 10) / 90 = 0.5, so the lean is 0.4 away from the turn. The facing moves a third
	/// of the way toward the target direction each call, and the spin is added on top of the
	/// previous z angle.
	/// </summary>
	void updateSpinTilt(float spinSpeed) {
		float oldY = mTransform.eulerAngles.z;
		
		Vector3 setPos = mTransform.position;
		Vector3 moveAmount = (setPos - tiltPos);
		Vector3 cardVel = moveAmount / Time.deltaTime;
		cardVel = new Vector3(cardVel.x, cardVel.y, 0f);
		
		decaySideTilt(); //decay the old sideways velocity
		
		float tiltVelMag = tiltVel.magnitude;
		if (tiltVelMag > Mathf.Epsilon) {
			Vector3 curVelStep = tiltVel.normalized;
			float curVelStepMag = Vector3.Dot(curVelStep, cardVel);
			Vector3 curVelStretch = cardVel - curVelStep * curVelStepMag;
			
			tiltSideVel += curVelStretch;
		}
		
		float sideChange = tiltSideVel.magnitude;
		float sideChangeRange = Mathf.Clamp01((sideChange - throwTiltSpeedMin) / (throwTiltSpeedMax - throwTiltSpeedMin));
		float sideChangeMag = throwTiltLeanMax * sideChangeRange;
		
		Vector3 lookAt = Vector3.forward - tiltSideVel.normalized * sideChangeMag;
		lookAt.Normalize();
		tiltLook = Vector3.Lerp(tiltLook, lookAt, throwTiltInterp);
		tiltLook.Normalize();
		
		Quaternion quad = new Quaternion();
		quad.SetLookRotation(tiltLook, Vector3.up);
		mTransform.rotation = quad;
		if (Mathf.Abs(spinSpeed) > Mathf.Epsilon) {
			Vector3 euAngles = mTransform.eulerAngles;
			Vector3 endAngle = new Vector3(euAngles.x, euAngles.y, oldY + spinSpeed * Time.deltaTime);
			mTransform.eulerAngles = endAngle;
		}
		tiltVel = cardVel;
		tiltPos = mTransform.position;
	}
	
	/// <summary>
	/// Called when a new motion starts, so the first velocity sample does not measure the distance
	/// from a stale position.
	/// </summary>
	void resetTilt() {
		tiltVel = Vector3.zero;
		tiltSideVel = Vector3.zero;
		tiltPos = mTransform.position;
		tiltLook = Vector3.forward;
	}
	
	/// <summary>
	/// The /dt and ×dt cancel, so each frame velocity becomes 20% of the old velocity (with damping
	/// -0.8) plus stiffness × distance. For example, 100 units away from rest gives 1200, which
	/// moves 20 units at 60 fps. The spring stops when the card crosses the drop plane or its speed
	/// falls below 3.
	/// </summary>
	void updateSpringTransition() {
		DeviceMonitor.highFPS();
		if (dropDelay > 0) {
			dropDelay -= Time.deltaTime;
		}else {
		if (!dropDone) {
			Vector3 dropDiff = dropTarget - mTransform.position;
			
			float dt = Mathf.Min(springTimeDeltaMax, Time.deltaTime);
			Vector3 springV3 = Vector3.Scale(dropDiff, springStiffness3 / dt);
			Vector3 dampV3 = Vector3.Scale(dropVel, springDamping3 / dt);
			
			Vector3 newVel = springV3 + dampV3;
			dropVel = dropVel + newVel * dt;
			
			mTransform.position = mTransform.position + dropVel * dt;
			
			float planeHeight = dropPlane.GetDistanceToPoint(mTransform.position);
			if (planeHeight < 0f) {
				dropDone = true;
			}
			if (dropVel.magnitude < springRestVel) {
				dropDone = true;
			}
		}
		if (dropDone && parentStack.canTransition(this)) {
			finishDrop();
		}
		}
	}
	/// <summary>
	/// The normal points from the target toward the card, so a negative distance means the card has
	/// gone past the target. A zero gap falls back to the up direction to avoid normalising a zero
	/// vector.
	/// </summary>
	void updateDropPlane() {
		Vector3 diff = mTransform.position - dropTarget;
		if (diff.sqrMagnitude < Mathf.Epsilon) {
			diff = Vector3.up;
		} else {
			diff.Normalize();
		}
		dropPlane = new Plane(diff, dropTarget);
	}
	/// <summary>
	/// Puts the card exactly on the target with z 0 and its target angles, re-enables raycasts,
	/// sets it Static, parents it under the stack and asks the stack to reorder.
	/// </summary>
	public void finishDrop() {
		mTransform.position = new Vector3(dropTarget.x, dropTarget.y, 0f);
		mTransform.localEulerAngles = dropAngles;
		activateRaycasts(true);
		setState(CardState.Static);
		mTransform.SetParent(parentStack.cardTransform, true);
		parentStack.requestReorder(1);
	}
	
	
	
	/// <summary>
	/// Only a resting card shakes. Its position is stored so that stopShake can restore it.
	/// </summary>
	public void shake ()
	{	
		if (state != CardState.Static) {
			return;
		}
		if (setState(CardState.Shaking)) {
			
			shakeStart = Time.timeSinceLevelLoad;
			shakePosStart = mTransform.position;
		}
	}
	void stopShake(bool setPos = false) {
		if (state != CardState.Shaking) {
			return;
		}
		setState(CardState.Static);
		if (setPos) {
			mTransform.position = shakePosStart;
		}
	}
	
	void updateShaking() {
		DeviceMonitor.highFPS();
		float diffT = Time.timeSinceLevelLoad - shakeStart;
		if (diffT > shakeMax) {
			stopShake(true);
		} else {
			// For example, at diffT 0.05 the offset is sin(3) × 12 ≈ 1.7 units to the right.
			Vector3 shakeTrans = Vector3.right * Mathf.Sin(diffT * shakeSpeed) * shakeMag;
			mTransform.position = shakePosStart + shakeTrans;
		}
	}
	/// <summary>
	/// A card still dropping is first finished on the spot. Calling this again while shifting
	/// restarts the timer but keeps the original start position, so repeated calls do not drift.
	/// Other states are logged and ignored.
	/// </summary>
	public void startShift(float shiftHoldTime) {
		if (state == CardState.DroppingToStack) {
			Debug.LogFormat("Got a dropping card {0} and forced it done", name);
			finishDrop();
		}
		if (state == CardState.Shifting) {
			shiftStart = Time.timeSinceLevelLoad;
			shiftTimes.y = shiftHoldTime;
		} else {
			if (state != CardState.Static) {
				Debug.LogFormat("Error, tryign to start shift from state {0}", state);
				return;
			} else if (setState(CardState.Shifting)) {
				shiftStart = Time.timeSinceLevelLoad;
				shiftPosStart = mTransform.position;
				shiftTimes.y = shiftHoldTime;
			}
		}
	}
	void stopShift(bool setPos = false) {
		if (state != CardState.Shifting) {
			return;
		}
		setState(CardState.Static);
		if (setPos) {
			mTransform.position = shiftPosStart;
		}
	}
	
	/// <summary>
	/// Rises to shiftMax over x, holds for y, then falls over z. Afterwards it returns exactly to
	/// the start position.
	/// </summary>
	void updateShifting() {
		DeviceMonitor.highFPS();
		float diffT = Time.timeSinceLevelLoad - shiftStart;
		float totalT = shiftTimes.x + shiftTimes.y + shiftTimes.z;
		if (diffT < shiftTimes.x) {
			float pct = Anims.getPct(diffT, shiftTimes.x, shiftModeUp);
			mTransform.position = shiftPosStart + shiftMax * pct;
		} else if (diffT < shiftTimes.x + shiftTimes.y) {
			mTransform.position = shiftPosStart + shiftMax;
		} else if (diffT < totalT) {
			float downT = diffT - (shiftTimes.x + shiftTimes.y);
			float pct = 1f - Anims.getPct(downT, shiftTimes.z, shiftModeDown);
			mTransform.position = shiftPosStart + shiftMax * pct;
		} else {
			stopShift(true);
		}
	}
	/// <summary>
	/// Polls every HighlightUpdateSetp seconds and ends once the card is not selected and the
	/// expiry has passed. clearHighlight setting highlightActive to false also ends the loop at the
	/// next poll.
	/// </summary>
	IEnumerator updateHighlight() {
		WaitForSeconds waiter = new WaitForSeconds(HighlightUpdateSetp);
		do {
			if (!selected && Time.timeSinceLevelLoad > highlightTime) {
				highlightActive = false;
			}
			yield return waiter;
		} while (highlightActive);
		if (highlightObj != null) {
			Destroy(highlightObj);
			highlightObj = null;
		} 
	}
	/// <summary>
	/// Only states that need per-frame work are stepped here; coroutines drive the rest.
	/// </summary>
	void Update() {
		switch (state) {
		case CardState.DroppingToStack:
		case CardState.Moving:
			updateSpringTransition();
			break;
		case CardState.Thrown:
			updateThrowTransition();
			break;
		case CardState.Dragging:
			updateDragging();
		break;
		case CardState.Shaking:
			updateShaking();
			break;
		case CardState.Shifting:
			updateShifting();
			break;
		}
	}
}
