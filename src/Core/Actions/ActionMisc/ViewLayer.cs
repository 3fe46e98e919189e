/*
 * Gathers ViewLayerElement components and reports whether any is visible. Elements register
 * themselves and call Refresh when their visibility changes, and the main menu reads IsVisible to
 * hide its labels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ViewLayer : MonoBehaviour
	{
		private readonly List<ViewLayerElement> layerElements = new List<ViewLayerElement>();

		private bool isVisible;

		public bool IsVisible => isVisible;

		public void Refresh()
		{
			// The result is cached until the next Refresh and is false when the list is empty.
			isVisible = layerElements.Any((ViewLayerElement v) => v.IsVisible);
		}

		public void AddElement(ViewLayerElement element)
		{
			layerElements.Add(element);
		}

		public void RemoveElement(ViewLayerElement element)
		{
			layerElements.Remove(element);
		}
	}
}
