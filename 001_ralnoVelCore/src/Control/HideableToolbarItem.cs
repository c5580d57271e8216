using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    /// <summary>
    /// A toolbar item that shows or hides itself by adding itself to or removing itself from
    /// ItemParent's toolbar as IsVisibleExt changes.
    /// </summary>
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleExtProperty = BindableProperty.Create(nameof(IsVisibleExt), typeof(bool), typeof(HideableToolbarItem), true,
            propertyChanged: (bindable, oldValue, newValue) => ((HideableToolbarItem)bindable).UpdateVisibility());

        public static readonly BindableProperty ItemParentProperty = BindableProperty.Create(nameof(ItemParent), typeof(Page), typeof(HideableToolbarItem),
            propertyChanged: (bindable, oldValue, newValue) => ((HideableToolbarItem)bindable).UpdateVisibility());

        public bool IsVisibleExt
        {
            get { return (bool)GetValue(IsVisibleExtProperty); }
            set { SetValue(IsVisibleExtProperty, value); }
        }

        public Page ItemParent
        {
            get { return (Page)GetValue(ItemParentProperty); }
            set { SetValue(ItemParentProperty, value); }
        }

        bool _removed;

        /// <summary>
        /// Only an item the toolbar holds is removed, and only one removed here is added back.
        /// </summary>
        void UpdateVisibility()
        {
            var items = ItemParent?.ToolbarItems;
            if (items == null)
                return;
            if (!IsVisibleExt && items.Contains(this))
            {
                items.Remove(this);
                _removed = true;
            }
            else if (IsVisibleExt && _removed)
            {
                items.Add(this);
                _removed = false;
            }
        }

        /// <summary>
        /// An item hidden before the page's XAML added it to the toolbar is removed once the
        /// toolbar has finished adding it.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null && !IsVisibleExt)
                Device.BeginInvokeOnMainThread(UpdateVisibility);
        }
    }
}
