/*
 * Numbers the loader tree, checks its consistency, and runs it on a background task. Execution
 * first runs the same consistency checker over the whole tree and starts work only when it reports
 * no errors. The work wires LoaderExecution events to the logger, disables the execute controls
 * while the items run, and restores the UI through the dispatcher when it ends. AddNodeID walks
 * the tree depth-first with a shared ref counter, so numbered items get consecutive IDs in visit
 * order. Several methods here set mainWindowViewModel.IsUiChange to mark the main window as
 * changed.
 */
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Loader;
using VelveNix.SecurityProtocolManager.SCP81SupportedClasses;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Shell;
using VelveNix.Service;
namespace VelveNix.ViewModels
{
    public partial class LoaderViewModel : VelveNix.ViewModel.Base.BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Every set raises PropertyChanged by name, even when the same element is assigned again,
        /// so bound views always refresh.
        /// </summary>
        public FrameworkElement ContentControlView
        {
            get { return _contentControlView; }
            set
            {
                _contentControlView = value;
                OnPropertyChanged("ContentControlView");
            }
        }
        #endregion
        #region Common Function       
        #region AddNodeID
        /// <summary>
        /// Works as a preorder walk: containers get their ID before their children, and the ref
        /// counter carries numbering through recursion. Example: starting at 0 with a Root holding
        /// [Reset, Package[Applet]], Root gets no ID, Reset gets 1, Package 2 and Applet 3, and the
        /// call returns 3.
        /// </summary>
        private int AddNodeID(ObservableCollection<object> m_LoaderItems, ref int counter)
        {

            foreach (var item in m_LoaderItems)
            {
                // Reset, APDU, Script and Applet are numbered as leaves, so their contents are not
                // visited; None and any unmatched type are skipped without using a number.
                switch (GetLoaderItemType(item))
                {
                    case LoaderItemType.Root:
                        AddNodeID(((LoaderItemRoot)item).Items, ref counter);
                        break;
                    case LoaderItemType.Reset:
                        counter = counter + 1;
                        ((LoaderItemReset)item).NodeID = counter;
                        break;
                    case LoaderItemType.APDU: counter = counter + 1;
                        ((LoaderItemApdu)item).NodeID = counter;
                        break;
                    case LoaderItemType.Script: counter = counter + 1;
                        ((LoaderItemScript)item).NodeID = counter;
                        break;
                    case LoaderItemType.CommunicationProtocol: counter = counter + 1;
                        ((LoaderItemCommunicationProtocol)item).NodeID = counter;
                        AddNodeID(((LoaderItemCommunicationProtocol)item).Items, ref counter);
                        break;
                    case LoaderItemType.SecurityProtocol: counter = counter + 1;
                        ((LoaderItemSecurityProtocol)item).NodeID = counter;
                        AddNodeID(((LoaderItemSecurityProtocol)item).Items, ref counter);
                        break;
                    case LoaderItemType.Package: counter = counter + 1;
                        ((LoaderItemPackage)item).NodeID = counter;
                        AddNodeID(((LoaderItemPackage)item).Items, ref counter);
                        break;
                    case LoaderItemType.Applet: counter = counter + 1;
                        ((LoaderItemApplet)item).NodeID = counter;
                        break;
                    case LoaderItemType.None: break;
                }
            }         
            // Runs on every call, including each recursive one, and also when the collection is
            // empty.
            mainWindowViewModel.IsUiChange = true;
            return counter;
        }
        #endregion
        #region Consistency Check
        private void DoCheckConsistency()
        {
            // Wraps the single selected item in a collection so the checker takes the same input
            // shape as for the whole tree.
            LoaderCheckConsistency(new ObservableCollection<object> { selectedLoaderItem });
        }

        private void LoaderCheckConsistency(ObservableCollection<object> items)
        {
            Views.LoaderConsistencyCheckerView view = new Views.LoaderConsistencyCheckerView();
            var viewModel = new LoaderConsistencyCheckerViewModel(view, items);
            view.DataContext = viewModel;
            // The error dialog is shown modally, owned by the main window, only when the checker
            // produced messages; otherwise a plain success message appears.
            if (viewModel.ErrorMessageControls.Count > 0)
            {
                view.Owner = Application.Current.MainWindow;
                view.ShowDialog();
            }
            else
            {
                Service.ServiceLocator.ShowMessage("Consistency Check - All Ok.", null);
            }
        }
        #endregion
        #region LoaderExecute

