/*
 * Models one node of a template tree that is stored through WahooORM, with the members marked
 * WahooIgnore held only in memory for binding. Setting Status runs the generated OnStatusChanged
 * hook, which calls UpdateRelatives: making a node Active also makes its ancestors Active, and
 * Active or Inactive flows down to its children. CanAdd and CanDrop decide where items may be
 * added or dropped, from the template type, tree depth and assigned account. The copy, paste and
 * move commands are assigned from outside, and CanCopy, CanPaste and CanMove only report whether
 * they are set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using System;
using System.Collections.Generic;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class TCTemplates : ObservableWahooTreeNode<TCTemplates>, ICloneable
    {

        public const int MaxTemplateTreeLevels = 5;

        [ObservableProperty]
        private int _templateType;

        public enum TcTemplateStates
        {
            None = 0,
            Copy = 1,
            Move = 2
        }

        [WahooIgnore]
        public IRelayCommand CopyTemplateItem { get; set; }
        [WahooIgnore]
        public IRelayCommand PasteTemplateItem { get; set; }
        [WahooIgnore]
        public IRelayCommand MoveTemplateItem { get; set; }

        [AutoGen]
        [PrimaryKey]
        public int Id { get; set; }

        int? _parent;
        public int? parent
        {
            get { return _parent; }
            set { SetProperty(ref _parent, value); }
        }

        [ObservableProperty]
        private string _displayName = "Select New Name";

        string _displayAccount;
        [WahooIgnore]
        public string DisplayAccount
        {
            get { return _displayAccount; }
            // Raises change notices for HasAccount and CanAdd, since both depend on account data
            // and bindings would otherwise show stale values.
            set { this.SetExternalProperty(ref _displayAccount, value); OnPropertyChanged("HasAccount"); OnPropertyChanged("CanAdd"); }
        }

        /// <summary>
        /// A change here refreshes DisplayAccount, HasAccount and CanAdd, so adding is blocked as
        /// soon as a non-zero account is set.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayAccount), nameof(HasAccount), nameof(CanAdd))]
        private int? _accountID;

        [WahooIgnore]
        public bool HasAccount => AccountID.GetValueOrDefault() != 0 ? true : false;

        [WahooIgnore]
        public bool CanMove => MoveTemplateItem != null ? true : false;
        [WahooIgnore]
        public bool CanCopy => CopyTemplateItem != null ? true : false;
        [WahooIgnore]
        public bool CanPaste => PasteTemplateItem != null ? true : false;

        [WahooIgnore]
        public bool CanAdd
        {
            get
            {
                if (TemplateType != (int)TemplateTypes.Items) return false;                           // off template
                // TreeLevel comes from the base node; a node at level 5 accepts no children, which
                // keeps the tree at most five levels deep.
                if (TreeLevel == MaxTemplateTreeLevels) return false;           // >  max tree levels
                return AccountID == null || AccountID == 0 ? true : false;      // > assigned to account
            }
        }

        [WahooIgnore]
        public bool CanDelete => CanEdit && parent != -1 ? true : false;
        [WahooIgnore]
        public bool CanEdit => TemplateType == (int)TemplateTypes.Items ? true : false;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsRetired))]
        private int _status;

        [WahooIgnore]
        public bool IsRetired => Status == (int)TreeFilterStatus.Inactive ? true : false;

        [ObservableProperty]
        private int? _jobTypeId;

        partial void OnStatusChanged(int value)
        {
            UpdateRelatives();
        }

        /// <summary>
        /// Rejects a drop when dest is a child of source, is source itself, has a non-zero account,
        /// fails CanAdd, or is already source's parent. For example, source Id 7 onto dest whose
        /// parent is 7 returns false.
        /// </summary>
        public static bool CanDrop(TCTemplates source, TCTemplates dest)
        {
            if (source.Id.Equals(dest.parent)) return false;
            if (source.Id.Equals(dest.Id)) return false;
            if (dest.AccountID != null && dest.AccountID != 0) return false;
            if (!dest.CanAdd) return false;
            if (source.parent.Equals(dest.Id)) return false;

            return (true);
        }

        [ObservableProperty]
        [property: WahooIgnore]
        private TCTemplates.TcTemplateStates _templateState;

        [ObservableProperty]
        [property: WahooIgnore]
        private bool _isCloned = false;

        /// <summary>
        /// Copies only the tree shape: each copy gets default field values (Id 0, the default name)
        /// with IsCloned true, and children are cloned recursively.
        /// </summary>
        public object Clone()
        {
            TCTemplates clone = new TCTemplates();
            clone.IsCloned = true;
            foreach (TCTemplates child in this.Children)
            {
                clone.Children.Add((TCTemplates)child.Clone());
            }
            return clone;
        }

        /// <summary>
        /// Activating a node walks up through UpdateParent and, unless the call came from a child,
        /// down through UpdateChildren. Deactivating only goes down, so each descendant becomes
        /// Inactive in turn through its own status hook.
        /// </summary>
        public void UpdateRelatives()
        {
            // update parent status
            if (Status == (int)TreeFilterStatus.Active)
            {
                UpdateParent();
                // update children if this node did not change the children
                if (ChildChanged == false)
                {
                    UpdateChildren();
                }
            }
            // update children status
            if (Status == (int)TreeFilterStatus.Inactive)
            {
                UpdateChildren();
            }
        }

        public void UpdateChildren()
        {
            foreach (TCTemplates child in this.Children)
            {
                // Each assignment that changes the child's value fires the child's status hook, so
                // the change cascades through the whole subtree.
                child.Status = this.Status;
            }
        }

        public void UpdateParent()
        {

            TCTemplates parentTemplate = ParentNode as TCTemplates;
            // An Id of 0 stops the upward walk at that parent.
            if (parentTemplate == null || parentTemplate.Id == 0) return;
            // ChildChanged keeps the parent's own UpdateRelatives from pushing Active back down to
            // this node's siblings. The parent still calls UpdateParent, so every ancestor up the
            // chain becomes Active.
            parentTemplate.ChildChanged = true;
            parentTemplate.Status = (int)TreeFilterStatus.Active;
            parentTemplate.ChildChanged = false;
        }
    }


}
