using System;
using System.Windows.Controls;
using System.Windows.Input;
using VelveNix.ViewModels;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderAppletView.xaml
    /// </summary>
    public partial class LoaderAppletView : UserControl
    {
        public LoaderAppletView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A chosen access domain goes to the view model's command, which asks for the access
        /// condition of the APDU mechanism.
        /// </summary>
        private void AccessDomain_DropDownClosed(object sender, EventArgs e)
        {
            LoaderAppletViewModel loaderAppletViewModel = this.DataContext as LoaderAppletViewModel;
            if (loaderAppletViewModel != null)
                ((ICommand)loaderAppletViewModel.OnComboBoxSelectedItemChangedCommand).Execute(null);
        }
    }
}
