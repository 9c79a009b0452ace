namespace WelraBex.Modules.SharedView {
    using Syncfusion.Themes.Office2019Black.WPF;
    using WelraBex.Common.Behaviors;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using Syncfusion.SfSkinManager;
    using Syncfusion.Windows.Shared;


    /// <summary>
    /// ReportCenterWindow
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "11.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public partial class ReportCenterWindow : CogUiFramework.CogUiBase.CogWindow.CogBaseWindow, global::System.Windows.Markup.IComponentConnector, global::System.Windows.Markup.IStyleConnector {
        #pragma warning disable 649

        #pragma warning restore 649
        
        #line 25 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
        internal global::System.Windows.Controls.Grid LayoutGrid;
        
        #line default
        #line hidden
        
        
        #line 34 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
        internal global::System.Windows.Controls.ListView ReportList;
        
        #line default
        #line hidden
        
        
        #line 72 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
        internal global::System.Windows.Controls.Image PreviewImage;
        
        #line default
        #line hidden
        
        
        #line 77 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
        internal global::WelraBex.Common.Behaviors.MultitouchTransformBehavior mtTouch;
        
        #line default
        #line hidden
        
        
        #line 81 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
        internal global::System.Windows.Controls.Slider ImageSlider;
        
        #line default
        #line hidden
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "11.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/WelraBex;V8.2.9819.27082;component/modules/sharedview/reportcenterwindow.xam" +
                    "l", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "11.0.0.0")]
        internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.LayoutGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this.ReportList = ((System.Windows.Controls.ListView)(target));
            
            #line 27 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
            this.ReportList.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.listView_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 4:
            this.PreviewImage = ((System.Windows.Controls.Image)(target));
            return;
            case 5:
            this.mtTouch = ((WelraBex.Common.Behaviors.MultitouchTransformBehavior)(target));
            return;
            case 6:
            this.ImageSlider = ((System.Windows.Controls.Slider)(target));
            
            #line 82 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
            this.ImageSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.imageSlider_ValueChanged);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            if ((connectionId == 3)) {
                System.Windows.EventSetter eventSetter;
                eventSetter = new System.Windows.EventSetter();
                
                #line 27 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
                eventSetter.Event = System.Windows.Controls.Control.MouseDoubleClickEvent;
                
                #line default
                #line hidden
                
                #line 27 "..\..\..\..\..\Modules\SharedView\ReportCenterWindow.xaml"
                eventSetter.Handler = new System.Windows.Input.MouseButtonEventHandler(this.HandleDoubleClick);
                
                #line default
                #line hidden
                ((System.Windows.Style)(target)).Setters.Add(eventSetter);
            }
        }
    }
}
