/*
 * Mirrors the visibility of the View on the same object into a ViewLayer: Awake registers with the
 * layer and subscribes to visibility changes, each change stores the new state and refreshes the
 * layer, and OnDestroy unregisters and unsubscribes.
 */
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	[RequireComponent(typeof(View))]
	public class ViewLayerElement : MonoBehaviour
	{
		/// <summary>
		/// Assigned in the inspector; Awake and OnDestroy use it directly.
		/// </summary>
		[SerializeField]
		private ViewLayer viewLayer;

		private View view;

		private bool isVisible;

		public bool IsVisible => isVisible;

		private void OnVisibleChange(IView view)
		{
			isVisible = view.Visible;
			viewLayer.Refresh();
		}

		private void Awake()
		{
			this.view = GetComponent<View>();
			viewLayer.AddElement(this);
			View view = this.view;
			view.OnVisibleChange = (System.Action<IView>)System.Delegate.Combine(view.OnVisibleChange, new System.Action<IView>(OnVisibleChange));
		}

		private void OnDestroy()
		{
			// The layer's cached IsVisible is not recomputed here and only changes on its next
			// Refresh.
			viewLayer.RemoveElement(this);
			View view = this.view;
			// A new delegate to the same method and target compares equal to the one added in
			// Awake, so Delegate.Remove takes that handler out.
			view.OnVisibleChange = (System.Action<IView>)System.Delegate.Remove(view.OnVisibleChange, new System.Action<IView>(OnVisibleChange));
		}
	}
}
