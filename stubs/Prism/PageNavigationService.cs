// Stand-in for Prism.Navigation's PageNavigationService: resolves registered pages by name, binds their
// view models, keeps the page stack and calls the navigation lifecycle of pages and view models.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public static class PageNavigationRegistry
    {
        static readonly ConcurrentDictionary<string, Type> _pages = new ConcurrentDictionary<string, Type>();

        public static void Register(string name, Type pageType) => _pages[name] = pageType;

        public static Type GetPageType(string name) => _pages.TryGetValue(name, out var type) ? type : null;
    }

    public interface IPageAware
    {
        Page Page { get; set; }
    }

    public class PageNavigationService : INavigationService, IPageAware
    {
        /// <summary>
        /// Pages that Prism itself pops, so the NavigationPage's Popped event can tell them from a
        /// system back.
        /// </summary>
        static readonly HashSet<Page> _poppingPages = new HashSet<Page>();

        protected readonly IContainerProvider Container;

        public Page Page { get; set; }

        public PageNavigationService(IContainerProvider container)
        {
            Container = container;
        }

        protected static NavigationPage NavigationRoot => Application.Current?.MainPage as NavigationPage;

        /// <summary>
        /// The page on screen: the top popup when one is shown, else the visible page of the stack.
        /// </summary>
        protected virtual Page GetCurrentPage() => NavigationRoot?.CurrentPage ?? Application.Current?.MainPage;

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            try
            {
                var segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (name.StartsWith("/"))
                    await NavigateAbsoluteAsync(segments, parameters);
                else
                    await NavigateRelativeAsync(segments, parameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        /// <summary>
        /// "/A/B" replaces the whole stack: A becomes the root page and B is pushed into it when A
        /// is a NavigationPage. Every page that was on screen is destroyed.
        /// </summary>
        async Task NavigateAbsoluteAsync(string[] segments, INavigationParameters parameters)
        {
            var busy = new NavigationInProgressContext();
            try
            {
                var previousPage = GetCurrentPage();
                var oldPages = GetAllPages();
                var root = CreatePage(segments[0]);
                busy.Initialize(root, parameters);
                var pages = new List<Page> { root };
                // When the first page is not a NavigationPage, the later pages are created,
                // initialized and told OnNavigatedTo but never put on screen, while Prism shows
                // each segment.
                foreach (var segment in segments.Skip(1))
                {
                    var page = CreatePage(segment);
                    busy.Initialize(page, parameters);
                    if (root is NavigationPage navigationPage)
                        await navigationPage.PushAsync(page, false);
                    pages.Add(page);
                }
                await ClearPopupsAsync();
                Application.Current.MainPage = root;
                PageUtilities.OnNavigatedFrom(previousPage, parameters);
                foreach (var page in pages)
                    PageUtilities.OnNavigatedTo(page, parameters);
                foreach (var page in oldPages)
                    PageUtilities.DestroyPage(page);
            }
            finally
            {
                busy.Release();
            }
        }

        /// <summary>
        /// "X" pushes X; "../X" pushes X in place of the page this service belongs to.
        /// </summary>
        async Task NavigateRelativeAsync(string[] segments, INavigationParameters parameters)
        {
            var busy = new NavigationInProgressContext();
            try
            {
                var replace = segments[0] == "..";
                // The page left is the one on screen, and the push goes onto the app's root
                // NavigationPage whichever Page this service belongs to, while Prism navigates
                // from the service's own Page.
                var fromPage = GetCurrentPage();
                // Only the last segment is created and pushed, so "A/B" shows just B and "../../C"
                // removes just one page, whereas Prism navigates through every segment in turn.
                var page = CreatePage(segments.Last());
                busy.Initialize(page, parameters);
                Page replaced = null;
                if (replace)
                {
                    var stack = NavigationRoot?.Navigation.NavigationStack;
                    replaced = Page != null && stack != null && stack.Contains(Page) ? Page : NavigationRoot?.CurrentPage;
                }
                await PushAsync(page);
                if (replaced != null)
                    NavigationRoot.Navigation.RemovePage(replaced);
                PageUtilities.OnNavigatedFrom(fromPage, parameters);
                PageUtilities.OnNavigatedTo(page, parameters);
                if (replaced != null)
                    PageUtilities.DestroyPage(replaced);
            }
            finally
            {
                busy.Release();
            }
        }

        /// <summary>
        /// Pushes here, like the pop in GoBackAsync, are never animated, while Prism's navigation
        /// animates unless told not to.
        /// </summary>
        protected virtual async Task PushAsync(Page page)
        {
            var navigationPage = NavigationRoot;
            if (navigationPage != null)
                await navigationPage.PushAsync(page, false);
            else
                Application.Current.MainPage = page;
        }

        protected virtual Task ClearPopupsAsync() => Task.CompletedTask;

        protected virtual IEnumerable<Page> GetAllPages()
        {
            var mainPage = Application.Current?.MainPage;
            if (mainPage is NavigationPage navigationPage)
                return navigationPage.Navigation.NavigationStack.Reverse().Append(navigationPage).ToList();
            return mainPage == null ? new List<Page>() : new List<Page> { mainPage };
        }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public virtual async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            var navigationPage = NavigationRoot;
            if (navigationPage == null || navigationPage.Navigation.NavigationStack.Count < 2)
                return new NavigationResult { Success = false, Exception = new InvalidOperationException("There is no page to go back to.") };
            var page = navigationPage.CurrentPage;
            lock (_poppingPages) _poppingPages.Add(page);
            try
            {
                await navigationPage.PopAsync(false);
            }
            finally
            {
                lock (_poppingPages) _poppingPages.Remove(page);
            }
            PageUtilities.OnNavigatedFrom(page, parameters);
            PageUtilities.OnNavigatedTo(GetCurrentPage(), parameters);
            PageUtilities.DestroyPage(page);
            return new NavigationResult { Success = true };
        }

        /// <summary>
        /// Creates the page registered under the name, binds its view model and hooks the page
        /// lifecycle; a NavigationPage also gets the system back handled.
        /// </summary>
        protected Page CreatePage(string name)
        {
            var pageType = PageNavigationRegistry.GetPageType(name) ?? throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            var page = (Page)Container.Resolve(pageType);
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
                ViewModelLocator.SetAutowireViewModel(page, true);
            page.Appearing += (s, e) => PageUtilities.InvokeViewAndViewModelAction<IPageLifecycleAware>(page, x => x.OnAppearing());
            page.Disappearing += (s, e) => PageUtilities.InvokeViewAndViewModelAction<IPageLifecycleAware>(page, x => x.OnDisappearing());
            if (page is NavigationPage navigationPage)
                navigationPage.Popped += OnSystemGoBack;
            return page;
        }

        static void OnSystemGoBack(object sender, NavigationEventArgs e)
        {
            lock (_poppingPages)
                if (_poppingPages.Contains(e.Page)) return;
            var parameters = new NavigationParameters();
            PageUtilities.OnNavigatedFrom(e.Page, parameters);
            PageUtilities.OnNavigatedTo(((NavigationPage)sender).CurrentPage, parameters);
            PageUtilities.DestroyPage(e.Page);
        }
    }

    /// <summary>
    /// On the phone a page's initialization and its navigation share the UI thread, so whatever
    /// the initialization awaits goes on only once the page is in place. The work it posts here
    /// waits for Release and then runs on the thread pool.
    /// </summary>
    sealed class NavigationInProgressContext : SynchronizationContext
    {
        readonly List<(SendOrPostCallback Callback, object State)> _pending = new List<(SendOrPostCallback, object)>();
        bool _released;

        public void Initialize(Page page, INavigationParameters parameters)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                PageUtilities.OnInitialized(page, parameters);
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_pending)
                if (!_released)
                {
                    _pending.Add((d, state));
                    return;
                }
            ThreadPool.QueueUserWorkItem(_ => d(state));
        }

        /// <summary>
        /// Runs from each navigation's finally block, so held continuations run only after
        /// OnNavigatedTo and the old pages' destruction, or after a failure, and off the UI thread;
        /// under Prism an awaiting initializer resumes on the UI thread.
        /// </summary>
        public void Release()
        {
            lock (_pending) _released = true;
            foreach (var (callback, state) in _pending)
                ThreadPool.QueueUserWorkItem(_ => callback(state));
        }
    }

    public static class PageUtilities
    {
        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT) action(viewAsT);
            if (view is BindableObject bindable && bindable.BindingContext is T viewModel && !ReferenceEquals(viewModel, view))
                action(viewModel);
        }

        static Page Target(Page page) => page is NavigationPage navigationPage ? navigationPage.CurrentPage : page;

        public static void OnInitialized(Page page, INavigationParameters parameters) =>
            InvokeViewAndViewModelAction<IInitialize>(page, x => x.Initialize(parameters));

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            if (page != null) InvokeViewAndViewModelAction<INavigatedAware>(Target(page), x => x.OnNavigatedFrom(parameters));
        }

        public static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            if (page != null) InvokeViewAndViewModelAction<INavigatedAware>(Target(page), x => x.OnNavigatedTo(parameters));
        }

        /// <summary>
        /// Destroys only this page, not the pages inside a NavigationPage as Prism's DestroyPage
        /// does; GetAllPages lists stack pages singly so absolute navigation still reaches them.
        /// </summary>
        public static void DestroyPage(Page page)
        {
            if (page == null) return;
            InvokeViewAndViewModelAction<IDestructible>(page, x => x.Destroy());
            page.Behaviors?.Clear();
            page.BindingContext = null;
        }
    }
}
