/*
 * A node in a permissions tree whose check state is derived from the selected employee's
 * EmpRefList, not stored. A node whose Permission.EmployeeId equals EmpId is checked when a row
 * with the same RefTableType and RefDataId exists; any other node is checked when all of its
 * children are. Checking adds that row and unchecking deletes it; both cascade to children and
 * tell the parent to re-raise its own state. A row at RefTableType + 100 holds a category setting
 * whose RefDataId decides whether a change below a non-root parent also checks or unchecks that
 * parent.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll
{
    public partial class PermissionsTreeNode : ObservableObject
    {
        /// <summary>
        /// While this is null the getter always returns false.
        /// </summary>
        public GaltezaMyListItems? SelectedEmployee { get; set; }
        public string? DisplayName { get; set; }
        public Tc_Permit Permission { get; set; }
        public ObservableCollection<PermissionsTreeNode> Children { get; set; } = [];
        
        [ObservableProperty] private BitmapImage? _itemImage;
        public PermissionsTreeNode? Parent { get; set; }
        public bool Modifiable { get; set; }
        public bool TemplateChildChanged { get; set; }

        public Visibility PermissionCheckbox => Modifiable ? Visibility.Visible : Visibility.Collapsed;

        public bool PermissionChecked
        {
            get
            {
                if (SelectedEmployee == null) return false;

                // Membership test: a Permission with RefTableType 3 and RefDataId 7 is checked
                // when EmpRefList has a row with 3 and 7.
                if (Permission.EmployeeId == SelectedEmployee.EmpId)
                {
                    return SelectedEmployee.EmpRefList.Rows.Any(fd =>
                        fd.RefDataId == Permission.RefDataId && fd.RefTableType == Permission.RefTableType);
                }

                // The Any guard matters: All on an empty collection is true, so a childless node
                // not tied to the employee reads false instead.
                if (Children.Any())
                    return Children.All(child => child.PermissionChecked);

                return false;
            }
            // Nothing is stored; each set re-runs the add or remove logic against EmpRefList.
            set
            {
                if (value)
                    AddExceptionToList();
                else
                    RemoveExceptionFromList();
            }
            
        }

        public PermissionsTreeNode()
        {
            Permission = new Tc_Permit();
        }
        public PermissionsTreeNode(Tc_Permit perm)
        {
            Permission = perm;
        }

        private void AddExceptionToList()
        {
            if (Permission.EmployeeId == SelectedEmployee?.EmpId)
            {
                // A row is added only when no match exists, so checking an already checked node
                // leaves one row, not two.
                if (SelectedEmployee != null && !SelectedEmployee.EmpRefList.Rows.Any(a =>
                        a.RefTableType == Permission.RefTableType && a.RefDataId == Permission.RefDataId))
                {
                    // The new row copies the three matching fields from Permission, which is what
                    // the getter compares.
                    var newExceptionToDo = SelectedEmployee.EmpRefList.NewRow();
                    newExceptionToDo.EmployeeId = Permission.EmployeeId;
                    newExceptionToDo.RefTableType = Permission.RefTableType;
                    newExceptionToDo.RefDataId = Permission.RefDataId;
                }
                
                // The category row sits 100 above this node's type, e.g. type 3 reads the row with
                // type 103; RefDataId 0 there makes checking a child also check a non-root parent.
                var categorySettingRow = SelectedEmployee?.EmpRefList.Rows.FirstOrDefault(fd => fd.RefTableType == (Permission.RefTableType + 100));
                if (categorySettingRow?.RefDataId == 0 && Parent?.Parent != null)
                {
                    // The flag stops the parent's own add from cascading back down into all its
                    // children; it is cleared straight after.
                    Parent.TemplateChildChanged = true;
                    Parent.PermissionChecked = true;
                    Parent.TemplateChildChanged = false;
                }
            }

            // Only unchecked children are set, so already checked subtrees are not walked again.
            if (Children.Any() && TemplateChildChanged == false)
            {
                foreach (var child in Children)
                {
                    if (child.PermissionChecked == false)
                        child.PermissionChecked = true;
                }
            }

            OnPropertyChanged(nameof(PermissionChecked));
            // Notification goes one level up only; the parent re-raises its own name but does not
            // forward further.
            Parent?.OnChildUpdate(nameof(PermissionChecked));
        }

        private void RemoveExceptionFromList()
        {
            if (Permission.EmployeeId == SelectedEmployee?.EmpId)
            {
                var delExcep = SelectedEmployee.EmpRefList.Rows.FirstOrDefault(fd => fd.RefTableType == Permission.RefTableType && fd.RefDataId == Permission.RefDataId);
                if (delExcep is not null)
                {
                    SelectedEmployee.EmpRefList.DeleteRow(delExcep);
                }
                // Without a category row, this branch neither cascades to children nor touches the
                // parent.
                var categorySettingRow = SelectedEmployee.EmpRefList.Rows.FirstOrDefault(fd => fd.RefTableType == (Permission.RefTableType + 100)); 
                
                if (categorySettingRow != null)
                {
                    
                    if (Children.Any() && TemplateChildChanged == false)
                    {
                        foreach (var child in Children)
                        {
                            if (child.PermissionChecked)
                                child.PermissionChecked = false;
                        }
                    }
                    
                    // RefDataId 1 in the category row makes unchecking a child also uncheck a
                    // non-root parent, with the same flag guarding against a cascade.
                    if (Parent?.Parent != null && categorySettingRow.RefDataId == 1)
                    {
                        Parent.TemplateChildChanged = true;
                        Parent.PermissionChecked = false;
                        Parent.TemplateChildChanged = false;
                    }
                }
            }
            else if (Children.Any())
            {
                foreach (var child in Children)
                {
                    if (child.PermissionChecked)
                        child.PermissionChecked = false;
                }
            }

            OnPropertyChanged(nameof(PermissionChecked));
            Parent?.OnChildUpdate(nameof(PermissionChecked));
        }
        /// <summary>
        /// Raises change for the given name on this node, letting a child refresh its parent's
        /// derived value.
        /// </summary>
        public void OnChildUpdate(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
