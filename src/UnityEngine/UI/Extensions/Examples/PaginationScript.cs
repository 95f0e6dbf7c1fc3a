using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions.Examples
{
	/// <summary>
	/// A click on this object jumps the assigned HorizontalScrollSnap straight to a fixed page
	/// index.
	/// </summary>
	public class PaginationScript : MonoBehaviour, IPointerClickHandler
	{

		public HorizontalScrollSnap hss;
		// to what page this button should scroll to
		public int Page;

		public void OnPointerClick(PointerEventData eventData)
		{
			// if a HorizontalScrollSnap is attached, let it scroll to the specified page
			if (hss != null) 
			{
				hss.GoToScreen (Page);
			}
		}

	}
}
