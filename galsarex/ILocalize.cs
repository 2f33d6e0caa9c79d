using System.Globalization;

namespace galsarex
{
    /// <summary>
    /// Platform culture service that App asks DependencyService for on iOS; a platform head
    /// registers the implementation.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
