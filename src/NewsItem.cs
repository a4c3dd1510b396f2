/*
 * Fills a news entry from its info and anchors it below the previous entry's anchor widget, so
 * entries stack in order. The first entry is not anchored. The action button appears only when the
 * info has a link, which a click then opens.
 */
using UnityEngine;

public class NewsItem : MonoBehaviourExt {

	public UIStretch stretch;
	public UIAnchor anchor;
	public UIDragPanelContents panelContents;
	public UIWidget anchorTo;
	public UILabel header;
	public UILabel text;
	public GameObject buttonContainer;
	public UILabel buttonCaption;
	
	private string link;

	public void Init(UIPanel panel, WUIDraggablePanel dragPanel, NewsItem prevItem, NewsInfo info) {

		this.stretch.panelContainer = panel;
		this.panelContents.wdraggablePanel = dragPanel;

		// The first item has no predecessor, so its anchor is disabled and it stays where it was
		// placed.
		if (prevItem == null) {

			this.anchor.enabled = false;

		} else {

			this.anchor.enabled = true;
			this.anchor.widgetContainer = prevItem.anchorTo;

		}

		this.header.text = info.title;
		this.text.text = info.text;

		if (string.IsNullOrEmpty(info.buttonLink) == false) {

			this.buttonContainer.SetActive(true);
			this.buttonCaption.text = info.buttonCaption;
			this.link = info.buttonLink;

		} else {

			this.buttonContainer.SetActive(false);

		}

	}

	public void OnClick() {

		// Opens the link stored by Init.
		Application.OpenURL(this.link);

	}

}
