/*
 * Reports a handled exception to App Center Crashes together with the current user name, the
 * endpoint involved, the app version with build, and the exception's message and stack trace.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ValnoTro.Infrastructure.Services;
using Xamarin.Essentials;

namespace ValnoTro.Services
{
    public static class AppCenterHelper
    {
        public static async Task TrackError(Exception e, string endpoint)
        {
            var error = new Dictionary<string, string>()
            {

                { "Usuario", await UserService.GetUserName() },
                { "Endpoint", endpoint },
                { "Version", VersionTracking.CurrentVersion + " (" + VersionTracking.CurrentBuild + ")" },
                { "ErrorMessage", e.Message },
                { "StackTrace", e.StackTrace },
            };
            Crashes.TrackError(e, error);
        }


    }
}
