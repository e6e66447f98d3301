using MyDay.Models;

namespace MyDay.Templates;

public class TodoDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate NormalTemplate { get; set; }
    public DataTemplate CompletedTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        return ((Todo)item).IsCompleted ? CompletedTemplate : NormalTemplate;
    }
}
