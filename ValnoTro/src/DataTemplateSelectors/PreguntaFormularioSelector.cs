/*
 * Empty abstract base; subclasses must still implement OnSelectTemplate.
 */
using Xamarin.Forms;

namespace ValnoTro.DataTemplateSelectors
{
    public abstract class PreguntaFormularioSelector : DataTemplateSelector
    {
    }
}
