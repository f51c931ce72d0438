/// <summary>
/// A player's selectable element on the match screen; an ability used through it deselects the
/// player again.
/// </summary>
public interface PlayerUIElement {

	void DeselectPlayer();
}
