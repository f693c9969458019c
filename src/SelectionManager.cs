/*
 * Slides a menu panel sideways one slot per swipe and tracks the centered slot in currentPos.
 * OnFingerSwipe classifies a swipe as left or right, StartCarsMovement sets the target, and Update
 * moves the panel until it arrives. Swipes are ignored mid-slide.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using RSP;
using Lean;

public class SelectionManager : MonoBehaviour
{
	public bool checkSwipes = false;
	public GameObject menusParent;

	private Vector2 startPoint;
	private Vector2 endPoint;
	private float startTime;
	private float journeyLength;

	private bool lerping = false;

	private const string LEFT = "l";
	private const string RIGHT = "r";

	public AudioManager audioManager;

	public float minimumDistanceX = 0.1f;
	public float maximDistanceY = 0.2f;

	public float distanceCars = 1000;
	public int arrayLength = 6;
	public int currentPos = 1;

	public float speed = 20.0f;

	RectTransform menusparentTransform;

	void Start()
	{
		menusparentTransform = menusParent.GetComponent<RectTransform >();
	}

	void Update()
	{
		if (lerping)
		{
			// Unscaled time keeps the slide running when Time.timeScale is zero; Lerp clamps the
			// fraction at 1, so the panel lands exactly on endPoint and the equality check ends
			// the slide.
			float distCovered = (Time.unscaledTime - startTime) * speed;
			float fracJourney = distCovered / journeyLength;

			menusparentTransform.anchoredPosition = Vector2.Lerp(startPoint, endPoint, fracJourney);
			if (menusparentTransform.anchoredPosition == endPoint)
			{
				lerping = false;
			}
		}
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}
		
	public void OnFingerSwipe(LeanFinger finger)
	{
		if (!checkSwipes)
		{
			return;
		}

		var swipe = finger.SwipeDelta;
	
		// Left
		var left = new Vector2(-1.0f, 0.0f);

		// Right
		var right = new Vector2(1.0f, 0.0f);

		//Down
		var down = new Vector2(0.0f, -1.0f);

		//Up
		var uppo = new Vector2(0.0f, 1.0f);

		if (!lerping)
		{
			if (SwipedInThisDirection(swipe, left))
			{
				Debug.Log("You swiped left!");
				StartCarsMovement(LEFT);
			}

			if (SwipedInThisDirection(swipe, right))
			{
				Debug.Log("You swiped right!");
				StartCarsMovement(RIGHT);
			}
		}
	}

	public void StartCarsMovement(string direction)
	{
		startTime = Time.unscaledTime;

		startPoint = menusparentTransform.anchoredPosition;

		// A left swipe decrements currentPos, stopping at 0, and a right swipe increments it,
		// stopping at arrayLength-1 (0 to 5 with 6 slots); at a limit nothing moves and no sound
		// plays.
		if(direction == LEFT)
		{
			if(currentPos > 0)
			{
				endPoint = new Vector2(startPoint.x - distanceCars, 0.0f);
				journeyLength = Vector2.Distance(startPoint, endPoint);
				lerping = true;

				currentPos--;

				audioManager.playSlideSfx();

			}
		}
		else if(direction == RIGHT)
		{
			if(currentPos < arrayLength-1)
			{
				endPoint = new Vector2(startPoint.x + distanceCars, 0.0f);
				journeyLength = Vector2.Distance(startPoint, endPoint);
				lerping = true;

				currentPos++;

				audioManager.playSlideSfx();
			}
		}
	}

	public void OnSoloDrag(Vector2 pixels)
	{
		Debug.Log("Dragging " + pixels);
	}

	private bool SwipedInThisDirection(Vector2 swipe, Vector2 direction)
	{
		// A swipe matches a direction when it lies within 22.5 degrees of it, because the dot of
		// two unit vectors is the cosine of their angle.
		return Vector2.Dot(swipe.normalized, direction.normalized) >= Mathf.Cos(Mathf.Deg2Rad * 22.5f);
	}

	public RSP.CharacterTag GetSelectedCharName()
	{
		// The enum value is currentPos plus one, so slot 0 maps to CharacterTag value 1.
		return (CharacterTag)currentPos+1;
	}

	public void SetChacractersVsImages()
	{

	}
}
