/*
 * Dialog view model that turns checked access-condition boxes into a two-byte hex string on
 * LoaderAppletViewModel.AccessCondition, and in reverse ticks flags from an existing string. The
 * constructor decodes any current AccessCondition into the Always, CHV1, CHV2 and ADM0–ADM10
 * flags. OK ORs the hex Tag of every checked CheckBox in the view's CheckboxContainer, swaps the
 * two bytes and writes the result back before closing. Cancel closes without touching
 * AccessCondition. Encoding reads the checkboxes directly rather than the boolean properties, so
 * the two directions agree only through bit positions.
 */
using VelveNix.Common;
using VelveNix.Service;
using VelveNix.ViewModel.Base;
using VelveNix.Views;
using Prism.Commands;
using System;
using System.Collections;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelveNix.ViewModels
{
    class AppletAccessConditionViewModel : BaseViewModel
    {
        #region Delegate
        public DelegateCommand OK
        {
            get;
            set;
        }

        public DelegateCommand unloadWindow
        {
            get;
            set;
        }
        #endregion Delegate

        /// <summary>
        /// OR accumulator for the two tag bytes, kept in Tag order; because it is a field and is
        /// never reset, bits gathered by one OK remain set for a later OK on the same instance.
        /// </summary>
        byte[] defaultAccess = new byte[2];

        #region Constructor
        public AppletAccessConditionViewModel(AppletAccessConditionView appletAccessconditionView, LoaderAppletViewModel loaderAppletViewModel)
        {
            // The view is stored because CalculateAppletAccessCondition later reads its
            // checkboxes; decoding in this constructor only sets the flag properties.
            appletAccessConditionView = appletAccessconditionView;
            this.loaderAppletViewModel = loaderAppletViewModel;

            // A null AccessCondition leaves every flag false.
            if (loaderAppletViewModel.AccessCondition != null)
            {
                CheckCheckboxAfterImport(loaderAppletViewModel.AccessCondition);
            }
        }
        #endregion Constructor

        #region Properties
        bool m_Always;
        /// <summary>
        /// These flag setters store the value without calling OnPropertyChanged.
        /// </summary>
        public bool Always
        {
            get
            {
                return m_Always;
            }
            set
            {
                if (m_Always != value)
                {
                    m_Always = value;
                }
            }
        }
        bool m_CHV1;
        public bool CHV1
        {
            get
            {
                return m_CHV1;
            }
            set
            {
                if (m_CHV1 != value)
                {
                    m_CHV1 = value;
                }
            }
        }
        bool m_CHV2;
        public bool CHV2
        {
            get
            {
                return m_CHV2;
            }
            set
            {
                if (m_CHV2 != value)
                {
                    m_CHV2 = value;
                }
            }
        }
        bool m_ADM0;
        public bool ADM0
        {
            get
            {
                return m_ADM0;
            }
            set
            {
                if (m_ADM0 != value)
                {
                    m_ADM0 = value;
                }
            }
        }
        bool m_ADM1;
        public bool ADM1
        {
            get
            {
                return m_ADM1;
            }
            set
            {
                if (m_ADM1 != value)
                {
                    m_ADM1 = value;
                }
            }
        }
        bool m_ADM2;
        public bool ADM2
        {
            get
            {
                return m_ADM2;
            }
            set
            {
                if (m_ADM2 != value)
                {
                    m_ADM2 = value;
                }
            }
        }
        bool m_ADM3;

        public bool ADM3
        {
            get
            {
                return m_ADM3;
            }
            set
            {
                if (m_ADM3 != value)
                {
                    m_ADM3 = value;
                }
            }
        }
        bool m_ADM4;
        public bool ADM4
        {
            get
            {
                return m_ADM4;
            }
            set
            {
                if (m_ADM4 != value)
                {
                    m_ADM4 = value;
                }
            }
        }
        bool m_ADM5;
        public bool ADM5
        {
            get
            {
                return m_ADM5;
            }
            set
            {
                if (m_ADM5 != value)
                {
                    m_ADM5 = value;
                }
            }
        }
        bool m_ADM6;
        public bool ADM6
        {
            get
            {
                return m_ADM6;
            }
            set
            {
                if (m_ADM6 != value)
                {
                    m_ADM6 = value;
                }
            }
        }
        bool m_ADM7;
        public bool ADM7
        {
            get
            {
                return m_ADM7;
            }
            set
            {
                if (m_ADM7 != value)
                {
                    m_ADM7 = value;
                }
            }
        }
        bool m_ADM8;
        public bool ADM8
        {
            get
            {
                return m_ADM8;
            }
            set
            {
                if (m_ADM8 != value)
                {
                    m_ADM8 = value;
                }
            }
        }
        bool m_ADM9;
        public bool ADM9
        {
            get
            {
                return m_ADM9;
            }
            set
            {
                if (m_ADM9 != value)
                {
                    m_ADM9 = value;
                }
            }
        }
        bool m_ADM10;
        public bool ADM10
        {
            get
            {
                return m_ADM10;
            }
            set
            {
                if (m_ADM10 != value)
                {
                    m_ADM10 = value;
                }
            }
        }
        #endregion Properties

        #region Command

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        private ICommand mOkCommand;
        public ICommand OkCommand
        {
            get
            {
                return mOkCommand ?? (mOkCommand = new RelayCommand(ExecuteOkCommand));
            }
        }
        void ExecuteOkCommand()
        {
            // Encoding runs only here, so AccessCondition changes on OK and never on Cancel.
            CalculateAppletAccessCondition();
            ServiceLocator.CloseDialog(this);
        }

        private ICommand mCancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return mCancelCommand ?? (mCancelCommand = new RelayCommand(ExecuteCancelCommand));
            }
        }

        private void ExecuteCancelCommand()
        {
            ServiceLocator.CloseDialog(this);
        }
        #endregion Command

        #region Private Methods
        private AppletAccessConditionView appletAccessConditionView;
        private LoaderAppletViewModel loaderAppletViewModel;
        public void CalculateAppletAccessCondition()
        {
            byte[] access = new byte[2];
            // Each Tag must parse to at least two bytes, or the indexing below throws. For
            // example, Tags "0100" and "0010" parse to 01 00 and 00 10, and together they OR into
            // defaultAccess 01 10.
            foreach (var checkbox in appletAccessConditionView.CheckboxContainer.Children.OfType<CheckBox>().Where(x => x.IsChecked == true))
            {
                access = HexStringConverter.ToByteArray(checkbox.Tag.ToString(), HexStringConverter.HexSeparator.None);
                defaultAccess[0] = (byte)(access[0] | defaultAccess[0]);
                defaultAccess[1] = (byte)(access[1] | defaultAccess[1]);
            }
            // The bytes are written in swapped order, so defaultAccess 01 10 is stored as bytes 10
            // 01. With no box checked, access is still the fresh zero array and receives whatever
            // defaultAccess already holds.
            access[1] = defaultAccess[0];
            access[0] = defaultAccess[1];
            loaderAppletViewModel.AccessCondition = HexStringConverter.FromByteArray(access, HexStringConverter.HexSeparator.None);
        }

        public void CheckCheckboxAfterImport(string AccessConditionFulfilled)
        {
            // check the selected flags again.
            if (AccessConditionFulfilled != "0000")
            {
                // BitArray numbers bits from the least significant bit of the first byte, so
                // indexes 0–7 come from byte 0 and 8–15 from byte 1. Because of the swap in
                // CalculateAppletAccessCondition, byte 0 holds the ORed second bytes of the tags.
                System.Collections.BitArray bitArray1 = new System.Collections.BitArray(HexStringConverter.ToByteArray(AccessConditionFulfilled, HexStringConverter.HexSeparator.None));
                // Indexes 7 and 11 have no case, and any bits past 15 from a longer string fall
                // through the switch unused.
                for (int i = 0; i < bitArray1.Length; i++)
                {
                    // Example: "0180" parses to 01 80; bit 0 of byte 0 sets ADM4, and bit 7 of
                    // byte 1, which is index 15, sets ADM3.
                    switch (i)
                    {
                        case 0:
                            if (bitArray1[i] == true)
                                ADM4 = true;
                            break;
                        case 1:
                            if (bitArray1[i] == true)
                                ADM5 = true;
                            break;
                        case 2:
                            if (bitArray1[i] == true)
                                ADM6 = true;
                            break;
                        case 3:
                            if (bitArray1[i] == true)
                                ADM7 = true;
                            break;
                        case 4:
                            if (bitArray1[i] == true)
                                ADM8 = true;
                            break;
                        case 5:
                            if (bitArray1[i] == true)
                                ADM9 = true;
                            break;
                        case 6:
                            if (bitArray1[i] == true)
                                ADM10 = true;
                            break;
                        case 8:
                            if (bitArray1[i] == true)
                                Always = true;
                            break;
                        case 9:
                            if (bitArray1[i] == true)
                                CHV1 = true;
                            break;
                        case 10:
                            if (bitArray1[i] == true)
                                CHV2 = true;
                            break;
                        case 12:
                            if (bitArray1[i] == true)
                                ADM0 = true;
                            break;
                        case 13:
                            if (bitArray1[i] == true)
                                ADM1 = true;
                            break;
                        case 14:
                            if (bitArray1[i] == true)
                                ADM2 = true;
                            break;
                        case 15:
                            if (bitArray1[i] == true)
                                ADM3 = true;
                            break;
                    }
                }
            }
        }

        #endregion Private Methods
    }
}
