/*
 * Follows the draw manager's selected node and forwards note changes to it, dropping its reference
 * when that node reports destruction.
 */
using UnityEngine;

public class SelectionManagerDecorator
{
	
	DrawManager drawManager;
	
	public SelectionManagerDecorator(DrawManager drawManager)
	{
		this.drawManager = drawManager;
		drawManager.NodeSelected += OnNodeSelected;
		Decorate(drawManager.SelectedNode);

	}

	void OnNodeSelected(Node node)
	{
		Decorate(node);
	}

	Node currentNode;
	void Decorate(Node node)
	{
		// Unsubscribing from the previous node first keeps at most one node subscribed.
		if (currentNode != null)
		{
			currentNode.NodeDestroyed -= OnNodeDestroyed;
		}
		
		currentNode = node;

		if (currentNode != null)
		{
			currentNode.NodeDestroyed += OnNodeDestroyed;
		}
	}

	void OnNodeDestroyed(Node node)
	{
		Decorate(null);
	}

	public void SetNote(int newNote)
	{
		// With no node selected, the note change is ignored.
		if(currentNode!=null) currentNode.SetNote(newNote);
	}
}
