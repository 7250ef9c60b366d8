using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace StationSlotDustbin
{
    // Passes a left click on its object on to OnClick.
    public class ClickRelay : MonoBehaviour, IPointerClickHandler
    {
        public Action OnClick;

        public void OnPointerClick(PointerEventData e)
        {
            // Right and middle clicks are ignored, and a null OnClick does nothing.
            if (e.button == PointerEventData.InputButton.Left)
            {
                OnClick?.Invoke();
            }
        }
    }
}
