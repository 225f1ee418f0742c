/*
 * Supplies Prism's Android platform registration hook; it registers no types.
 */
using Prism;
using Prism.Ioc;
using ValnoTro.Droid;

namespace ValnoTro.Droid
{
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
