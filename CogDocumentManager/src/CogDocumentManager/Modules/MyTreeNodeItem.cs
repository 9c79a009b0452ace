/*
 * Tree node with a parent link, a text value, document links and child nodes; the value and child
 * list raise change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using System.Collections.ObjectModel;
using WahooORM;

namespace CogDocumentManager.Modules;

public partial class MyTreeNodeItem : ObservableObject
{
    public MyTreeNodeItem? Parent { get; set; }

    [ObservableProperty] string _nodeValue = string.Empty;


    /// <summary>
    /// A field, not a property, so replacing it raises no notification.
    /// </summary>
    public SynchronizedObservableCollection<DocumentLinks> DocumentLinksList = [];

    [ObservableProperty]
    ObservableCollection<MyTreeNodeItem> _childNodes = [];

    
}
