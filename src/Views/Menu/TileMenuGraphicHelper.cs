/*
 * Receives pointer enter, exit and down events on its own object and forwards each one unchanged
 * to the assigned TileMenuGraphic, so this object's hit area drives that graphic.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Views.Menu
{
	public class TileMenuGraphicHelper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
	{
		public TileMenuGraphic tileMenuGraphic;

		public void OnPointerEnter(PointerEventData eventData)
		{
			tileMenuGraphic.OnPointerEnter(eventData);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			tileMenuGraphic.OnPointerExit(eventData);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			tileMenuGraphic.OnPointerDown(eventData);
		}
	}
}
