/*
 * Hosts the absence export view: the view-model constructor sets DataContext before
 * InitializeComponent, while the parameterless one only loads the XAML.
 */
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Common;
using System.Windows;

namespace WelraBex.Modules.HumanResources;

public partial class AbsenceProFileWindow : CogBaseWindow
{
   public AbsenceProFileWindow(AbsenceProFileViewModel vm) : base(vm)
   {
      DataContext = vm;
      InitializeComponent();
   }

   public AbsenceProFileWindow()
   {
      InitializeComponent();
   }
}