        private void DoLoaderExecute()
        {
            // Checks the whole tree; any reported error blocks execution and shows the dialog
            // instead.
            Views.LoaderConsistencyCheckerView view = new Views.LoaderConsistencyCheckerView();
            var viewModel = new LoaderConsistencyCheckerViewModel(view, m_LoaderItems);
            view.DataContext = viewModel;
            if (viewModel.ErrorMessageControls.Count > 0)
            {
                view.Owner = Application.Current.MainWindow;
                view.ShowDialog();
            }
            else
            {
                viewModel = null;
                // The checker window was never shown, so it is closed and its references dropped
                // before execution begins.
                view.Close();
                view = null;
                // The wait cursor is set on the UI thread before the task starts; every exit path
                // clears it again through the dispatcher.
                Mouse.OverrideCursor = Cursors.Wait;

                // The task is created cold and started below, so execution runs on the thread pool
                // rather than the UI thread.
                Task task = new Task(() =>
                {
                    LoaderExecution loaderExecution = new LoaderExecution();
                    // Handlers are attached before Execute so every command, response and custom
                    // message from this run reaches the logger.
                    SubscribeLoaderExecutionEvents(loaderExecution, true);

                    try
                    {
                        mainWindowViewModel.IsEnableExecuteMenu = false;
                        IsLoaderExecuteEnable = false;
                        mainWindowViewModel.IsRunningProgress = true;
                        ProgressBarVisibility = System.Windows.Visibility.Visible;

                        // Blocks this worker until all items run; an exception skips the three
                        // resets below and moves to a catch clause.
                        loaderExecution.Execute(LoaderItems);

                        mainWindowViewModel.IsEnableExecuteMenu = true;
                        IsLoaderExecuteEnable = true;
                        mainWindowViewModel.IsRunningProgress = false;
                    }
                    catch (Exceptions.InvalidAPDUResponseException responseEx)
                    {
                        // Catch clauses are tried in order. The first two only hide progress and
                        // show the message; the general one also logs it. Dispatcher.Invoke is
                        // synchronous, so the worker waits until the UI thread has run the action.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                        {
                            ProgressBarVisibility = System.Windows.Visibility.Collapsed;
                            Mouse.OverrideCursor = null;
                            Service.ServiceLocator.ShowError(responseEx.Message, Application.Current.MainWindow);
                        }));
                    }
                    catch (Exceptions.VelveNixException ex)
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                        {
                            ProgressBarVisibility = System.Windows.Visibility.Collapsed;
                            Mouse.OverrideCursor = null;
                            Service.ServiceLocator.ShowError(ex.Message, Application.Current.MainWindow);
                        }));
                    }
                    catch (Exception ex)
                    {
                        logger.AddLog(ex.Message);
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                        {
                            ProgressBarVisibility = System.Windows.Visibility.Collapsed;
                            Mouse.OverrideCursor = null;
                            Service.ServiceLocator.ShowError(ex.Message, Application.Current.MainWindow);
                        }));
                    }
                    finally
                    {
                        // Runs whether Execute succeeded or failed, so the execute controls are
                        // always re-enabled and progress hidden on the UI thread.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                        {
                            IsLoaderExecuteEnable = true;
                            mainWindowViewModel.IsEnableExecuteMenu = true;
                            mainWindowViewModel.IsRunningProgress = false;
                            ProgressBarVisibility = System.Windows.Visibility.Collapsed;
                            Mouse.OverrideCursor = null;
                        }));
                    }

                    // Reached when the try block completes or any exception was caught.
                    SubscribeLoaderExecutionEvents(loaderExecution, false);
                    // Dropping the reference after unsubscribing leaves the view model holding
                    // nothing from this run.
                    loaderExecution = null;
                });
                // Returns at once; the UI stays responsive while the task runs.
                task.Start();
            }
        }
        #endregion
        #region to get cipherSuites
        /// <summary>
        /// Builds a new collection on each call holding two PSK cipher suites by their TLS
        /// identifier and name, both passed false as the third argument.
        /// </summary>
        private ObservableCollection<CipherSuite> SetCipherSuites()
        {
            ObservableCollection<CipherSuite> cipherSuites = new ObservableCollection<CipherSuite>();
            cipherSuites.Add(new CipherSuite("002C", "TLS_PSK_WITH_NULL_SHA", false));
            cipherSuites.Add(new CipherSuite("00B0", "TLS_PSK_WITH_NULL_SHA256", false));
            mainWindowViewModel.IsUiChange = true;
            return cipherSuites;
        }
        #endregion
        #region Loader Execution Events
        /// <summary>
        /// With subscribe true, the handlers are removed before being added, so repeated calls
        /// leave each one attached once; removing a handler that is not attached does nothing.
        /// </summary>
        private void SubscribeLoaderExecutionEvents(LoaderExecution loaderExecution, bool subscribe)
        {
            if (subscribe)
            {
                loaderExecution.ApduCommandSent -= LoaderExecution_ApduCommandSent;
                loaderExecution.ApduResponseReceived -= LoaderExecution_ApduResponseReceived;
                loaderExecution.CustomMessageSent -= LoaderExecution_CustomMessageSent;
                
                loaderExecution.ApduCommandSent += LoaderExecution_ApduCommandSent;
                loaderExecution.ApduResponseReceived += LoaderExecution_ApduResponseReceived;
                loaderExecution.CustomMessageSent += LoaderExecution_CustomMessageSent;
            }
            else
            {
                loaderExecution.ApduCommandSent -= LoaderExecution_ApduCommandSent;
                loaderExecution.ApduResponseReceived -= LoaderExecution_ApduResponseReceived;
                loaderExecution.CustomMessageSent -= LoaderExecution_CustomMessageSent;
            }
        }
        /// <summary>
        /// Prefixes keep commands and responses apart in the log; custom messages are logged
        /// unchanged.
        /// </summary>
        private void LoaderExecution_ApduCommandSent(object sender, GenericEventArgs<string> e)
        {
            logger.AddLog("Command : " + e.Argument);
        }
        private void LoaderExecution_ApduResponseReceived(object sender, GenericEventArgs<string> e)
        {
            logger.AddLog("Response : " + e.Argument);
        }
        private void LoaderExecution_CustomMessageSent(object sender, GenericEventArgs<string> e)
        {
            logger.AddLog(e.Argument);
        }
        #endregion
        #endregion
    }
}
