/*
 * Exception whose constructor sends the given error and its source to AppCenterHelper.TrackError
 * on a background task without waiting for it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValnoTro.Services;

namespace ValnoTro.Extensions
{
    public class FenratoException : Exception
    {
        public FenratoException(Exception e, string from)
        {
            Task.Run(async () => await AppCenterHelper.TrackError(e,from));
        }
    }
}
