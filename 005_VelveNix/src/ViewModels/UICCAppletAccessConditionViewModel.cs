/*
 * Maps a three-byte UICC access condition to a set of checkboxes and back. It is constructed for
 * either an ADFViewModel or a LoaderAccessApplicationParametersViewModel, and reads that owner's
 * coding into the bool properties through CheckCheckboxAfterImport, one bit per flag. On OK,
 * CalculateAppletAccessCondition ORs together the hex Tag of every checked CheckBox in the view's
 * CheckboxContainer and reverses the byte order. It then writes "02" plus the result into the
 * owner that was supplied; Cancel closes without writing. The bool setters raise no change
 * notification, so their values must be in place before the view binds to this instance.
 */
using VelveNix.Common;
using VelveNix.Service;
using VelveNix.Views;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelveNix.ViewModels
{
    class UICCAppletAccessConditionViewModel : ViewModel.Base.BaseViewModel
    {
               
        public DelegateCommand OK { get; set; }
        public DelegateCommand unloadWindow { get; set; }
        /// <summary>
        /// Running OR accumulator with one byte per Tag byte, combined in
        /// CalculateAppletAccessCondition; it starts at zero when the instance is created.
        /// </summary>
        private byte[] defaultAccess = new byte[] { 0, 0, 0 };
        #region Accessors
        /// <summary>
        /// Each bool stands for one checkbox. CheckCheckboxAfterImport sets them from bits 0-19 of
        /// the coding, in the order AppPin1-8, ADM1-10, Always, then LocalPin, and only ever to
        /// true.
        /// </summary>
        bool m_Always;
        public bool Always
        {
            get { return m_Always; }
            set
            {
                m_Always = value;
               
            }
        }
        bool m_AppPin1;
        public bool AppPin1
        {
            get { return m_AppPin1; }
            set
            {
                m_AppPin1 = value;
               
            }
        }
        bool m_AppPin2;
        public bool AppPin2
        {
            get { return m_AppPin2; }
            set
            {
                m_AppPin2 = value;
               
            }
        }
        bool m_AppPin3;
        public bool AppPin3
        {
            get { return m_AppPin3; }
            set
            {
                m_AppPin3 = value;
                
            }
        }
        bool m_AppPin4;
        public bool AppPin4
        {
            get { return m_AppPin4; }
            set
            {
                m_AppPin4 = value;
                
            }
        }
        bool m_AppPin5;
        public bool AppPin5
        {
            get { return m_AppPin5; }
            set
            {
                m_AppPin5 = value;
                
            }
        }
        bool m_AppPin6;
        public bool AppPin6
        {
            get { return m_AppPin6; }
            set
            {
                m_AppPin6 = value;
                
            }
        }
        bool m_AppPin7;
        public bool AppPin7
        {
            get { return m_AppPin7; }
            set
            {
                m_AppPin7 = value;
                
            }
        }
        bool m_AppPin8;
        public bool AppPin8
        {
            get { return m_AppPin8; }
            set
            {
                m_AppPin8 = value;
               
            }
        }
        bool m_ADM1;
        public bool ADM1
        {
            get { return m_ADM1; }
            set
            {
                m_ADM1 = value;
              
            }
        }
        bool m_ADM2;
        public bool ADM2
        {
            get { return m_ADM2; }
            set
            {
                m_ADM2 = value;
               
            }
        }
        bool m_ADM3;
        public bool ADM3
        {
            get { return m_ADM3; }
            set
            {
                m_ADM3 = value;
               
            }
        }
        bool m_ADM4;
        public bool ADM4
        {
            get { return m_ADM4; }
            set
            {
                m_ADM4 = value;
               
            }
        }
        bool m_ADM5;
        public bool ADM5
        {
            get { return m_ADM5; }
            set
            {
                m_ADM5 = value;
               
            }
        }
        bool m_ADM6;
        public bool ADM6
        {
            get { return m_ADM6; }
            set
            {
                m_ADM6 = value;
               
            }
        }
        bool m_ADM7;
        public bool ADM7
        {
            get { return m_ADM7; }
            set
            {
                m_ADM7 = value;
               
            }
        }
        bool m_ADM8;
        public bool ADM8
        {
            get { return m_ADM8; }
            set
            {
                m_ADM8 = value;
               
            }
        }
        bool m_ADM9;
        public bool ADM9
        {
            get { return m_ADM9; }
            set
            {
                m_ADM9 = value;
               
            }
        }
        bool m_ADM10;
        public bool ADM10
        {
            get { return m_ADM10; }
            set
            {
                m_ADM10 = value;
               
            }
        }
        bool m_LocalPin;
        public bool LocalPin
        {
            get { return m_LocalPin; }
            set
            {
                m_LocalPin = value;
               
            }
        }
        /// <summary>
        /// The view is kept so its CheckboxContainer can be read when OK is pressed. Exactly one of
        /// the two owners below is set, by whichever constructor ran.
        /// </summary>
        UICCAppletAccessConditionView uiccappletAccessConditionView;
        LoaderAccessApplicationParametersViewModel UiccaccessMechanism;
        ADFViewModel AccessMechanism;
        #endregion

        #region  Command Members

        public ICommand OkCommand
        {
            // Created on first read and reused on every later read.
            get { return mOkCommand ?? (mOkCommand = new ViewModel.Base.RelayCommand(ExecuteOkCommand)); }
        }
        ICommand mOkCommand;
        void ExecuteOkCommand()
        {
            // The coding reaches the owner before the dialog closes, so the owner already holds it
            // when ShowDialog returns.
            CalculateAppletAccessCondition();
            ServiceLocator.CloseDialog(this);
        }
        public ICommand CancelCommand
        {
            get { return mCancelCommand ?? (mCancelCommand = new ViewModel.Base.RelayCommand(ExecuteCancelCommand)); }

        }
        ICommand mCancelCommand;
        void ExecuteCancelCommand()
        {
            // Cancel leaves the owner's coding as construction left it; for an ADFViewModel owner
            // that is the "00" written by the first constructor.
            ServiceLocator.CloseDialog(this);
        }

        #endregion

        #region "Methods"
        public UICCAppletAccessConditionViewModel(UICCAppletAccessConditionView uiccappletAccessconditionView, ADFViewModel AccessMechanism)
        {
            uiccappletAccessConditionView = uiccappletAccessconditionView;
            this.AccessMechanism = AccessMechanism;
            // If AccessMechanism is called by UIView Page when clicking AccessMechanism DropDown 
            if (AccessMechanism.AccessDomainCoding != null)
            {
                // Writing "" makes the ADF setter store "00" and FullAccess. The lookup below
                // therefore receives "00", one byte with eight clear bits, and every flag stays
                // false.
                AccessMechanism.AccessDomainCoding = "";
                CheckCheckboxAfterImport(AccessMechanism.AccessDomainCoding);
            }


        }

        public UICCAppletAccessConditionViewModel(UICCAppletAccessConditionView uiccappletAccessconditionView, LoaderAccessApplicationParametersViewModel UiccaccessMechanism)
        {
            uiccappletAccessConditionView = uiccappletAccessconditionView;
            this.UiccaccessMechanism = UiccaccessMechanism;
            //If Accessmechanism is called when import a CAP is made
            if (UiccaccessMechanism.TbxAccessDomainDataText != null)
            {
                // Unlike the ADF path, the owner's current text is kept, so an imported coding
                // such as "02010000" pre-sets AppPin1.
                CheckCheckboxAfterImport(UiccaccessMechanism.TbxAccessDomainDataText);
            }

        }
        /// <summary>
        /// Precondition: every checked box's Tag is hex of at least three bytes. Byte i of each Tag
        /// is ORed into defaultAccess[i], and the checkboxes' IsChecked states are read directly
        /// rather than the bool properties.
        /// </summary>
        public void CalculateAppletAccessCondition()
        {
            byte[] AccessCondition = new byte[3];
            foreach (var item in uiccappletAccessConditionView.CheckboxContainer.Children.OfType<CheckBox>().Where(x => x.IsChecked == true))
            {
                AccessCondition = HexStringConverter.ToByteArray(item.Tag.ToString(),
                            HexStringConverter.HexSeparator.None);
                defaultAccess[0] = (byte)(AccessCondition[0] | defaultAccess[0]);
                defaultAccess[1] = (byte)(AccessCondition[1] | defaultAccess[1]);
                defaultAccess[2] = (byte)(AccessCondition[2] | defaultAccess[2]);
            }
            // The accumulated bytes are stored reversed into the last parsed array, or into the
            // fresh three-byte one when nothing is checked. Example: defaultAccess {01,00,04}
            // gives the coding "02040001", and with nothing checked the coding is "02000000".
            AccessCondition[2] = defaultAccess[0];
            AccessCondition[1] = defaultAccess[1];
            AccessCondition[0] = defaultAccess[2];
            // An ADFViewModel owner takes precedence; otherwise the loader view model from the
            // second constructor receives the coding.
            if (AccessMechanism != null)
                AccessMechanism.AccessDomainCoding = "02" + HexStringConverter.FromByteArray(AccessCondition, HexStringConverter.HexSeparator.None);
            else
                UiccaccessMechanism.TbxAccessDomainDataText = "02" + HexStringConverter.FromByteArray(AccessCondition, HexStringConverter.HexSeparator.None);
        }
        public void CheckCheckboxAfterImport(string AccessConditionFulfilled)
        {
            // A coding stored by OK carries the "02" UICC prefix before its three bytes.
            if (AccessConditionFulfilled.Length == 8 && AccessConditionFulfilled.StartsWith("02"))
                AccessConditionFulfilled = AccessConditionFulfilled.Substring(2);
            // Only an all-zero three-byte value is skipped here; other strings, including "00",
            // are parsed.
            if (AccessConditionFulfilled != "000000")
            {
                // BitArray numbers bits from the least significant bit of the first byte. Bit 0 is
                // 0x01 of byte 0, bit 8 is 0x01 of byte 1, and bit 18 is 0x04 of byte 2. So
                // "010000" sets AppPin1 and "000004" sets Always.
                BitArray accessconditions = new BitArray(HexStringConverter.ToByteArray(AccessConditionFulfilled,
                            HexStringConverter.HexSeparator.None));

                // Loops over every bit, eight per parsed byte. The switch has cases only for bits
                // 0-19, so bits past 19 are ignored, and a one-byte input reaches only AppPin1-8.
                // A clear bit leaves the matching flag as it was.
                for (int accesscondition = 0; accesscondition < accessconditions.Length; accesscondition++)
                {
                    switch (accesscondition)
                    {
                        case 0: if (accessconditions[accesscondition])
                                AppPin1 = true;
                            break;
                        case 1: if (accessconditions[accesscondition])
                                AppPin2 = true;
                            break;
                        case 2: if (accessconditions[accesscondition])
                                AppPin3 = true;
                            break;
                        case 3: if (accessconditions[accesscondition])
                                AppPin4 = true;
                            break;
                        case 4: if (accessconditions[accesscondition])
                                AppPin5 = true;
                            break;
                        case 5: if (accessconditions[accesscondition])
                                AppPin6 = true;
                            break;
                        case 6: if (accessconditions[accesscondition])
                                AppPin7 = true;
                            break;
                        case 7: if (accessconditions[accesscondition])
                                AppPin8 = true;
                            break;
                        // Bits 8-15, the second byte, map to ADM1-ADM8.
                        case 8: if (accessconditions[accesscondition])
                                ADM1 = true;
                            break;
                        case 9: if (accessconditions[accesscondition])
                                ADM2 = true;
                            break;
                        case 10: if (accessconditions[accesscondition])
                                ADM3 = true;
                            break;
                        case 11: if (accessconditions[accesscondition])
                                ADM4 = true;
                            break;
                        case 12: if (accessconditions[accesscondition])
                                ADM5 = true;
                            break;
                        case 13: if (accessconditions[accesscondition])
                                ADM6 = true;
                            break;
                        case 14: if (accessconditions[accesscondition])
                                ADM7 = true;
                            break;
                        case 15: if (accessconditions[accesscondition])
                                ADM8 = true;
                            break;
                        // Bits 16-19, the low four bits of the third byte, map to ADM9, ADM10,
                        // Always and LocalPin.
                        case 16: if (accessconditions[accesscondition])
                                ADM9 = true;
                            break;
                        case 17: if (accessconditions[accesscondition])
                                ADM10 = true;
                            break;
                        case 18: if (accessconditions[accesscondition])
                                Always = true;
                            break;
                        case 19: if (accessconditions[accesscondition])
                                LocalPin = true;
                            break;

                    }
                }
            }
        }



        #endregion

    }
}
