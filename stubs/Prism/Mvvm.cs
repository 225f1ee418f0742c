// Stand-in for Prism.Mvvm: the view model locator that binds a page to its view model.
using System;
using System.Collections.Concurrent;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        static readonly ConcurrentDictionary<string, Type> _viewModels = new ConcurrentDictionary<string, Type>();
        static Func<object, Type, object> _defaultViewModelFactory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> factory) => _defaultViewModelFactory = factory;

        public static void Register(string viewTypeName, Type viewModelType) => _viewModels[viewTypeName] = viewModelType;

        /// <summary>
        /// A registered view model wins; otherwise ".Views." becomes ".ViewModels." and
        /// "ViewModel" is appended. A view with neither gets no view model.
        /// </summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewType = view.GetType();
            if (!_viewModels.TryGetValue(viewType.ToString(), out var viewModelType))
            {
                var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
                var suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
                viewModelType = Type.GetType($"{viewName}{suffix}, {viewType.Assembly.FullName}");
            }
            if (viewModelType != null)
                setDataContextCallback(view, _defaultViewModelFactory(view, viewModelType));
        }
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue == true)
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
        }
    }
}
