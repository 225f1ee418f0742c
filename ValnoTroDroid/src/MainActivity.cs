/*
 * Hosts the Xamarin.Forms app on Android and passes platform events into it. OnCreate publishes
 * the running activity through ActivityCurrent, initializes the plugins and Forms, then loads App.
 * OnActivityResult receives gallery results, turns each content URI into a file path with
 * GetRealPathFromURI and sends the paths to shared code through MessagingCenter. OnBackPressed
 * reads the App's PromptToConfirmExit flag to choose between a confirmation dialog and normal back
 * navigation.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism;
using ValnoTro.Droid;
using Xamarin.Forms;
using static Android.Provider.MediaStore;

namespace ValnoTro.Droid
{
    /// <summary>
    /// The listed configuration changes are handled without recreating the activity, so rotation
    /// does not reload the Forms app. SingleTask keeps a single instance, and MainLauncher is false
    /// because the splash activity starts this one.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", 
        MainLauncher = false,
        LaunchMode = LaunchMode.SingleTask,
        Icon = "@mipmap/icon",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// OnActivityResult acts only on results that carry this request code.
        /// </summary>
        public static int OPENGALLERYCODE = 100;
        /// <summary>
        /// Set in OnCreate. Other classes use it as the Context for starting services and getting
        /// system services, so it is null until this activity has been created.
        /// </summary>
        public static Activity ActivityCurrent { get; private set; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            ActivityCurrent = this;
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
            Window.ClearFlags(Android.Views.WindowManagerFlags.ForceNotFullscreen);

            base.OnCreate(savedInstanceState);

            // The plugins and Forms are initialized before LoadApplication so that the App created
            // there can use them.
            NativeMedia.Platform.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new AndroidInitializer()));
            AppCenter.Start("<APP_CENTER_SECRET>",
                   typeof(Analytics), typeof(Crashes));

        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding lets Xamarin.Essentials complete the permission requests it is waiting
            // on.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // We defined OPENGALLERYCODE. If we passed more codes here, we should check first if it is the right request code
            if (requestCode == OPENGALLERYCODE && resultCode == Result.Ok)
            {
                // URIs whose path cannot be resolved are skipped, so this list may be shorter than
                // the selection, or empty.
                var imagenesSelecionadasPath = new List<string>();
                if (data != null)
                {
                    // A multi-selection fills ClipData with one item per image. A single pick
                    // leaves ClipData null and puts the URI in Data.
                    var clipData = data.ClipData;
                    if (clipData != null)
                    {
                        for (var i = 0; i < clipData.ItemCount; i++)
                        {
                            var uri = clipData.GetItemAt(i);
                            var path = GetRealPathFromURI(uri.Uri);
                            if (path != null)
                            {
                                imagenesSelecionadasPath.Add(path);
                            }
                        }
                    }
                    else
                    {
                        var path = GetRealPathFromURI(data.Data);
                        if (path != null)
                        {
                            imagenesSelecionadasPath.Add(path);
                        }
                    }

                    // Subscribers listen for this message name with App as the sender type. The
                    // message is sent even when the list is empty, but not when data is null.
                    MessagingCenter.Send<App, List<string>>((App)Xamarin.Forms.Application.Current, "ImagesSelectedAndroid", imagenesSelecionadasPath);
                }
            }
        }

        /// <summary>
        /// Returns a file-system path for a content URI, or null when the lookup fails. It first
        /// reads the _data column from the URI's own row. If the provider has no such column, it
        /// reads the media id from the document id and looks that id up in the internal image
        /// store, then the external one.
        /// </summary>
        public string GetRealPathFromURI(Android.Net.Uri contentURI)
        {
            ICursor cursor = null;
            ICursor image_cursor = null;
            try
            {
                string path = "";
                cursor = ContentResolver.Query(contentURI, null, null, null, null);
                cursor.MoveToFirst();
                int column = cursor.GetColumnIndex(Android.Provider.MediaStore.MediaColumns.Data);
                if (column != -1)
                {
                    path = cursor.GetString(column);
                }
                else
                {
                    var documentId = Android.Provider.DocumentsContract.GetDocumentId(contentURI);
                    // A document id such as "image:42" yields "42", the row id in the images
                    // table.
                    var id = documentId.Split(':')[1];
                    var where = $"{Android.Provider.MediaStore.Images.ImageColumns.Id}=?";
                    var projection = new[] { Android.Provider.MediaStore.Images.ImageColumns.Data };
                    image_cursor = ContentResolver.Query(Android.Provider.MediaStore.Images.Media.InternalContentUri, projection, where, new[] { id }, null);
                    // When the internal store has no match, the lookup moves to external storage,
                    // and the first cursor is closed before the variable is reassigned.
                    if (image_cursor.Count == 0)
                    {
                        image_cursor.Close();
                        image_cursor = ContentResolver.Query(Android.Provider.MediaStore.Images.Media.ExternalContentUri, projection, where, new[] { id }, null);
                    }
                    int column_index = image_cursor.GetColumnIndexOrThrow(Android.Provider.MediaStore.Images.ImageColumns.Data);
                    image_cursor.MoveToFirst();
                    path = image_cursor.GetString(column_index);
                }
                return path;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing row or a document id without a colon, shows a
                // toast and ends in a null return, which callers treat as an unresolved image.
                Toast.MakeText(Android.App.Application.Context, "Unable to get path", ToastLength.Long).Show();
            }
            finally
            {
                cursor?.Close();
                image_cursor?.Close();
            }
            return null;
        }

        /// <summary>
        /// While PromptToConfirmExit is set, back asks before leaving. Confirming pops the current
        /// Forms page instead of finishing the activity, and NO only dismisses the dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            if (((App)Prism.PrismApplicationBase.Current).PromptToConfirmExit == true) 
            {
                using (var builder = new AlertDialog.Builder(this))
                {
                    builder.SetTitle("Confirmación");
                    builder.SetMessage("Esta a punto de salir de la inspección, sin guardar los cambios. Esta seguro que desar salir sin guardar los cambios?");
                    builder.SetPositiveButton("SI, DESEO SALIR", (sender, args) => 
                    {
                        Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                    });
                    builder.SetNegativeButton("NO", (sender, args) =>
                    {
                    });
                    var dialog = builder.Create();
                    dialog.Show();
                };
            }
            else 
            {
                base.OnBackPressed();
            }
        }
    }
}
