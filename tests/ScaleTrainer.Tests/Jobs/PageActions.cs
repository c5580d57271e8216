using System;
using System.Linq;
using ralnoVel.Core.Control;
using Xamarin.Forms;

namespace ScaleTrainer.Tests.Jobs
{
    /// <summary>What a person does on the current page (toolbar, list rows, picker) and in the side menu; what the program prints meanwhile.</summary>
    static class PageActions
    {
        /// <summary>Taps the toolbar item (by text or icon name).</summary>
        public static void Toolbar(this StartedApp app, string textOrIcon)
        {
            var item = app.Run(() => app.Activity.CurrentPage.ToolbarItems.Single(t => t.Text == textOrIcon || t.IconImageSource is FileImageSource f && f.File == textOrIcon));
            app.Run(() => item.Command.Execute(item.CommandParameter));
        }

        /// <summary>The shown list's items.</summary>
        public static T[] Items<T>(this StartedApp app)
        {
            return app.Run(() => app.Shown<ListView>().Single().ItemsSource.Cast<object>().OfType<T>().ToArray());
        }

        /// <summary>Taps the row of the shown list whose item matches.</summary>
        public static void Select<T>(this StartedApp app, Func<T, bool> match)
        {
            var list = app.Shown<ListView>().Single();
            app.Run(() => list.SelectedItem = list.ItemsSource.OfType<T>().First(match));
        }

        /// <summary>The row of the shown list whose item matches, as the list shows it.</summary>
        public static Cell Row<T>(this StartedApp app, Func<T, bool> match)
        {
            var list = app.Shown<ListView>().Single();
            return app.Run(() =>
            {
                var items = list.ItemsSource.Cast<object>().ToList();
                return ((ITemplatedItemsView<Cell>)list).TemplatedItems[items.IndexOf(items.OfType<T>().First(match))];
            });
        }

        /// <summary>Long-presses the row whose item matches and chooses its context action with the text.</summary>
        public static void ContextAction<T>(this StartedApp app, Func<T, bool> match, string text)
        {
            var row = app.Row(match);
            app.Run(() => ((IMenuItemController)row.ContextActions.Single(m => m.Text == text)).Activate());
        }

        /// <summary>True when the row shows its tick (the current one).</summary>
        public static bool Ticked<T>(this StartedApp app, Func<T, bool> match)
        {
            var row = (ViewCell)app.Row(match);
            return app.Run(() => StartedApp.Descendants(row.View).OfType<Image>().Single().IsVisible);
        }

        /// <summary>Taps the shown tile (a clickable stack, as on Home) with the label.</summary>
        public static void TapTile(this StartedApp app, string label)
        {
            var tile = app.Shown<ClickableStackLayout>().Last(t => t.Children.OfType<Label>().Any(l => l.Text == label));
            app.Run(() => tile.ClickCommand.Execute(null));
        }

        /// <summary>Taps the shown image button (tinted image) with the file name, e.g. "add".</summary>
        public static void TapImage(this StartedApp app, string file)
        {
            var image = app.Shown<TintedImage>().Single(i => ((FileImageSource)i.Source).File == file);
            app.Run(() => image.Command.Execute(null));
        }

        /// <summary>Taps the shown choice (radio button) with the text, as in a picker popup.</summary>
        public static void Choose(this StartedApp app, string text)
        {
            var choice = app.Shown<RadioButton>().Single(r => (string)r.Content == text);
            app.Run(() => choice.IsChecked = true);
        }

        static ListView OpenMenu(StartedApp app)
        {
            var root = (MasterDetailPage)Application.Current.MainPage;
            root.IsPresented = true;
            return StartedApp.Descendants(root.Master).OfType<ListView>().Single();
        }

        /// <summary>Opens the side menu, reads its items and closes it.</summary>
        public static ralnoVel.Core.Model.MasterPageItem[] MenuItems(this StartedApp app)
        {
            return app.Run(() =>
            {
                var items = OpenMenu(app).ItemsSource.Cast<ralnoVel.Core.Model.MasterPageItem>().ToArray();
                ((MasterDetailPage)Application.Current.MainPage).IsPresented = false;
                return items;
            });
        }

        /// <summary>Opens the side menu and chooses the item with the title.</summary>
        public static void Menu(this StartedApp app, string title)
        {
            app.Run(() =>
            {
                var list = OpenMenu(app);
                list.SelectedItem = list.ItemsSource.Cast<ralnoVel.Core.Model.MasterPageItem>().Single(m => m.Title == title);
            });
        }

        /// <summary>What the program prints (what a person would see or Android is handed) while the action runs.</summary>
        public static string Printed(this StartedApp app, Action action)
        {
            using var printed = new Printed();
            action();
            return string.Join(Environment.NewLine, printed.Lines);
        }

        /// <summary>Back to Home by way of another page, so Home reads the database again as it appears.</summary>
        public static void HomeAgain(this StartedApp app)
        {
            app.Home();
            app.Menu(ralnoVel.Core.Resources.CoreStrings.BtnSettings);
            app.Home();
        }

        /// <summary>Sets the phone's region, e.g. "de-DE" (the ad-consent rules follow it); null sets it back.</summary>
        public static void Region(this StartedApp app, string culture)
        {
            app.Run(() =>
            {
                deviceCulture ??= System.Globalization.CultureInfo.CurrentCulture;
                System.Globalization.CultureInfo.CurrentCulture = culture == null ? deviceCulture : new System.Globalization.CultureInfo(culture);
                System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
            });
        }

        static System.Globalization.CultureInfo deviceCulture;
    }
}
