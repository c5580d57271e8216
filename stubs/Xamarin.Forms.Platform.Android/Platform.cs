// Stand-in for Xamarin.Forms.Platform.Android's Platform: hosts the app's pages as the Android
// renderers would, without drawing them. It is the view the activity shows; once the window is
// laid out it lays the pages out at the size of the content view (in dp), sends Appearing and
// Disappearing as pages come into view and leave it (main page, modal pages, the current page of a
// NavigationPage or TabbedPage, the flyout and detail of a MasterDetailPage), turns Back into the
// top page's SendBackButtonPressed, gives every element in the pages a renderer when one is named
// by [assembly: ExportRenderer] (SetElement, so it hears OnElementChanged) and prints each page
// shown ("[page] Name").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform : FrameLayout, INavigation
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static readonly string[] containerProperties = { "CurrentPage", "Detail", "Master", "Flyout", "IsPresented" };

        readonly Application application;
        readonly List<Page> modals = new List<Page>();
        readonly List<Page> appeared = new List<Page>();
        readonly HashSet<Page> watched = new HashSet<Page>();
        bool attached, refreshPosted;

        internal Platform(Context context, Application application) : base(context)
        {
            this.application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    modals.Clear();
                    Realize(application.MainPage, true);
                    PostRefresh();
                }
            };
            application.DescendantAdded += (s, e) => Realize(e.Element, false);
            Realize(application.MainPage, true);
        }

        /// <summary>The page a person sees now: the top page of the shown pages (null until the window is laid out).</summary>
        public Page CurrentPage { get; private set; }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
            => element != null && renderers.TryGetValue(element, out var renderer) ? renderer : null;

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer)
        {
            renderers.AddOrUpdate(element, renderer);
        }

        /// <summary>Makes the renderer [assembly: ExportRenderer] names for the element's type (or a base type), if any.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                return null;
            return (IVisualElementRenderer)Activator.CreateInstance(type, context);
        }

        Page Root => modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;

        /// <summary>Back goes to the top page; false when it did not use it (the activity then finishes).</summary>
        internal bool SendBackButtonPressed() => Root?.SendBackButtonPressed() ?? false;

        /// <summary>
        /// Readies the element (and, when deep, its children) as the renderers would: platform
        /// enabled, and given an exported renderer. Forms reports each element added below the
        /// application by itself, so those are readied one by one.
        /// </summary>
        void Realize(Element element, bool deep)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
                if (GetRenderer(visual) == null)
                {
                    var renderer = CreateRendererWithContext(visual, Context);
                    if (renderer != null)
                    {
                        SetRenderer(visual, renderer);
                        renderer.SetElement(visual);
                    }
                }
            }
            if (element is Page page && watched.Add(page))
                page.PropertyChanged += (s, e) =>
                {
                    if (containerProperties.Contains(e.PropertyName))
                        PostRefresh();
                };
            if (element != null && deep)
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Realize(child, true);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            attached = true;
            Refresh();
        }

        void PostRefresh()
        {
            if (refreshPosted)
                return;
            refreshPosted = true;
            new Handler(Looper.MainLooper).Post(Refresh);
        }

        /// <summary>Brings the pages in view up to date: Disappearing for those that left, layout, Appearing for those that came.</summary>
        void Refresh()
        {
            refreshPosted = false;
            if (!attached)
                return;
            var root = Root;
            var shown = Shown(root).ToList();
            foreach (var page in appeared.Except(shown).Reverse().ToList())
            {
                appeared.Remove(page);
                page.SendDisappearing();
            }
            if (root != null)
                Lay(root);
            foreach (var page in shown.Where(p => !appeared.Contains(p)).ToList())
            {
                appeared.Add(page);
                page.SendAppearing();
            }
            var top = Top(root);
            if (top != CurrentPage)
            {
                CurrentPage = top;
                if (top != null)
                    Console.WriteLine("[page] " + top.GetType().Name + (string.IsNullOrEmpty(top.Title) ? "" : " (" + top.Title + ")"));
            }
        }

        /// <summary>Lays the root page out over the content view, and the pages inside it within their containers.</summary>
        void Lay(Page root)
        {
            float density = Context.Resources.DisplayMetrics.Density;
            var bounds = new Rectangle(0, 0, Width / density, Height / density);
            foreach (var flyout in Shown(root).OfType<MasterDetailPage>())
            {
                var controller = (IMasterDetailPageController)flyout;
                var size = flyout.Bounds.IsEmpty ? bounds.Size : flyout.Bounds.Size;
                controller.MasterBounds = new Rectangle(0, 0, Math.Min(size.Width - 56, 320), size.Height);
                controller.DetailBounds = new Rectangle(Point.Zero, size);
            }
            root.Layout(bounds);
            foreach (var page in Shown(root))
                page.ForceLayout();
        }

        /// <summary>The page and the pages shown inside it, outermost first.</summary>
        static IEnumerable<Page> Shown(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            IEnumerable<Page> inner;
            switch (page)
            {
                case IPageContainer<Page> container:
                    inner = Shown(container.CurrentPage);
                    break;
                case MasterDetailPage flyout:
                    inner = Shown(flyout.Master).Concat(Shown(flyout.Detail));
                    break;
                default:
                    inner = Enumerable.Empty<Page>();
                    break;
            }
            foreach (var p in inner)
                yield return p;
        }

        /// <summary>The innermost page in front: the flyout while it is open, else the detail; a container's current page.</summary>
        static Page Top(Page page)
        {
            switch (page)
            {
                case IPageContainer<Page> container when container.CurrentPage != null:
                    return Top(container.CurrentPage);
                case MasterDetailPage flyout:
                    return Top(flyout.IsPresented ? flyout.Master : flyout.Detail);
                default:
                    return page;
            }
        }

        // INavigation, for the modal pages (the application hands them here; pages inside a
        // NavigationPage are pushed and popped by the NavigationPage itself).
        IReadOnlyList<Page> INavigation.ModalStack => modals;

        IReadOnlyList<Page> INavigation.NavigationStack => new List<Page>();

        Task INavigation.PushModalAsync(Page modal) => ((INavigation)this).PushModalAsync(modal, true);

        Task INavigation.PushModalAsync(Page modal, bool animated)
        {
            modals.Add(modal);
            Realize(modal, true);
            PostRefresh();
            return Task.CompletedTask;
        }

        Task<Page> INavigation.PopModalAsync() => ((INavigation)this).PopModalAsync(true);

        Task<Page> INavigation.PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
                return Task.FromResult<Page>(null);
            var modal = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            PostRefresh();
            return Task.FromResult(modal);
        }

        void INavigation.InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");

        Task<Page> INavigation.PopAsync() => throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");

        Task<Page> INavigation.PopAsync(bool animated) => throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");

        Task INavigation.PopToRootAsync() => throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");

        Task INavigation.PopToRootAsync(bool animated) => throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");

        Task INavigation.PushAsync(Page root) => throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        Task INavigation.PushAsync(Page root, bool animated) => throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        void INavigation.RemovePage(Page page) => throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");
    }
}
