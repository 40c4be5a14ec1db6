#pragma warning disable 1591

namespace VelveNix.Contactless.Views {
    
    
    /// <summary>
    /// UserInteractionParametersView
    /// </summary>
    public class UserInteractionParametersView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 31 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.Border TopAndLeft;
        
        #line default
        #line hidden
        
        
        #line 97 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.Border BottomAndRight;
        
        #line default
        #line hidden
        
        
        #line 159 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox UserInteractionProtocol;
        
        #line default
        #line hidden
        
        
        #line 168 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox DisplayControlTemplate;
        
        #line default
        #line hidden
        
        
        #line 181 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox UniformResourceLocator;
        
        #line default
        #line hidden
        
        
        #line 198 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox ApplicationImageTemplate;
        
        #line default
        #line hidden
        
        
        #line 207 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox ApplicationImage;
        
        #line default
        #line hidden
        
        
        #line 215 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox ImageEncodingFormat;
        
        #line default
        #line hidden
        
        
        #line 223 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal VelveNix.Common.Controls.EnumComboBox DisplayMessage;
        
        #line default
        #line hidden
        
        
        #line 232 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox DisplayMessageContent;
        
        #line default
        #line hidden
        
        
        #line 240 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox HeadApplication;
        
        #line default
        #line hidden
        
        
        #line 249 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox ApplicationDiscretionaryData;
        
        #line default
        #line hidden
        
        
        #line 258 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox ApplicationFamily;
        
        #line default
        #line hidden
        
        
        #line 267 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
        internal System.Windows.Controls.TextBox DisplayRequiredIndicator;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public UserInteractionParametersView() {
            InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/TCALoader;component/contactless/views/userinteractionparametersview.xaml" +
                    "", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Contactless\Views\UserInteractionParametersView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.TopAndLeft = ((System.Windows.Controls.Border)(target));
            return;
            case 2:
            this.BottomAndRight = ((System.Windows.Controls.Border)(target));
            return;
            case 3:
            this.UserInteractionProtocol = ((System.Windows.Controls.TextBox)(target));
            return;
            case 4:
            this.DisplayControlTemplate = ((System.Windows.Controls.TextBox)(target));
            return;
            case 5:
            this.UniformResourceLocator = ((System.Windows.Controls.TextBox)(target));
            return;
            case 6:
            this.ApplicationImageTemplate = ((System.Windows.Controls.TextBox)(target));
            return;
            case 7:
            this.ApplicationImage = ((System.Windows.Controls.TextBox)(target));
            return;
            case 8:
            this.ImageEncodingFormat = ((System.Windows.Controls.TextBox)(target));
            return;
            case 9:
            this.DisplayMessage = ((VelveNix.Common.Controls.EnumComboBox)(target));
            return;
            case 10:
            this.DisplayMessageContent = ((System.Windows.Controls.TextBox)(target));
            return;
            case 11:
            this.HeadApplication = ((System.Windows.Controls.TextBox)(target));
            return;
            case 12:
            this.ApplicationDiscretionaryData = ((System.Windows.Controls.TextBox)(target));
            return;
            case 13:
            this.ApplicationFamily = ((System.Windows.Controls.TextBox)(target));
            return;
            case 14:
            this.DisplayRequiredIndicator = ((System.Windows.Controls.TextBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
