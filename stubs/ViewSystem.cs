// Replacement for the outside view system: a view that can be shown or hidden and tells its
// listeners when its visibility changes.
using System;
using UnityEngine;

namespace valrovia.ViewSystem
{
    public interface IView
    {
        bool Visible { get; }
    }

    public class View : MonoBehaviour, IView
    {
        bool visible;

        public Action<IView> OnVisibleChange;

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                OnVisibleChange?.Invoke(this);
            }
        }
    }
}
