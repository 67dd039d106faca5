using UnityEngine.Events;

/**
 * Defines a behaviour for an Item of a dropbaox.
 */
public interface IDropDownListElement<ITEM, EVENT> where EVENT : UnityEvent<ITEM> {

	/// <summary>
	/// Event raised with this element's item when it is selected.
	/// </summary>
	EVENT OnSelectEvent {
		get;
	}

	/**
	 * Method that is executed when this item becomes the selected one.
	 */
	void OnSelected();

	/**
	 * Method that is executed when this item is not the selected one.
	 */
	void OnDeselected();

}
