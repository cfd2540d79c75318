/*
 * Runs an on-screen joystick driven by pointer events. OnPointerDown sets isDrag and then calls
 * OnDrag, so only a drag that began on this joystick moves it. OnDrag turns the pointer into an
 * input vector inside the unit circle and moves the ball image to match. OnPointerUp clears the
 * input and recentres the ball. Listeners are told through the three UnityEvents, and Horizontal
 * and Vertical return the current input. SetType switches between a fixed joystick that is always
 * shown and a dynamic one that stays hidden until touched.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TanksMP;

public class dmJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler {
    [SerializeField]
    public OnTouchStartHandler onTouchStart;
    [SerializeField]
    public OnTouchUpHandler onTouchUp;
    [SerializeField]
    public OnMoveHandler onMove;
    private Image ImageBackground;
    public Image ImageBall;
    private Vector3 inputVector;
    public CanvasGroup canvasGroup;
    public bool hideAtRelease = false;
    public bool isDrag = false;
    public bool isDynamicType = false;
    public Image TouchZone;

    public Vector2 lastTouchUpPos;

    private void Start() {
        ImageBackground = GetComponent<Image>();
        // Takes the ball from the first child at start, replacing any Image set in the inspector.
        ImageBall = transform.GetChild(0).GetComponent<Image>();
        if (hideAtRelease) {
            canvasGroup.alpha = 0.0f;
        }
    }

    public void ReleaseJoystick() {
        isDrag = false;
        inputVector = Vector3.zero;
        ImageBall.rectTransform.anchoredPosition = Vector2.zero;

        if (hideAtRelease) {
            canvasGroup.alpha = 0.0f;
        }
    }


    public void SetType(bool isDynamic) {
        isDynamicType = isDynamic;
        if (isDynamic) {
            // Dynamic mode places the parent at (-100, -100), turns on the touch zone and hides
            // the joystick until a press shows it again.
            transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100, -100);
            hideAtRelease = true;
            TouchZone.enabled = true; 
            canvasGroup.alpha = 0.0f;
        }
        else {
            transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(90, 90);
            hideAtRelease = false;
            TouchZone.enabled = false;
            canvasGroup.alpha = 1.0f;
        }
    }

    public virtual void OnDrag(PointerEventData eventData) {
        if (isDrag == false) {
            return;
        }
        Vector2 pos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(ImageBackground.rectTransform, eventData.position, eventData.pressEventCamera, out pos)) {
            // Dividing by the background size and then doubling maps the local point to about -1
            // to 1 on each axis when the pivot is centred. For example, x = 50 on a background 200
            // wide gives 0.25, doubled to 0.5.
            pos.x = (pos.x / ImageBackground.rectTransform.sizeDelta.x);
            pos.y = (pos.y / ImageBackground.rectTransform.sizeDelta.y);

            inputVector = new Vector3(pos.x * 2, pos.y * 2, 0);
            // Keeps the input inside the unit circle: (0.8, 0.8) has magnitude about 1.13, so it
            // is normalized to about (0.707, 0.707).
            inputVector = (inputVector.magnitude > 1.0f) ? inputVector.normalized : inputVector;

            // At full deflection the ball sits size / 2.5 from the centre, which is 80 units on a
            // background 200 wide.
            ImageBall.rectTransform.anchoredPosition = new Vector2(inputVector.x * (ImageBackground.rectTransform.sizeDelta.x / 2.5f), inputVector.y * (ImageBackground.rectTransform.sizeDelta.y / 2.5f));

            onMove.Invoke();
        }
    }

    public virtual void OnPointerUp(PointerEventData eventData) {
        isDrag = false;
        inputVector = Vector3.zero;
        ImageBall.rectTransform.anchoredPosition = Vector3.zero;
        if (hideAtRelease) {
            canvasGroup.alpha = 0.0f;
        }

        // Saves the screen position of the release so onTouchUp listeners can read it.
        lastTouchUpPos.x = eventData.position.x;
        lastTouchUpPos.y = eventData.position.y;

        onTouchUp.Invoke();

    }

    public virtual void OnPointerDown(PointerEventData eventData) {
        isDrag = true;
        onTouchStart.Invoke();
        // Calls OnDrag only after isDrag is set, so the press point sets the input at once rather
        // than waiting for the first drag event.
        OnDrag(eventData);

        if (hideAtRelease) {
            canvasGroup.alpha = 1.0f;
        }
    }

    public float Horizontal() {
        // Values under 0.001 in size count as zero, so tiny leftover offsets do not register as
        // movement.
        if (Mathf.Abs(inputVector.x) < 0.001) {
            return 0;
        }
        return inputVector.x;
    }

    public float Vertical() {
        if (Mathf.Abs(inputVector.y) < 0.001) {
            return 0;
        }
        return inputVector.y;
    }

    [System.Serializable]
    public class OnTouchStartHandler : UnityEvent { }

    [System.Serializable]
    public class OnTouchUpHandler : UnityEvent { }

    [System.Serializable]
    public class OnMoveHandler : UnityEvent { }

}
