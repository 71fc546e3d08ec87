using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A button that raises OnClickAction when clicked.
/// </summary>
public class SFShopButton : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent OnClickAction = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClickAction.Invoke();
    }
}
