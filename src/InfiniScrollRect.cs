/*
 * Lays out the RectTransform children of this object as an endless carousel along one axis, each
 * placed at its list position times spacing plus a shared scroll value. After OnPointerDown grabs
 * the list, FixedUpdate drags it with the mouse; otherwise it lets the speed decay. AdjustElements
 * then places the elements, applies curve-driven position, rotation, scale and color effects, and
 * moves an element that passes half the list width to the other end, shifting the scroll value by
 * one spacing so the others stay put. When not grabbed it also pulls the element nearest the
 * center toward zero. ScrollToElement jumps to a target and eases an offset back to zero, blocking
 * input meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rennotra.Math;
using Rennotra.General;
using UnityEngine.EventSystems;

[RequireComponent (typeof(RectTransform))]
public class InfiniScrollRect : MonoBehaviour, IPointerDownHandler
{
	public enum ScrollType
	{
		Horizontal,
		Vertical
	}
	[Header ("Scrolling")]
	public ScrollType scrollType;
	public bool   scrollingAnimation;
	public float  scrollingAnimOffset;
	public bool   interactable = true;
	public float  scrollDamping = 2;
	public float  spacing = 100;
	public float  restingThereshold = 50;
	public float  scrollingSensitivity = 1;
	public float  slidingFactor = 100;

	[Header ("Features")]
	public bool  moveToClosestElement = true;
	[Range (0.01f, 0.5f)]
	public float moveToClosestPower = 0.02f;
	public float moveToClosestDamping = 1.0f;
	public float moveToNextPower = 1000;
	public float transformationDistance = 300;

	public TransformFeatures transforming = new TransformFeatures ();
	[System.Serializable]
	public class TransformFeatures
	{
		[Header ("Position")]
		public bool  usePosition;
		public AnimationCurve    positionCurve;
		public float positionCurveHeight = 100;
		[Header ("Rotation")]
		public bool  useRotation;
		public AnimationCurve    rotationCurve;
		public float rotationCurveHeight = 90;
		[Header ("Scaling")]
		public bool  useScaling;
		public AnimationCurve    scalingCurve;
		public float scalingCurveHeight = 1;
	}
	public ColoringFeatures coloring = new ColoringFeatures ();
	[System.Serializable]
	public class ColoringFeatures
	{
		public enum ColorType {Image, CanvasGroup};
		public ColorType coloringType;
		public bool      colorElements;
		public AnimationCurve    curve;
		public Color centerColor = Color.white;
		public Color farColor    = new Color (1,1,1,0);
	}

	[Header ("Animation")]
	public AnimationCurve scrollingAnimCurve = Curves.CreateSmoothCurve ();

	[Header ("Feedback")]
	public bool  mute;
	[Range (0,1)]public float audioSpatialBlend;
	public Sounds  sounds = new Sounds ();
	[System.Serializable]
	public class Sounds
	{
		public AudioSource audioSource;
		public AudioClip scroll;
		public AudioClip start;
		public AudioClip stop;
		public AudioClip grab;
		public AudioClip release;
	}
	public ScrollVibrations vibration = new ScrollVibrations ();
	[System.Serializable]
	public class ScrollVibrations
	{
		[Range (0,3)]public int onScroll;
	}

	bool    touching;
	Vector2 oldTouchPos;
	Vector2 touchPos;
	Vector2 touchDelta;

	/// <summary>
	/// Added to every element's index position; each wrap changes it by one spacing.
	/// </summary>
	internal float    scrollValue;
	internal float    scrollSpeed;
	internal bool     resting;
	/// <summary>
	/// Recomputed as element count times spacing in every AdjustElements; half of it is the wrap
	/// limit on each side of zero.
	/// </summary>
	internal float    listWidth;

	internal List<ListElement> listElements = new List<ListElement> ();
	public class ListElement
	{
		public GameObject         gameObject;
		public RectTransform      rectTransform;
		public Vector2            position;
		/// <summary>
		/// Order in which the element was added; unlike its list position it does not change when
		/// elements wrap, so JumpToElement(int) finds elements by it.
		/// </summary>
		public int                baseIndex;
		public Image              image;
		public CanvasGroup        canvasGroup;
	}

	internal RectTransform rectTransform;

	internal bool    grabbed;
	internal Vector2 origGrabPos;			// to simulate grabbing
	/// <summary>
	/// Scroll value when the grab began; a drag sets scrollValue to this plus the mouse travel, and
	/// wraps shift it too so the drag stays continuous after a wrap.
	/// </summary>
	float   preGrabScrollValue;

	internal ListElement closestElement;

	void Awake ()
	{
		rectTransform = GetComponent <RectTransform> ();
	}
	
	void Start ()
	{
		// Children are collected here only when nothing was added earlier through AddElement.
		if (listElements.Count == 0)
			BuildList ();
	}

	void OnApplicationPause (bool pauseStatus)
	{
		scrollSpeed = 0;
	}

	#region Main Algorithm
	void FixedUpdate ()
	{
		// Wrap sound and vibration fire only while the speed is above 0.5, so slow settling wraps
		// are silent.
		AdjustElements (Mathf.Abs (scrollSpeed) > 0.5f);
		
		// Input and inertia are skipped during a scroll animation and whenever the fixed timestep
		// is 35 ms or longer.
		if (scrollingAnimation == false && Time.fixedDeltaTime < 35.0f / 1000.0f)
		{
			if (grabbed && interactable)
			{
				Vector2 tmpMousePos = Input.mousePosition;

				float tmpScrollingSensitivity = scrollingSensitivity;

				touchPos = Input.mousePosition;

				if (touching == false)
				{
					oldTouchPos = touchPos;
					touching = true;
				}

				if (touching == true)
				{
					float aspectRatio = (float)Screen.width / (float)Screen.height;
					// Used only for the release speed: on a 1920x1080 screen (aspect about 1.78)
					// with a 0.02 s step, a 10 px move gives 0.356, times slidingFactor 100 is a
					// speed of 35.6.
					touchDelta = (touchPos - oldTouchPos) * aspectRatio * Time.fixedDeltaTime;
					oldTouchPos = touchPos;

					switch (scrollType)
					{
						case ScrollType.Horizontal:
							// Position follows the absolute mouse travel since the grab, not
							// summed deltas; the speed is kept so that a release carries on with
							// momentum.
							scrollValue = preGrabScrollValue + (tmpMousePos.x - origGrabPos.x) * tmpScrollingSensitivity;
							scrollSpeed = touchDelta.x * slidingFactor;
							break;

						case ScrollType.Vertical:
							scrollValue = preGrabScrollValue + (tmpMousePos.y - origGrabPos.y) * tmpScrollingSensitivity;
							scrollSpeed = touchDelta.y * slidingFactor;
							break;
					}
				}

				// Release comes from polling the button, as there is no pointer-up handler.
				if (!Input.GetMouseButton (0))
					Release ();
			}
			else
			{
				scrollValue += scrollSpeed * Time.fixedDeltaTime ;
				// Exponential decay: with scrollDamping 2 and a 0.02 s step the speed loses 4%
				// each step.
				scrollSpeed -= scrollSpeed * scrollDamping * Time.fixedDeltaTime;
			}
		}

		closestElement = GetClosestElement ();

		if (closestElement != null)
		{
			// Resting needs the closest element within half a spacing of the center (the magnitude
			// includes the cross-axis effect offset) and a speed under the threshold.
			if (moveToClosestElement)
				resting = (Mathf.Abs (closestElement.rectTransform.anchoredPosition.magnitude) < spacing * 0.5f && Mathf.Abs (scrollSpeed) < restingThereshold);
			else
				resting = (Mathf.Abs (scrollSpeed) < restingThereshold);
		}
	}

	public void AdjustElements (bool useResponse = true)
	{
		listWidth = listElements.Count * spacing;

		for (int i = 0; i < listElements.Count; i ++)
		{
			var tmpEl = listElements [i];

			// remove if null
			
			if (!tmpEl.gameObject)
			{
				// A destroyed element's entry is removed from the list.
				RemoveElement (tmpEl);
				continue;
			}

			// set element's position

			var tmpPos = tmpEl.rectTransform.anchoredPosition;

			// With spacing 100, scrollValue -30 and no animation offset, index 2 lands at 170.
			float rawPos = i * spacing + scrollValue + scrollingAnimOffset;

			switch (scrollType)
			{
				case ScrollType.Horizontal:
					tmpPos.x = rawPos;
					// The cross-axis coordinate is rewritten only when usePosition is on; it
					// depends on the coordinate along the scroll axis.
					ElementEffects (ref tmpPos.y, tmpPos.x, tmpEl);
					break;

				case ScrollType.Vertical:
					tmpPos.y = rawPos;
					ElementEffects (ref tmpPos.x, tmpPos.y, tmpEl);
					break;
			}

			tmpEl.rectTransform.anchoredPosition = tmpPos;
			
			// check if OOB

			float limit = listWidth * 0.5f;
			
			// With 5 elements at spacing 100 the limit is 250; an element past it makes the last
			// element wrap to the front (or the first to the back), and the one-spacing shift in
			// scrollValue leaves every other element at the same coordinate on the next placement.
			switch (scrollType)
			{
				case ScrollType.Horizontal:
					if (tmpEl.rectTransform.anchoredPosition.x > limit)
						LoopForwards (useResponse);
					else if (tmpEl.rectTransform.anchoredPosition.x < -limit)
						LoopBackwards (useResponse);
					break;
				
				case ScrollType.Vertical:
					if (tmpEl.rectTransform.anchoredPosition.y > limit)
						LoopForwards (useResponse);
					else if (tmpEl.rectTransform.anchoredPosition.y < -limit)
						LoopBackwards (useResponse);
					break;
			}
		}

		// Uses the closest element found in the previous FixedUpdate.
		if (moveToClosestElement && scrollingAnimation == false && grabbed == false
			&& closestElement != null && closestElement.rectTransform)
		{
			var pos = closestElement.rectTransform.anchoredPosition.x;
			if (scrollType == ScrollType.Vertical)
				pos = closestElement.rectTransform.anchoredPosition.y;

			{
				// Pull grows near the center and is zero at one spacing or more: spacing 100, pos
				// 40, power 0.02 give diff 1.2, so the speed drops by 40*1.2*0.02 = 0.96 in that
				// step.
				float diff = Mathf.Max (0, spacing - Mathf.Abs (pos)) * moveToClosestPower;
				
				if (scrollSpeed > 0 && pos > spacing * 0.2f)  // ahora no caigas en la tentación del siguiente
					scrollSpeed += (moveToNextPower * Time.fixedDeltaTime);
				else if (scrollSpeed < 0 && pos < -spacing * 0.2f)
					scrollSpeed -= (moveToNextPower * Time.fixedDeltaTime);
				else
					scrollSpeed -= scrollSpeed * moveToClosestDamping * Time.fixedDeltaTime;

				scrollSpeed -= (pos * diff) * Time.fixedDeltaTime;
			}
		}
	}
	#endregion
	#region Element Efects
	private void ElementEffects (ref float newPos, float refPos, ListElement element)
	{
		// Maps a coordinate from -transformationDistance/2 to +transformationDistance/2 onto 0 to
		// 1; with 300, position 0 gives 0.5 and 150 gives 1.
		float percent = ((transformationDistance * 0.5f) + refPos) / transformationDistance;

		if (transforming.usePosition)
			newPos = transforming.positionCurve.Evaluate (percent) * transforming.positionCurveHeight;

		if (transforming.useRotation)
			element.rectTransform.rotation = Quaternion.Euler (0, 0,
			                                                   transforming.rotationCurve.Evaluate (percent) * transforming.rotationCurveHeight);

		if (transforming.useScaling)
			element.rectTransform.localScale = Vector3.one * transforming.scalingCurve.Evaluate (percent) * transforming.scalingCurveHeight;

		if (coloring.colorElements)
		{
			switch (coloring.coloringType)
			{
				case ColoringFeatures.ColorType.Image:
					if (element.image)
						element.image.color = Color.Lerp (coloring.farColor, coloring.centerColor, coloring.curve.Evaluate (percent));
					break;

				case ColoringFeatures.ColorType.CanvasGroup:
					if (element.canvasGroup)
						element.canvasGroup.alpha = Mathf.Lerp (coloring.farColor.a, coloring.centerColor.a, coloring.curve.Evaluate (percent));
					break;
			}
		}
	}
	#endregion
	#region Loop and Response
	private void LoopForwards (bool useResponse)
	{
		// The last element becomes the first; each other element's index rises by one and the
		// spacing subtracted cancels that, while the moved one jumps back by the full list width.
		ReorderElement (listElements.Count - 1, 0);
		scrollValue -= spacing;
		preGrabScrollValue -= spacing;
		
		if (useResponse)
			LoopResponse ();
	}

	private void LoopBackwards (bool useResponse)
	{
		// Removing index 0 first lets the decrement in ReorderElement turn Count into Count-1, so
		// the first element ends up last.
		ReorderElement (0, listElements.Count);
		scrollValue += spacing;
		preGrabScrollValue += spacing;
		
		if (useResponse)
			LoopResponse ();
	}

	public virtual void LoopResponse ()
	{
		if (sounds.scroll)
			PlaySound (sounds.scroll);
		

		if (vibration.onScroll > 0)
			Vibration.Impact (vibration.onScroll-1, false);
	}

	private void PlaySound (AudioClip clip)
	{
		if (sounds.audioSource)
		{
			sounds.audioSource.clip = clip;
			sounds.audioSource.Play ();
		}
		else
			Audio.PlayClipAt (clip, transform.position, 1, audioSpatialBlend, true);
	}
	#endregion
	#region Build List
	private void ReorderElement (int oldIndex, int newIndex)
	{
		var el = listElements [oldIndex];
		listElements.RemoveAt (oldIndex);
		// Removing the element shifts the later indices down by one, so the target index moves
		// down with them.
		if (newIndex > oldIndex)
			newIndex --;
		listElements.Insert (newIndex, el);
	}

	public void BuildList ()
	{
		listElements.Clear ();

		foreach (Transform child in transform)
		{
			if (child == transform)
				continue;
			
			var rect = child.GetComponent <RectTransform> ();
			if (rect)
				AddElement (child.GetComponent <RectTransform> ());
		}
	}

	public void RemoveAllElements ()
	{
		foreach (ListElement el in listElements)
		{
			if (el.gameObject)
				Destroy (el.gameObject);
		}
		listElements.Clear ();
	}

	public void AddElement (RectTransform newRect)
	{
		ListElement newElement = new ListElement () {
			rectTransform = newRect,
			gameObject = newRect.gameObject,
			image = newRect.GetComponent <Image> (),
			canvasGroup = newRect.GetComponent <CanvasGroup> (),
			baseIndex = listElements.Count
		};

		listElements.Add (newElement);
	}

	public void RemoveElement (GameObject targetRect)
	{
		foreach (ListElement el in listElements)
		{
			if (el.gameObject == targetRect)
			{
				listElements.Remove (el);
				// Leaving the loop is needed because removing from the list during a foreach would
				// throw on the next step.
				break;
			}
		}
	}
	public void RemoveElement (int targetIndex)
	{
		listElements.RemoveAt (targetIndex);
	}
	public void RemoveElement (ListElement targetElement)
	{
		listElements.Remove (targetElement);
	}
	#endregion
	#region Get Info
	/// <summary>
	/// Picks the live element with the smallest absolute coordinate along the scroll axis; null
	/// when no element qualifies.
	/// </summary>
	public ListElement GetClosestElement ()
	{
		ListElement el = null;
		float closestPos = float.PositiveInfinity;
		
		foreach (ListElement e in listElements)
		{
			if (!e.gameObject || !e.rectTransform)
				continue;
			
			float elPos = 0;
			switch (scrollType)
			{
				case ScrollType.Horizontal:
					elPos = e.rectTransform.anchoredPosition.x;
					break;
				case ScrollType.Vertical:
					elPos = e.rectTransform.anchoredPosition.y;
					break;
			}
			elPos = Mathf.Abs (elPos);

			if (elPos < closestPos)
			{
				el = e;
				closestPos = elPos;
			}
		}

		return el;
	}
	/// <summary>
	/// When base indexes repeat, the first match in list order wins.
	/// </summary>
	private ListElement GetElementByBaseIndex (int targetIndex)
	{
		ListElement target = null;
		foreach (ListElement e in listElements)
		{
			if (e.baseIndex == targetIndex)
			{
				target = e;
				break;
			}
		}

		return target;
	}
	public ListElement GetElement (GameObject targetGO)
	{
		ListElement target = null;
		foreach (ListElement e in listElements)
		{
			if (e.gameObject == targetGO)
			{
				target = e;
				break;
			}
		}

		return target;
	}
	#endregion
	#region Navigation
	public void JumpToElement (int targetIndex)
	{
		JumpToElement (GetElementByBaseIndex (targetIndex));
	}

	public void JumpToElement (ListElement targetElement)
	{
		if (targetElement == null)
			return;
		
		float distance;
		distance = targetElement.rectTransform.anchoredPosition.x;
		if (scrollType == ScrollType.Vertical)
			distance = targetElement.rectTransform.anchoredPosition.y;
		
		// Subtracting the target's current coordinate places it at zero on the next
		// AdjustElements; for a target at 230, scrollValue drops by 230.
		scrollValue -= distance;
		scrollSpeed = 0;
	}

	public void ScrollToElement (int targetIndex, float spinDuration, float spinDistance = 1000, float delay = 0)
	{
		if (scrollingAnimation)
			return;
		
		StartCoroutine (ScrollToElementCoroutine (targetIndex, spinDuration, spinDistance, delay));
	}

	/// <summary>
	/// Sets scrollingAnimation, which blocks grabs, input, inertia and snapping, then after 0.1 s
	/// centers the target, shifts the whole list by spinDistance and eases that offset back to zero
	/// along scrollingAnimCurve.
	/// </summary>
	private IEnumerator ScrollToElementCoroutine (int targetIndex, float spinDuration, float spinDistance, float delay)
	{
		scrollingAnimation = true;
		yield return new WaitForSeconds (0.1f);

		scrollSpeed = 0;
		JumpToElement (targetIndex);
		scrollingAnimOffset = spinDistance;
		
		if (delay > 0)
			yield return new WaitForSeconds (delay);

		float lerp = 0;
		while (lerp < 1)
		{
			// One step per fixed update: a 2 s spin at a 0.02 s step takes 100 steps.
			lerp += Time.fixedDeltaTime / spinDuration;
			scrollingAnimOffset = Mathf.Lerp (spinDistance, 0, scrollingAnimCurve.Evaluate (lerp));
			yield return new WaitForFixedUpdate ();
		}
		// Forces an exact zero, as the last step can overshoot lerp 1.
		scrollingAnimOffset = 0;
		scrollingAnimation = false;
	}

	public void SpinList (float val)
	{
		// Only sets the speed; decay and snapping in later fixed updates bring it to rest.
		scrollSpeed = val;
	}
	#endregion
	#region Input
	void Grab (Vector2 grabPos)
	{
		// Zeroing the speed below means a grab stops a spinning list.
		if (grabbed || !interactable || scrollingAnimation)
			return;
		
		origGrabPos = grabPos;
		preGrabScrollValue = scrollValue;
		scrollSpeed = 0;

		grabbed = true;
	}
	void Release ()
	{
		if (!grabbed)
			return;

		grabbed = false;
		// With touching false, the next grab resets oldTouchPos, so its first delta is zero.
		touching = false;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		if (!interactable || scrollingAnimation)
			return;

		// Uses Input.mousePosition rather than the event's position, matching what FixedUpdate
		// reads while dragging.
		Grab (Input.mousePosition);
	}
	#endregion
}
