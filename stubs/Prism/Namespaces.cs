// Stand-in for Prism: namespaces the app imports without using anything from them, and its XAML namespace.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.DryIoc")]

namespace Prism.Commands { internal static class Marker { } }
namespace Prism.Events { internal static class Marker { } }
namespace Prism.Services.Dialogs { internal static class Marker { } }
