/*
 * On-screen joystick. Pointer down turns on tracking and stores the event camera. While tracking,
 * Update moves the knob to the pointer and pulls it back to the rim when it is farther than half
 * the background width. It broadcasts the unit direction whenever that changes. Pointer up stops
 * tracking, re-centers the knob and broadcasts the release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ETModel
{
    /// <summary>
    /// UI摇杆
    /// </summary>
    [RequireComponent(typeof(AspectRatioFitter))]
    public class UIJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public RectTransform Background;
        public RectTransform Knob;
        public float offset;
        private Vector2 PointPosition;
        private Vector2 lastPosition;
        private Camera m_Camera;
        private bool bIsEnabled;

        public void Awake()
        {
        }

        private Vector3 GetTouchPosition()
        {
            return Input.mousePosition;
        }

        public void Update()
        {
            if (!bIsEnabled)
            {
                return;
            }

            var pos = GetTouchPosition();
            // A mouse position of exactly zero is treated as no input, and the frame is skipped.
            if (pos == Vector3.zero)
               return;
            Vector2 Position = Background.position;
            PointPosition = m_Camera.ScreenToWorldPoint(pos);
            Knob.position = PointPosition;
            // The direction is a unit vector from the background centre to the pointer, for
            // example 3 right and 4 up gives (0.6, 0.8).
            PointPosition = (PointPosition - Position).normalized;
            Position = Knob.anchoredPosition3D;
            
            // With a background width of 200 the limit is 100: a knob at anchored (150, 0) is
            // reset to direction × 100, that is (100, 0). The anchored position is measured from
            // the knob's anchors.
            if (Position.magnitude > Background.rect.width*0.5f)
            {
                Knob.anchoredPosition3D = PointPosition * Background.rect.width * 0.5f;
            }

            if (lastPosition != PointPosition)
            {
                lastPosition = PointPosition;
                // Broadcasting only on change means a still pointer sends nothing new. The value
                // is direction only, with no distance magnitude.
                Game.EventManager.BroadcastEvent("UI_JOYSTICK_VALUE",new Vector2(PointPosition.x,PointPosition.y));
            } 
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            bIsEnabled = true;
            m_Camera = eventData.enterEventCamera;
            Game.EventManager.BroadcastEvent("UI_JOYSTICK_DOWN");
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            bIsEnabled = false;
            PointPosition = new Vector2(0, 0);
            Game.EventManager.BroadcastEvent("UI_JOYSTICK_UP");
            Knob.transform.position = Background.position;
        }
    }
}
