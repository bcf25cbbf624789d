/*
 * Implements an on-screen joystick driven by pointer events. pointerDown shows the background and
 * knob centred on the touch, onDrag turns the drag offset into the input vector and moves the
 * knob, and pointerUp hides both. input is zero inside a small dead zone, and its length never
 * exceeds 1.
 */
using UnityEngine;

public class joystick : MonoBehaviour
{
	public bool touchDown;

	public bool autoConfigMaxDist;
	public float maxDist;

	public Vector2 input; //normalized

	public Vector2 deltaPos;
	public Vector2 startPos;
	public Vector2 endPos;
	public RectTransform joyBG;
	public RectTransform joyStick;
	// Update is called once per frame
	void Update()
    {
        
    }
	public void onDrag(UnityEngine.EventSystems.BaseEventData pointer)
	{
		UnityEngine.EventSystems.PointerEventData pointerInput = pointer as UnityEngine.EventSystems.PointerEventData;
		endPos = pointerInput.position;
		deltaPos = endPos - startPos;
		deltaPos = new Vector2(Mathf.Clamp(deltaPos.x, -maxDist, maxDist), Mathf.Clamp(deltaPos.y, -maxDist, maxDist));
		// Each axis is clamped first, so with maxDist 100 a drag of (150, 50) becomes (1, 0.5).
		Vector2 temp = new Vector2(deltaPos.x / maxDist, deltaPos.y / maxDist);

		if (temp.magnitude < .1f)
		{
			temp = Vector2.zero;
		}

		input = temp;
		// Corner drags such as (1, 1) have length 1.41, and normalizing brings them back onto the
		// unit circle.
		input = input.magnitude > 1 ? input.normalized : input;
		joyStick.localPosition = new Vector2(input.x * (joyBG.sizeDelta.x / 2), input.y * (joyBG.sizeDelta.y / 2));
	}

	public void pointerDown(UnityEngine.EventSystems.BaseEventData pointer)
	{
		UnityEngine.EventSystems.PointerEventData pointerInput = pointer as UnityEngine.EventSystems.PointerEventData;
		startJoy(pointerInput);
	}

	public void pointerUp()
	{
		endJoy();
	}
	void startJoy(UnityEngine.EventSystems.PointerEventData pointer)
	{

		startPos = pointer.position;
		joyBG.gameObject.SetActive(true);
		joyStick.gameObject.SetActive(true);
		joyStick.localPosition = Vector2.zero;
		joyBG.position = startPos;

		touchDown = true;
	}
	void endJoy()
	{

		joyBG.gameObject.SetActive(false);
		joyStick.gameObject.SetActive(false);

		touchDown = false;

	}
}
