/*
 * Gives the contactless root level access to the shared LoaderAppletViewModel and nothing else.
 * The constructor assigns it through the property, so a change notification is raised.
 */
using System;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels;
using VelveNix.Common;



namespace VelveNix.Contactless.ViewModels
{
    [Serializable()]
    public class ContactlessRootViewModel : BaseViewModel
    {
        #region private
        private LoaderAppletViewModel m_AppletViewModel;
        #endregion

         #region public
        public ContactlessRootViewModel(LoaderAppletViewModel loaderAppletViewModel)
        {
            AppletViewModel = loaderAppletViewModel;
        }

        /// <summary>
        /// Settable after construction, and each assignment notifies bindings.
        /// </summary>
        public LoaderAppletViewModel AppletViewModel
        {
            get
            {
                return m_AppletViewModel;
            }
            set
            {
                m_AppletViewModel = value;
                OnPropertyChanged("AppletViewModel");
            }
        }
        #endregion
    }
}
