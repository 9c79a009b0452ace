/*
 * Pairs a display name with an arbitrary object carried as its tag.
 */
namespace WelraBex.Common;

public class DeductionListItem
{
    public DeductionListItem(string name, object tag)
    {
        Name = name;
        Tag = tag;
    }

    public string Name { get; set; }
    public object Tag { get; set; }
}
