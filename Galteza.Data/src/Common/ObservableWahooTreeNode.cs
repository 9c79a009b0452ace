/*
 * Holds a record's place in an observable tree, with its parent link, its child collection, and
 * expand and select flags that persistence ignores. Expanding a node walks up the parent links so
 * every ancestor opens too. The depth is worked out from the parent chain rather than stored.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Common;

public partial class ObservableWahooTreeNode<TA> : WahooRecord
{
    private bool _isExpanded;

    [WahooIgnore]
    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            SetExternalProperty(ref _isExpanded, value);

            // Setting the parent to true runs this same setter on it, so the expansion keeps
            // climbing until it reaches a node with no parent.
            if (_isExpanded && ParentNode != null)
                ParentNode.IsExpanded = true;
        }
    }

    [ObservableProperty]
    [property: WahooIgnore]
    private bool _isSelected;

    [WahooIgnore]
    public ObservableWahooTreeNode<TA>? ParentNode { get; set; }

    [WahooIgnore]
    public bool ChildChanged { get; set; }

    [WahooIgnore]
    public int TreeLevel => ParentNode?.TreeLevel + 1 ?? 0;

    public void AddChildItem(TA child)
    {
        OnPropertyChanged(nameof(TreeLevel));
        Children.Add(child);
    }

    public void RemoveChildItem(TA child)
    {
        ParentNode?.Children.Remove(child);
    }

    protected bool SetExternalProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
    {
        if (ReferenceEquals(storage, value))
            return false;

        storage = value;

        if (propertyName != null)
            OnPropertyChanged(propertyName);

        return true;
    }

    [ObservableProperty]
    [property: WahooIgnore]
    private ObservableCollection<TA> _children = [];
}
