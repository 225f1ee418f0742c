// The phone's part of a start, as Android does it: the application is created, then the activity marked
// MainLauncher is launched. What follows is the app's own code; this prints the page it puts on screen.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using ValnoTro.Droid;
using Xamarin.Forms;

var aplicacion = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
aplicacion.OnCreate();
var lanzador = typeof(MainApplication).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
aplicacion.StartActivity(new Intent(aplicacion, lanzador));

var pantalla = Xamarin.Forms.Application.Current.MainPage;
var pagina = (pantalla as NavigationPage)?.CurrentPage ?? pantalla;
Console.WriteLine($"Pantalla: {pagina.GetType().FullName}, enlazada a {pagina.BindingContext?.GetType().FullName}");
