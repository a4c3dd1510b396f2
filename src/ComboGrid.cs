/*
 * Shows the current combo sequence as a row of up to five ComboItem slots in a grid. OnInit first
 * creates the five slots hidden, and on later calls shows one slot per sequence item with the
 * selected icons; OnLengthChanged shows or hides slots when the length changes, OnRegisterId
 * refreshes icons with a faded preview of the next id, and OnSuccess and OnFailed mark every slot.
 */
using System.Collections.Generic;

public class ComboGrid : GridController
{
	private bool initedItems;
	
	private List<ComboItem> uiItems = new List<ComboItem>();

	public void OnLengthChanged(int newLength, TaskInfo.Id nextId)
	{
		var maxPerLine = grid.maxPerLine;
		// A zero maxPerLine leaves the grid and its count unchanged.
		if (maxPerLine == 0)
		{
			return;
		}
		else if (newLength < maxPerLine)
		{
			// Hides from the old count down to the new one, e.g. going from 5 to 3 hides indices 4
			// and 3.
			for (int i = maxPerLine; i > newLength; i--)
				grid.HideGridItem(i - 1, () => {UpdateContent();});
		} 
		else if (newLength > maxPerLine)
		{
			for (int i = maxPerLine; i < newLength; i++)
				grid.ShowGridItem(i, () => {UpdateContent();});
		}

		grid.maxPerLine = newLength;

		UpdateContent();
	}

	public void OnRegisterId()
	{
		var sequence = Combo.GetCurrentSequence();
		if (sequence != null)
		{
			var selectedItems = sequence.GetSelectedItems();

			int selectedLength = selectedItems.Count;
			int sequenceIndex = 0;
			foreach (var item in uiItems)
			{
				bool hasCombo = Combo.HasLength(sequenceIndex + 1);
				// Highlights the selected slots plus the one right after them, e.g. with 2
				// selected, indices 0 to 2 are highlighted, and index 2 shows the next id at 0.3
				// alpha unless the next id is Combo.
				bool highlight = sequenceIndex <= selectedLength;
				CombosInfo.Item info = null;
				float alpha = 1f;

				if (highlight)
				{
					bool needNextItem = sequence.GetNextId() != TaskInfo.Id.Combo;
					
					if (sequenceIndex < selectedLength)
					{
						info = Combo.GetIdInfo(selectedItems[sequenceIndex]);
					}
					else if (needNextItem)
					{
						info = Combo.GetIdInfo(sequence.GetNextId());
						alpha = 0.3f;
					}
				}
				
				item.Init(info != null ? info.GetIcon() : null, hasCombo, highlight, alpha);

				sequenceIndex++;
			}

			UpdateContent();
		}
	}

	public void OnSuccess()
	{
		foreach (var item in uiItems)
		{
			item.SetSuccess();
		}
	}

	public void OnFailed()
	{
		foreach (var item in uiItems)
		{
			item.SetFailed();
		}
	}
	
	private void OnClear() 
	{
		uiItems.Clear();
		Clear();
	}

	override public void OnInit()
	{
		var maxLength = 5;

		if (initedItems)
		{
			int selectedLength = 0;
			int sequenceLength = 0;
			var sequence = Combo.GetCurrentSequence();

			if (sequence != null)
			{
				var selectedItems = sequence.GetSelectedItems();
				var idItems = sequence.GetItems();

				selectedLength = selectedItems.Count;
				sequenceLength = idItems.Length;
				
				for (int i = 0; i < maxLength; i++)
				{
					if (i < sequenceLength)
					{
						bool hasCombo = Combo.HasLength(i + 1);
						// Unlike OnRegisterId, only items already selected are highlighted here,
						// with no preview.
						bool highlight = i < selectedLength;
						CombosInfo.Item info = null;

						if (highlight)
						{
							info = Combo.GetIdInfo(selectedItems[i]);
						}

						uiItems[i].Init(info != null ? info.GetIcon() : null, hasCombo, highlight, 1f);

						grid.ShowGridItem(i, () => {UpdateContent();});
					}
					else
					{
						grid.HideGridItem(i, () => {UpdateContent();});
					}
				}

				grid.maxPerLine = sequenceLength;
			}
			
			UpdateContent();
		}
		else
		{
			initedItems = true;

			// Clears any previous slots before the five are created.
			OnClear();

			for (int i = 0; i < maxLength; ++i)
			{
				var item = CreateItemInstance<ComboItem>();
				uiItems.Add(item);

				grid.HideGridItem(i, () => {UpdateContent();});
			}

			grid.maxPerLine = maxLength;
			
			UpdateContent();
		}
	}
}
