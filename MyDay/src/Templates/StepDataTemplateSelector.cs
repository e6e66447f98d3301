/*
 * Chooses a step's template by its completion flag; items that are not Step make the cast throw.
 */
using MyDay.Models;

namespace MyDay.Templates;

public class StepDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate NormalTemplate { get; set; }
    public DataTemplate CompletedTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        return ((Step)item).IsCompleted ? CompletedTemplate : NormalTemplate;
    }
}
