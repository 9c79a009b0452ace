/*
 * Picks a template for a grouped list section by looking only at the group's first item.
 * SoeDisplayed is used when that item is a secondary DisplayDocumentLink, and SoeNotDisplayed
 * otherwise. Non-group containers and empty groups fall back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CogDocumentManager.Modules;

public class SoeGroupTemplateSelector : DataTemplateSelector
{
    public DataTemplate SoeDisplayed { get; set; }
    public DataTemplate SoeNotDisplayed { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (container is ContentPresenter group)
        {
            if (group.Content is CollectionViewGroup { Items.Count: > 0 } cvg)
            {
                // A group whose first item is not secondary gets SoeNotDisplayed even if later
                // items are secondary.
                if (cvg.Items[0] is DisplayDocumentLink { IsSecondaryDoc: true })
                {
                    return SoeDisplayed;
                }

                return SoeNotDisplayed;
            }
        }

        return base.SelectTemplate(item, container);
    }
}
