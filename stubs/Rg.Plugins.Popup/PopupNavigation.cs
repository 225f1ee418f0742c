// Stand-in for Rg.Plugins.Popup's popup stack: a popup shows over the page on screen, which stays as it is.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_stack) return _stack.ToList(); }
        }

        /// <summary>
        /// Only records the page, sets its parent and raises Appearing; the animate flag is ignored
        /// and nothing is drawn, where Rg.Plugins.Popup shows the popup over the app with its
        /// animation.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_stack) _stack.Add(page);
            page.Parent = Application.Current;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            var page = PopupStack.LastOrDefault();
            return page == null ? Task.CompletedTask : RemovePageAsync(page, animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            bool removed;
            lock (_stack) removed = _stack.Remove(page);
            if (removed)
            {
                page.SendDisappearing();
                page.Parent = null;
            }
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Android.Content.Context context, Android.OS.Bundle bundle) => IsInitialized = true;
    }
}
