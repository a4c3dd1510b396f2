/*
 * Builds a scrollable list of news entries, or shows an empty-state object when there are none,
 * and marks the news as read once the list is built. Each item is given the previous item, and the
 * panel content is refreshed again one second after showing ends.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class NewsWindowEvent : WindowEvent {
	public UIPanel panel;
	public WUIDraggablePanel dragPanel;
	public GameObject content;
	public GameObject noContent;
	public Transform root;
	public NewsItem source;

	public override void OnInit() {
		NewsInfo[] infos = News.GetItems();
		if (infos.Length > 0) {
			content.SetActive(true);
			noContent.SetActive(false);

			NewsItem prev = null;
			int i = 0;
			foreach (var info in infos) {
				NewsItem item = MonoBehaviourExt.Instantiate<NewsItem>(source);
				item.SetParent(root);
				// Names run Item00001, Item00002 and so on, zero-padded to five digits so they
				// sort in order.
				item.name = "Item" + (++i).ToString("00000");

				item.Init(panel, dragPanel, prev, info);

				prev = item;
			}

			News.SetRead();

			dragPanel.UpdateContent();
		} else {
			content.SetActive(false);
			noContent.SetActive(true);
		}
	}

	public override void OnShowEnd(Window window) {
		StartCoroutine(UpdatePanel());
	}

	private IEnumerator UpdatePanel() {
		yield return new WaitForSeconds(1.0f);

		dragPanel.UpdateContent();
	}
}
