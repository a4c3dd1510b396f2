/*
 * A combo slot's view: Init sets the icon, its alpha and which highlight and combo containers
 * show, and hides the result marks; SetSuccess and SetFailed then show one result mark, but only
 * for slots that received an icon.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ComboItem : GridItem
{
	public UIWidget[] widgets;
	public GameObject notHighlightedContainer;
	public GameObject highlightedContainer;
	public GameObject hasComboContainer;
	public GameObject successContainer;
	public GameObject failedContainer;
	public UISprite icon;

	private bool hasContent = false;

	public void Init(Icon icon, bool hasCombo, bool highlighted, float alpha)
	{
		// Remembers whether an icon was given, which gates the result marks.
		hasContent = false;
		if (icon != null)
			hasContent = true;

		UISprite.Set(this.icon, icon, true);
		this.icon.alpha = alpha;

		notHighlightedContainer.SetActive(!highlighted);
		highlightedContainer.SetActive(highlighted);
		hasComboContainer.SetActive(hasCombo);
		successContainer.SetActive(false);
		failedContainer.SetActive(false);
	}

	public void SetSuccess()
	{
		if (!hasContent)
			return;

		hasComboContainer.SetActive(false);
		successContainer.SetActive(true);
		failedContainer.SetActive(false);
	}

	public void SetFailed()
	{
		if (!hasContent)
			return;

		hasComboContainer.SetActive(false);
		successContainer.SetActive(false);
		failedContainer.SetActive(true);
	}
}
