/*
 * Builds one RadioButton per ItemsSource item and rebuilds all of them whenever ItemsSource is
 * replaced. It keeps SelectedIndex and the checked button in step both ways: setting the index
 * checks the matching button, and a check writes the index back and raises CheckedChanged.
 * TextColor and FontSize are copied onto every button whenever they change or the buttons are
 * rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ralnoVel.Core.Control.XLabs
{
    /// <summary>
    /// One radio button per item of ItemsSource, showing the item's text. Checking one reports its
    /// index through CheckedChanged; SelectedIndex checks one from code, -1 none.
    /// </summary>
    public class BindableRadioGroup : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BindableRadioGroup),
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).CreateButtons());

        /// <summary>
        /// The default of -1, like any index outside the items, leaves every button unchecked.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(BindableRadioGroup), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).CheckSelected());

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BindableRadioGroup), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).StyleButtons());

        /// <summary>
        /// -1 means unset: StyleButtons changes no button's font size unless this value is above 0.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(BindableRadioGroup), -1d,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).StyleButtons());

        readonly List<RadioButton> _buttons = new List<RadioButton>();
        /// <summary>
        /// A new GUID per instance, so two groups on one page never uncheck each other's buttons.
        /// </summary>
        readonly string _groupName = Guid.NewGuid().ToString();

        public event EventHandler<int> CheckedChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        void CreateButtons()
        {
            // Runs only when ItemsSource is replaced; a null source leaves the group empty.
            Children.Clear();
            _buttons.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                // Captured per button so the handler reports the button's creation position, e.g.
                // 2 for the third item.
                var index = _buttons.Count;
                var button = new RadioButton { Content = item?.ToString(), GroupName = _groupName };
                button.CheckedChanged += (sender, e) =>
                {
                    // Only the newly checked button acts. Checks made by CheckSelected also pass
                    // through here, so CheckedChanged fires for selections made from code too.
                    if (e.Value)
                    {
                        SelectedIndex = index;
                        CheckedChanged?.Invoke(this, index);
                    }
                };
                _buttons.Add(button);
                Children.Add(button);
            }
            // New buttons start without the group's colour, size and selection, so both of these
            // run after every rebuild.
            StyleButtons();
            CheckSelected();
        }

        void CheckSelected()
        {
            for (int i = 0; i < _buttons.Count; i++)
                _buttons[i].IsChecked = i == SelectedIndex;
        }

        void StyleButtons()
        {
            foreach (var button in _buttons)
            {
                button.TextColor = TextColor;
                if (FontSize > 0)
                    button.FontSize = FontSize;
            }
        }
    }
}
