/*
 * Home screen view model with one command: it joins ResourceManager.UserDocs with the user manual
 * PDF file name and passes that path to Process.Start so the document opens.
 */
using VelveNix.Common;
using VelveNix.ViewModel.Base;
using Prism.Commands;
using System.Diagnostics;
using System.IO;

namespace VelveNix.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        public HomeViewModel()
        {
            #region Delegate Commands

            OpenUserManualCommand = new DelegateCommand(DoOpenUserManual);

            #endregion
        }

        public DelegateCommand OpenUserManualCommand { get; set; }

        private void DoOpenUserManual()
        {
            Process.Start(Path.Combine(ResourceManager.UserDocs, "User_Manual_TCA_Loader.pdf"));
        }
    }
}
