/*
 * Connects UGUI pointer and drag events to Action properties that can be assigned from elsewhere,
 * so other code can react without implementing the handler interfaces. Each handler calls its
 * matching action with no arguments and discards the PointerEventData. A handler does nothing
 * while its action is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ETModel
{
    public class UGUITriggerProxy : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {

        /// <summary>
        /// These are plain properties: assigning with = replaces any earlier delegate, while +=
        /// adds to the chain.
        /// </summary>
        public System.Action OnBeginDragEvent { get; set; }

        public System.Action OnEndDragEvent { get; set; }

        public System.Action OnPointerEnterEvent { get; set; }

        public System.Action OnPointerExitEvent { get; set; }

        public System.Action OnPointerDownEvent { get; set; }

        public System.Action OnPointerUpEvent { get; set; }

        public System.Action OnPointerClickEvent { get; set; }

        /// <summary>
        /// Only the start and end of a drag are forwarded, with no event for each movement in
        /// between.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (OnBeginDragEvent != null)
            {
                OnBeginDragEvent();
            }

        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (OnEndDragEvent != null)
            {
                OnEndDragEvent();
            }
        }

        /// <summary>
        /// Unity's EventSystem sends a click only when the press and the release land on the same
        /// object, so a press that drags off fires Down and Up but not Click.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnPointerClickEvent != null)
            {
                OnPointerClickEvent();
            }
        }

        /// <summary>
        /// Down and Up come from every press, so a full tap fires Down, then Up, then Click, in the
        /// order the EventSystem sends them.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (OnPointerDownEvent != null)
            {
                OnPointerDownEvent();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (OnPointerEnterEvent != null)
            {
                OnPointerEnterEvent();
            }

        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (OnPointerExitEvent != null)
            {
                OnPointerExitEvent();
            }

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (OnPointerUpEvent != null)
            {
                OnPointerUpEvent();
            }

        }
    }
}
