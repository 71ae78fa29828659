// Stand-in for Unity's UI, event-system and UnityEvent delegate types (the Unity engine cannot run here): the
// widgets are plain behaviours; pointer events reach handlers only when a caller invokes them.
namespace UnityEngine.UI
{
    /// <summary>
    /// Empty in this stub, while Unity's Image, Text, Button, Toggle and InputField expose members
    /// such as sprite, text, onClick and isOn.
    /// </summary>
    public class Image : MonoBehaviour
    {
    }

    public class Text : MonoBehaviour
    {
    }

    public class Button : MonoBehaviour
    {
    }

    public class Toggle : MonoBehaviour
    {
    }

    public class InputField : MonoBehaviour
    {
    }

    public class AspectRatioFitter : MonoBehaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Camera enterEventCamera { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
