/*
 * Backs a two-tab dialog that edits a two-byte SPI, one-byte KIC and KID, a three-byte TAR and
 * KIC/KID key data, each held as space-separated hex text. The mode properties and the SPI string
 * stay in step both ways: changing a mode rebuilds SPI through SetSPI, and a typed SPI is decoded
 * back into the modes by SetSPIControls. KIC and KID pair with their algorithm, key index and CRC
 * selections in the same way. The public isChanged flag stops these loops: the decoders clear it
 * while they assign properties, and setters rebuild derived values only while it is true.
 * ValidateFields and GetValidationError check the hex-string lengths.
 */
namespace VelveNix.Common.Controls
{
    using VelveNix.Service;

    using Enums;
    using System;
    using System.Text;
    using ViewModel.Base;
    using Prism.Commands;
    using System.Windows.Controls;
    using Common;
    using System.Security;

    public class SecureChannel80DialogViewModel : BaseViewModel
    {
        private bool mIsUiChange = false;
        /// <summary>
        /// Change marker. Most setters set it to true after storing, several of them even when the
        /// value did not change, and it notifies on every assignment. No code in this class sets it
        /// back to false.
        /// </summary>
        public bool IsUiChange
        {
            get { return mIsUiChange; }
            set { mIsUiChange = value; OnPropertyChanged("IsUiChange"); }
        }

        /// <summary>
        /// Re-entrancy switch shared by the linked setters. While it is true, setting a mode
        /// rebuilds SPI, KIC or KID, and typing SPI, KIC or KID decodes them into the modes.
        /// SetSPIControls, SetSPIKICControls and SetSPIKIDControls set it to false while they push
        /// decoded values into properties, so those setters store without rebuilding. SetKIC and
        /// SetKID save the flag on entry and put the saved value back on exit. While it is false,
        /// the SPI setter drops new values entirely.
        /// </summary>
        public bool isChanged = true;

        /// <summary>
        /// The commands are created first, then SetInitialValues writes the defaults. The two
        /// selection-changed commands receive the newly selected algorithm as an object, and their
        /// handlers cast it back to the enum.
        /// </summary>
        public SecureChannel80DialogViewModel()
        {
            this.CmdPrevious = new DelegateCommand(ExecutePrevious);
            this.CmdNext = new DelegateCommand(ExecuteNext);
            this.SelectionChangedKICALGOCommand = new DelegateCommand<Object>(this.ExecuteSelectionChangedKICALGO);
            this.SelectionChangedKIDALGOCommand = new DelegateCommand<Object>(this.ExecuteSelectionChangedKIDALGO);
            this.SetInitialValues();
        }

        #region Private Variables
        private CommandDataFormat mCommandDataFormat;
        private CounterMode mCounterMode;
        private VelveNix.Enums.PORStatus mPORStatus;
        private PORSecurity mPORSecurity;
        /// <summary>
        /// The enable flags only steer which inputs the dialog offers. None of them is read when
        /// SPI, KIC or KID is built, so a disabled selector's value still takes part in the
        /// encoding.
        /// </summary>
        private bool mPORSecurityEnabled;
        private CipherMode mCipherMode;
        private KICAlgoMode mKICAlgoMode;
        private bool mKICAlgoEnabled;
        private IntegrityMode mIntegrityMode;
        private KIDAlgoMode mKIDAlgoMode;
        private bool mKIDAlgoEnabled;
        private MACLengthMode mMACLengthMode;
        private bool mMACLengthModeEnabled;
        /// <summary>
        /// Hex text such as "16 01": two bytes separated by a space, five characters when complete.
        /// ValidateFields and GetValidationError both rely on that five-character length.
        /// </summary>
        private string mSPI;
        /// <summary>
        /// A single byte as two hex digits. The high digit is the key index. The low digit's four
        /// bits hold the algorithm (first two bits) and the algorithm family (last two bits), as
        /// SetSPIKICControls splits them.
        /// </summary>
        private string mKIC;
        private bool mKICEnabled;
        /// <summary>
        /// Same layout as KIC. Under a redundancy-check SPI, the first two bits of the low digit
        /// select the CRC kind instead of an algorithm.
        /// </summary>
        private string mKID;
        private bool mKIDEnabled;
        private PORResponseMessageType mPORResponseMessageType;
        /// <summary>
        /// Radio-style pair that mirrors mPORResponseMessageType. SetInitialValues sets only
        /// Deliver, so Submit starts at its default of false.
        /// </summary>
        private bool mPORResponseMessageTypeDeliver;
        private bool mPORResponseMessageTypeSubmit;
        private KICkeyIndex mKICAlgoKeyIndex;
        private KIDkeyIndex mKIDAlgokeyIndex;
        private CRCMode mCRCMode;
        private bool mCRCModeEnabled;
        private KeyLengthKICMode mKeyLengthKICMode;
        private KeyLengthKIDMode mKeyLengthKIDMode;
        /// <summary>
        /// Key bytes are stored as hex pairs separated by single spaces, so n bytes take 3n−1
        /// characters. That gives 23 characters for 8 bytes, 47 for 16, 71 for 24 and 95 for 32.
        /// These are the text limits TxtKICLength carries and the exact lengths validation demands.
        /// </summary>
        private string mKeyKIC;
        private int mTxtKICLength;
        private string mKeyKID;
        private int mTxtKIDLength;
        /// <summary>
        /// Three bytes written as "XX XX XX", which is eight characters when complete. This is the
        /// length both validation methods require.
        /// </summary>
        private string mTAR;
        private bool mIsNextbuttonEnable;
        private bool mIsPreviousbuttonEnable = false;
        /// <summary>
        /// Index 0 is the first tab and 1 the second. ExecuteNext and ExecutePrevious move only
        /// between these two.
        /// </summary>
        private int mTabSelectedIndex = 0;
        /// <summary>
        /// Selected key length for the KIC key. Besides setting the allowed text length, it decides
        /// which AES mode a KIC with family bits 10 decodes to, because those bits carry no key
        /// size.
        /// </summary>
        private KeyLengthKICMode mKeyLengthKIC;
        /// <summary>
        /// Backs KeyLengthKID and plays the same role for KID's AES CMAC modes. Assigning this
        /// field directly skips the truncation and notifications the property performs.
        /// </summary>
        public KeyLengthKIDMode mKeyLengthKID;
        #endregion

        #region Commands
        /// <summary>
        /// Bound to the navigation buttons; they switch between tab 0 and tab 1 and flip which
        /// button is enabled.
        /// </summary>
        public DelegateCommand CmdPrevious { get; set; }
        public DelegateCommand CmdNext { get; set; }

        /// <summary>
        /// Command on KICAlgo selection changed
        /// </summary>
        public DelegateCommand<object> SelectionChangedKICALGOCommand { get; set; }
        /// <summary>
        /// Bound to the KID algorithm selector. Its handler picks the matching key length, as the
        /// KIC command does for KIC.
        /// </summary>
        public DelegateCommand<object> SelectionChangedKIDALGOCommand { get; set; }
        #endregion

        #region Public properties
        /// <summary>
        /// Stored and announced only. It takes no part in building SPI, KIC or KID.
        /// </summary>
        public CommandDataFormat CommandDataFormat
        {
            get
            {
                return mCommandDataFormat;
            }

            set
            {
                mCommandDataFormat = value;
                OnPropertyChanged("CommandDataFormat");
                IsUiChange = true;
            }
        }

        public CounterMode CounterMode
        {
            get
            {
                return mCounterMode;
            }

            set
            {
                mCounterMode = value;
                // Rebuilds SPI from all six current mode fields, not only the counter. This is
                // skipped while SetSPIControls is pushing decoded bits, because otherwise the
                // setter would re-encode the very SPI being decoded.
                if (isChanged == true)
                    SetSPI(mIntegrityMode, mCipherMode, mCounterMode, mPORResponseMessageType, mPORSecurity, mPORStatus);
                OnPropertyChanged("CounterMode");
                RaisePropertyChanged("KICAlgoMode");
                IsUiChange = true;
            }
        }
        public VelveNix.Enums.PORStatus PORStatus
        {
            get
            {
                return mPORStatus;
            }

            set
            {
                mPORStatus = value;
                if (isChanged == true)
                    SetSPI(mIntegrityMode, mCipherMode, mCounterMode, mPORResponseMessageType, mPORSecurity, mPORStatus);
                
                // With no proof of receipt requested, the PoR security selector is disabled. The
                // stored PORSecurity value is left as it was and still goes into the SPI bits.
                if (mPORStatus == VelveNix.Enums.PORStatus.NoPOR)
                {
                    this.PORSecurityEnabled = false;
                }
                else
                {
                    this.PORSecurityEnabled = true;
                }

                OnPropertyChanged("PORStatus");
                IsUiChange = true;
            }
        }

        public PORSecurity PORSecurity
        {
            get
            {
                return mPORSecurity;
            }

            set
            {
                mPORSecurity = value;
                if (isChanged == true)
                    SetSPI(mIntegrityMode, mCipherMode, mCounterMode, mPORResponseMessageType, mPORSecurity, mPORStatus);
                OnPropertyChanged("PORSecurity");
                IsUiChange = true;
            }
        }

        public bool PORSecurityEnabled
        {
            get
            {
                return mPORSecurityEnabled;
            }

            set
            {
                mPORSecurityEnabled = value;
                OnPropertyChanged("PORSecurityEnabled");
                IsUiChange = true;
            }
        }

        public CipherMode CipherMode
        {
            get
            {
                return mCipherMode;
            }

            set
            {
                mCipherMode = value;
                if (isChanged == true)
                    this.SetSPI(mIntegrityMode, mCipherMode, mCounterMode, mPORResponseMessageType, mPORSecurity, mPORStatus);
               
                // KIC is recomputed in both branches, even while isChanged is false, because
                // SetKIC saves and restores the flag itself. Only the enable flag of the KIC
                // algorithm selector differs. With ciphering off, the KIC byte is still built from
                // the current algorithm and key index.
                if (mCipherMode == CipherMode.NoCiphering)
                {
                    this.KICAlgoEnabled = false;
                    this.SetKIC(mKICAlgoMode, mKICAlgoKeyIndex);
                }
                else
                {
                    this.KICAlgoEnabled = true;
                    this.SetKIC(mKICAlgoMode, mKICAlgoKeyIndex);
                }

                // KeyKIC is announced again because its message in GetValidationError depends on
                // CipherMode.
                OnPropertyChanged("KIC");
                OnPropertyChanged("CipherMode");
                OnPropertyChanged("KeyKIC");
                IsUiChange = true;
            }
        }

        public KICAlgoMode KICAlgoMode
        {
            get
            {
                return mKICAlgoMode;
            }

            set
            {
                mKICAlgoMode = value;
                // The key length is set from the algorithm first, then the KIC byte is rebuilt.
                // Example: selecting three-key TDES with key index 1 sets 24 bytes. SetKIC then
                // writes 0001 1001, which is KIC "19", and decoding "19" yields three-key TDES
                // again.
                if (isChanged == true)
                {
                    this.SetKICKeyLength(mKICAlgoMode, mKIC, 1);
                    SetKIC(mKICAlgoMode, KICAlgoKeyIndex);
                }
                OnPropertyChanged("KICAlgoMode");
                IsUiChange = true;
            }
        }

        public bool KICAlgoEnabled
        {
            get
            {
                return mKICAlgoEnabled;
            }

            set
            {
                mKICAlgoEnabled = value;
                OnPropertyChanged("KICAlgoEnabled");
                IsUiChange = true;
            }
        }

        public IntegrityMode IntegrityMode
        {
            
             get
            {
                return mIntegrityMode;
            }

            set
            {
                // This setter checks for equality, unlike most setters here. Re-assigning the same
                // mode therefore neither rebuilds SPI nor resets the enable flags and KID. Without
                // the check, the decode run by the SPI setter would repeat all of this work when
                // it assigns the mode back.
                if (mIntegrityMode != value)
                {
                    mIntegrityMode = value;
                    if (isChanged == true)
                        this.SetSPI(mIntegrityMode, mCipherMode, mCounterMode, mPORResponseMessageType, mPORSecurity, mPORStatus);
                   
                    // Enable flags by mode: no security disables all KID inputs; cryptographic
                    // checksum enables the KID algorithm and MAC length but not CRC; redundancy
                    // check enables CRC and MAC length but not the KID algorithm. KID is rebuilt
                    // in every case because SetKID reads the integrity bits from the SPI text,
                    // which by now holds the new mode.
                    switch(mIntegrityMode)
                    {
                        case VelveNix.Enums.IntegrityMode.NoSecurity:
                            this.KIDAlgoEnabled = false;
                            this.KIDEnabled = false;
                            this.CRCModeEnabled = false;
                            this.MACLengthModeEnabled = false;
                            this.SetKID(mKIDAlgoMode, mKIDAlgokeyIndex, CRCMode);
                            break;
                        case VelveNix.Enums.IntegrityMode.CryptographicChecksum:
                            this.KIDAlgoEnabled = true;
                            this.KIDEnabled = true;
                            this.CRCModeEnabled = false;
                            this.MACLengthModeEnabled = true;
                            this.SetKID(mKIDAlgoMode, mKIDAlgokeyIndex, CRCMode);
                            break;
                        case VelveNix.Enums.IntegrityMode.RedundancyCheck:
                            this.KIDAlgoEnabled = false;
                            this.KIDEnabled = true;
                            this.CRCModeEnabled = true;
                            this.MACLengthModeEnabled = true;
                            this.SetKID(mKIDAlgoMode, mKIDAlgokeyIndex, CRCMode);
                            break;
                    }

                    OnPropertyChanged("IntegrityMode");
                    OnPropertyChanged("KeyKID");
                    OnPropertyChanged("KID");
                    OnPropertyChanged("MACLengthModeEnabled");
                    OnPropertyChanged("KIDEnabled");
                    IsUiChange = true;
                }
            }
        }

        public KIDAlgoMode KIDAlgoMode
        {
            get
            {
                return mKIDAlgoMode;
            }

            set
            {
                mKIDAlgoMode = value;
                // Like KICAlgoMode, the key length comes from the algorithm first and then KID is
                // rebuilt. SetKID encodes the algorithm only when the SPI integrity bits are 10 or
                // neither 10 nor 01. Under a redundancy check, the rebuilt byte is the CRC-based
                // one.
                if (isChanged == true)
                {
                    this.SetKIDKeyLength(mKIDAlgoMode, KID, 1);
                    SetKID(mKIDAlgoMode, KIDAlgokeyIndex, CRCMode);
                }
                OnPropertyChanged("KIDAlgoMode");
                IsUiChange = true;
            }
        }

        public bool KIDAlgoEnabled
        {
            get
            {
                return mKIDAlgoEnabled;
            }

            set
            {
                mKIDAlgoEnabled = value;
                OnPropertyChanged("KIDAlgoEnabled");
            }
        }

        public MACLengthMode MACLengthMode
        {
            get
            {
                return mMACLengthMode;
            }

            set
            {
                mMACLengthMode = value;
                OnPropertyChanged("MACLengthMode");
                IsUiChange = true;
            }
        }

        public bool MACLengthModeEnabled
        {
            get { return mMACLengthModeEnabled; }
            set { if (value != mMACLengthModeEnabled) { mMACLengthModeEnabled = value; OnPropertyChanged("MACLengthModeEnabled"); } }
        }

        public string SPI
        {
            get
            {
                return mSPI;
            }

            set
            {
                // A new SPI is taken only while isChanged is true and only when it differs from
                // the stored text. During a decode, assignments are dropped, so SetSPIControls is
                // not re-entered through the properties it sets.
                if (isChanged == true)
                {
                    if (value != mSPI)
                    {
                        value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                        mSPI = value;
                        OnPropertyChanged("SPI");
                        // A partly typed SPI, with any count of hex digits other than four, is
                        // stored and shown but not decoded. The modes keep their last values until
                        // the SPI is complete.
                        if (mSPI.Replace(" ", "").Length != 4)
                        {
                            return;
                        }
                        this.SetSPIControls(mSPI);
                    }
                }
                IsUiChange = true;
            }
        }

        public string KIC
        {
            get
            {
                return mKIC;
            }

            set
            {
                // Only a changed value is processed. An odd length is stored and announced without
                // decoding, so typing the first digit does nothing further. An even length,
                // including empty, goes to SetSPIKICControls, which acts only on exactly two
                // characters. The key length is derived from the low digit beforehand, and only
                // while isChanged is true.
                if (mKIC != value)
                {
                    value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                    mKIC = value;

                    if (value.Length%2==0)
                    {
                        if (isChanged == true)
                        {
                            this.SetKICKeyLength(KICAlgoMode, mKIC, 2);
                        }
                        this.SetSPIKICControls(mKIC);
                    }
                    OnPropertyChanged("KIC");
                    
                }
                IsUiChange = true;
            }
        }

        public bool KICEnabled
        {
            get
            {
                return mKICEnabled;
            }

            set
            {
                mKICEnabled = value;
                OnPropertyChanged("KICEnabled");
            }
        }

        public string KID
        {
            get
            {
                return mKID;
            }

            set
            {
                // Unlike KIC, there is no equality check here. Every assignment of even length
                // re-runs SetSPIKIDControls, including SetKID writing back the byte that is
                // already stored.
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                mKID = value;
                if (value.Length%2==0)
                {
                    if (isChanged == true)
                    {
                        SetKIDKeyLength(KIDAlgoMode, mKID, 2);
                    }
                    SetSPIKIDControls(mKID);
                }
                OnPropertyChanged("KID");
                IsUiChange = true;
            }
        }

        public bool KIDEnabled
        {
            get
            {
                return mKIDEnabled;
            }

            set
            {
                mKIDEnabled = value;
                OnPropertyChanged("KIDEnabled");
                IsUiChange = true;
            }
        }

       
        public VelveNix.Enums.PORResponseMessageType PORResponseMessageType
        {
            get
            {
                return mPORResponseMessageType;
            }

            set
            {
                mPORResponseMessageType = value;
                OnPropertyChanged("PORResponseMessageType");

                // While isChanged is true, the new type is encoded into the SPI, and decoding that
                // SPI sets the Deliver/Submit pair. While it is false, during a decode, the pair
                // is set here directly and SPI is left alone.
                if (isChanged == true)
                    SetSPI(mIntegrityMode, mCipherMode, mCounterMode, mPORResponseMessageType, mPORSecurity, mPORStatus);
                else if (mPORResponseMessageType == PORResponseMessageType.Submit)
                {
                    this.PORResponseMessageTypeDeliver = false;
                    this.PORResponseMessageTypeSubmit = true;
                }
                else
                {
                    this.PORResponseMessageTypeDeliver = true;
                    this.PORResponseMessageTypeSubmit = false;
                }

                IsUiChange = true;
            }
        }

        public bool PORResponseMessageTypeDeliver
        {
            get
            {
                return mPORResponseMessageTypeDeliver;
            }
            set
            {
                // Deliver drives the enum: true selects Deliver and false selects Submit, and the
                // enum setter then updates the pair. This happens only on a real change, so
                // re-checking an already checked option does nothing.
                if (mPORResponseMessageTypeDeliver != value)
                {
                    mPORResponseMessageTypeDeliver = value;
                    OnPropertyChanged("PORResponseMessageTypeDeliver");
                    if (this.PORResponseMessageTypeDeliver == true)
                    {
                        this.PORResponseMessageType = PORResponseMessageType.Deliver;
                    }
                    else
                    {
                        this.PORResponseMessageType = PORResponseMessageType.Submit;
                    }
                }
                IsUiChange = true;
            }
        }

        public bool PORResponseMessageTypeSubmit
        {
            get
            {
                return mPORResponseMessageTypeSubmit;
            }
            set
            {
                // Unlike Deliver, this setter does not touch the enum. A Submit choice reaches the
                // enum only when Deliver turns false.
                if (mPORResponseMessageTypeSubmit != value)
                {
                    mPORResponseMessageTypeSubmit = value;
                    OnPropertyChanged("PORResponseMessageTypeSubmit");
                }
                IsUiChange = true;
            }
        }

        public KICkeyIndex KICAlgoKeyIndex
        {
            get
            {
                return mKICAlgoKeyIndex;
            }

            set
            {
                mKICAlgoKeyIndex = value;
                OnPropertyChanged("KICAlgoKeyIndex");

                // Rebuilds KIC with the new key index in the high digit. The low digit is
                // recomputed from the current algorithm at the same time.
                if (isChanged == true)
                {
                    SetKIC(KICAlgoMode, mKICAlgoKeyIndex);
                }
                IsUiChange = true;
            }
        }

        public KIDkeyIndex KIDAlgokeyIndex
        {
            get
            {
                return mKIDAlgokeyIndex;
            }

            set
            {
                mKIDAlgokeyIndex = value;
                OnPropertyChanged("KIDAlgokeyIndex");

                // Rebuilds KID with the new index. The low digit is recomputed too, from the
                // algorithm or the CRC depending on the SPI integrity bits.
                if (isChanged == true)
                {
                    SetKID(KIDAlgoMode, KIDAlgokeyIndex, CRCMode);
                }
                IsUiChange = true;
            }
        }

        public CRCMode CRCMode
        {
            get
            {
                return mCRCMode;
            }

            set
            {
                mCRCMode = value;

                // The CRC choice affects KID only when the SPI integrity bits are 01. SetKID then
                // writes CRC16 as low digit 1 (0001) and CRC32 as 5 (0101), so with key index 1
                // the KID becomes "11" or "15".
                if (isChanged == true)
                {
                    SetKID(mKIDAlgoMode, mKIDAlgokeyIndex, mCRCMode);
                }
                OnPropertyChanged("CRCMode");
                IsUiChange = true;
            }
        }

        public bool CRCModeEnabled
        {
            get
            {
                return mCRCModeEnabled;
            }

            set
            {
                mCRCModeEnabled = value;
                OnPropertyChanged("CRCModeEnabled");
                IsUiChange = true;
            }
        }

        /// <summary>
        /// Stored and announced only. The length that drives text limits, truncation, validation
        /// and the choice of AES mode is KeyLengthKIC.
        /// </summary>
        public KeyLengthKICMode KeyLengthKICMode
        {
            get
            {
                return mKeyLengthKICMode;
            }

            set
            {
                mKeyLengthKICMode = value;
                OnPropertyChanged("KeyLengthKICMode");
                IsUiChange = true;
            }
        }

        /// <summary>
        /// Like KeyLengthKICMode, this is stored and announced only. KeyLengthKID is the length the
        /// rest of the class reads.
        /// </summary>
        public KeyLengthKIDMode KeyLengthKIDMode
        {
            get
            {
                return mKeyLengthKIDMode;
            }

            set
            {
                mKeyLengthKIDMode = value;
                OnPropertyChanged("KeyLengthKIDMode");
                IsUiChange = true;
            }
        }

        public string KeyKIC
        {
            get
            {
                return mKeyKIC;
            }

            set
            {
                // No length check is made here. The text limit comes from TxtKICLength, and the
                // checks come from ValidateFields and GetValidationError.
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                mKeyKIC = value;
                OnPropertyChanged("KeyKIC");
                IsUiChange = true;
            }
        }

        public int TxtKICLength
        {
            get
            {
                return mTxtKICLength;
            }

            set
            {
                mTxtKICLength = value;
                OnPropertyChanged("TxtKICLength");
                IsUiChange = true;
            }
        }

        public string KeyKID
        {
            get
            {
                return mKeyKID;
            }

            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                mKeyKID = value;
                OnPropertyChanged("KeyKID");
                IsUiChange = true;
            }
        }

        public int TxtKIDLength
        {
            get
            {
                return mTxtKIDLength;
            }

            set
            {
                mTxtKIDLength = value;
                OnPropertyChanged("TxtKIDLength");
                IsUiChange = true;
            }
        }

        public string TAR
        {
            get
            {
                return mTAR;
            }

            set
            {
                // Length is not enforced here; only the eight-character check in the validation
                // methods applies.
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                mTAR = value;
                OnPropertyChanged("TAR");
                IsUiChange = true;
                
            }
        }

        public bool IsNextbuttonEnable
        {
            get
            {
                return mIsNextbuttonEnable;
            }

            set
            {
                if (mIsNextbuttonEnable != value)
                {
                    mIsNextbuttonEnable = value;
                    OnPropertyChanged("IsNextbuttonEnable");
                }
            }
        }

        public bool IsPreviousbuttonEnable
        {
            get
            {
                return mIsPreviousbuttonEnable;
            }

            set
            {
                if (mIsPreviousbuttonEnable != value)
                {
                    mIsPreviousbuttonEnable = value;
                    OnPropertyChanged("IsPreviousbuttonEnable");
                }
            }
        }

        public int TabSelectedIndex
        {
            get
            {
                return mTabSelectedIndex;
            }
            set
            {
                mTabSelectedIndex = value;
                OnPropertyChanged("TabSelectedIndex");
                IsUiChange = true;
            }
        }

        public KeyLengthKICMode KeyLengthKIC
        {
            get { return mKeyLengthKIC; }
            set
            {
                // On a real change, the key text is re-announced and ValidateKeyLengthKICKID
                // adjusts the allowed length and cuts longer text. Example: going from 24 to 16
                // bytes sets the limit to 47 and keeps the first 47 characters of a 71-character
                // key, which are its first 16 bytes.
                if (value != mKeyLengthKIC)
                {
                    mKeyLengthKIC = value;
                    OnPropertyChanged("KeyKIC");
                    GetValidationError("KeyKIC");
                    OnPropertyChanged("KeyLengthKIC");
                    ValidateKeyLengthKICKID(mKeyLengthKIC, "KeyKIC");
                    IsUiChange = true;
                }
            }
        }

       public KeyLengthKIDMode KeyLengthKID
        {
            get { return mKeyLengthKID; }
            set
            {
                // Same as KeyLengthKIC, except that IsUiChange is raised even when the length is
                // unchanged.
                if (value != mKeyLengthKID)
                {
                    mKeyLengthKID = value;
                    OnPropertyChanged("KeyKID");
                    GetValidationError("KeyKID");
                    OnPropertyChanged("KeyLengthKID");
                    ValidateKeyLengthKICKID(mKeyLengthKID, "KeyKID");
                }
                IsUiChange = true;
            }
        }
        #endregion

        /// <summary>
        /// This method is called to set the initial values.
        /// </summary>
        private void SetInitialValues()
        {
            // The security defaults are written to the backing fields, not the properties. No
            // setter therefore rebuilds SPI, KIC or KID, or shows an error, while the values are
            // only partly set, and the values must already agree with each other. They do: counter
            // 10, ciphering 1 and checksum 10 give 000 10 1 10, which is 0x16. Deliver 0, no
            // security 000 and PoR required 01 give 00 0 000 01, which is 0x01. Hence "16 01".
            this.TabSelectedIndex = 0;
            this.IsNextbuttonEnable = true;
            this.IsPreviousbuttonEnable = false;
            mCounterMode = CounterMode.CounterMustBeHigher;
            mPORStatus = PORStatus.PORRequired;
            mPORSecurity = PORSecurity.NoSecurity;
            mPORSecurityEnabled = true;
            mPORResponseMessageTypeDeliver = true;
            mPORResponseMessageType = PORResponseMessageType.Deliver;
            mCipherMode = CipherMode.Ciphering;
            mKICAlgoMode = KICAlgoMode.TDESInOuterCBCMode2keys;
            mKICAlgoKeyIndex = KICkeyIndex._1;
            mKICAlgoEnabled = true;
            mIntegrityMode = IntegrityMode.CryptographicChecksum;
            mKIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode2keys;
            mKIDAlgokeyIndex = KIDkeyIndex._1;
            mKIDAlgoEnabled = true;
            mCommandDataFormat = CommandDataFormat.Expanded;
            mMACLengthMode = MACLengthMode.EightBytes;
            mMACLengthModeEnabled = true;
            mCRCMode = CRCMode.CRC32;
            mCRCModeEnabled = false;
            mTAR = "00 00 00";
            mKICEnabled = true;
            mKIDEnabled = true;
            mSPI = "16 01";
            mKIC = "15";
            mKID = "15";
            mKeyKIC = "";
            mKeyKID = "";
            mTxtKICLength = 47;
            mTxtKIDLength = 47;
            mKeyLengthKIC = KeyLengthKICMode.SixteenBytes;
            mKeyLengthKID = KeyLengthKIDMode.SixteenBytes;
            // With isChanged still true, SetKIC and SetKID recompute the bytes from the modes. For
            // these defaults both yield "15" (index 0001, low digit 0101), matching the values
            // written above.
            SetKIC(KICAlgoMode, KICAlgoKeyIndex);
            SetKID(KIDAlgoMode, KIDAlgokeyIndex, CRCMode);
        }

        /// <summary>
        /// This method is called to clear the values.
        /// </summary>
        public void ClearValues()
        {
            // Unlike SetInitialValues, this goes through the setters, so each assignment runs its
            // cascade. Mode setters rebuild SPI from the fields as they stand at that moment, and
            // each rebuilt SPI is decoded again. The SPI, KIC and KID assignments and the closing
            // SetKIC/SetKID calls follow the mode assignments, so the derived bytes are rebuilt
            // from the defaults last.
            try
            {
                this.TabSelectedIndex = 0;
                this.IsNextbuttonEnable = true;
                this.IsPreviousbuttonEnable = false;
                CounterMode = CounterMode.CounterMustBeHigher;
                PORStatus = Enums.PORStatus.PORRequired;
                PORSecurity = PORSecurity.NoSecurity;
                PORSecurityEnabled = true;
                PORResponseMessageTypeDeliver = true;
                PORResponseMessageType = PORResponseMessageType.Deliver;
                CipherMode = CipherMode.Ciphering;
                KICAlgoMode = KICAlgoMode.TDESInOuterCBCMode2keys;
                KICAlgoKeyIndex = KICkeyIndex._1;
                KICAlgoEnabled = true;
                IntegrityMode = IntegrityMode.CryptographicChecksum;
                KIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode2keys;
                KIDAlgokeyIndex = KIDkeyIndex._1;
                KIDAlgoEnabled = true;
                CommandDataFormat = CommandDataFormat.Expanded;
                MACLengthMode = MACLengthMode.EightBytes;
                MACLengthModeEnabled = true;
                CRCMode = CRCMode.CRC32;
                CRCModeEnabled = false;
                TAR = "00 00 00";
                KICEnabled = true;
                KIDEnabled = true;
                SPI = "16 01";
                KIC = "15";
                KID = "15";
                KeyKIC = "";
                KeyKID = "";
                TxtKICLength = 47;
                TxtKIDLength = 47;
                KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                KeyLengthKID = KeyLengthKIDMode.SixteenBytes;
                this.SetKIC(KICAlgoMode, KICAlgoKeyIndex);
                this.SetKID(KIDAlgoMode, KIDAlgokeyIndex, CRCMode);
            }

            catch (Exception)
            {
                // Any exception from the setter chain lands here and is shown as one generic
                // message. Properties assigned before the failure keep their new values.
                ServiceLocator.ShowError("There are some issue occured, while initializing SCP80 fileds to their default value.");
            }
        }

        /// <summary>
        /// This method is called to apply the SPI properties on the dialogbox.
        /// </summary>
        /// <param name="spi"></param>
        private void SetSPIControls(string spi)
        {
            // Decodes the stored SPI into the mode properties with isChanged off, so the mode
            // setters do not rebuild the SPI being decoded. Each assignment below still runs its
            // setter's other work, such as enable flags and the KIC rebuild in CipherMode.
            isChanged = false;
            string binarySPi = "";
            // Only text of at least five characters ("XX XX") is decoded. Shorter text leaves the
            // modes as they are and just turns the flag back on.
            if (this.SPI.Length >= 5)
            {
                binarySPi = SPI.Replace(" ", "");
                // The two bytes become 16 binary digits, left-padded with zeros so that leading
                // zero bits are kept.
                binarySPi = HexStringConverter.HexStringToBinary(binarySPi).ToString().PadLeft(16, '0');
                if (binarySPi.Length == 16)
                {
                    string integrityMode, cipherMode, counterMode, porResponseMessageType, porSecurity, porStatus;
                    string reservedForFutureUse = string.Empty;

                    // Bit layout, most significant first: three reserved bits, counter (2),
                    // ciphering (1), integrity (2), two reserved bits, PoR response type (1), PoR
                    // security (3) and PoR status (2). Example: "16 01" = 0001 0110 0000 0001
                    // gives counter 10, cipher 1, integrity 10, response 0, security 000 and
                    // status 01.
                    reservedForFutureUse = binarySPi.Substring(0, 3).PadLeft(3, '0');
                    counterMode = binarySPi.Substring(3, 2).PadLeft(2, '0');
                    cipherMode = binarySPi.Substring(5, 1).PadLeft(1, '0');
                    integrityMode = binarySPi.Substring(6, 2).PadLeft(2, '0');
                    reservedForFutureUse = binarySPi.Substring(8, 2).PadLeft(2, '0');
                    porResponseMessageType = binarySPi.Substring(10, 1).PadLeft(1, '0');
                    porSecurity = binarySPi.Substring(11, 3).PadLeft(3, '0');
                    porStatus = binarySPi.Substring(14, 2).PadLeft(2, '0');

                    // Integrity is applied first. Its setter rebuilds KID from the integrity bits
                    // of the SPI now stored. The reserved value 11 is refused.
                    switch (integrityMode)
                    {
                        case "00":
                            this.IntegrityMode = VelveNix.Enums.IntegrityMode.NoSecurity;
                        break;
                        case "01":
                            this.IntegrityMode = VelveNix.Enums.IntegrityMode.RedundancyCheck;
                        break;
                        case "10":
                            this.IntegrityMode = VelveNix.Enums.IntegrityMode.CryptographicChecksum;
                            break;
                        case "11":
                            ServiceLocator.ShowError("'Reserved for Digital Signature'. Please enter correct value of SPI. ");
                            isChanged = true;
                            // The flag was turned back on just before this, so the SPI setter
                            // accepts "00 00" and decodes it in turn. That decode selects no
                            // security, no ciphering, no counter and no PoR. If the SPI still
                            // differs afterwards, the assignment is made once more, and this outer
                            // decode returns without applying the remaining fields.
                            SPI = "00 00";
                            if (this.SPI != "00 00")
                            {
                                SPI = "00 00";
                            }
                            return;
                    }
                    // The cipher bit drives CipherMode, whose setter also rebuilds KIC and enables
                    // or disables the KIC algorithm selector.
                    switch (cipherMode)
                    {
                        case "0":
                            this.CipherMode = VelveNix.Enums.CipherMode.NoCiphering;
                        break;
                        case "1":
                            this.CipherMode = VelveNix.Enums.CipherMode.Ciphering;
                        break;
                    }

                    switch (counterMode)
                    {
                        case "00":
                            this.CounterMode = VelveNix.Enums.CounterMode.NoCounter;
                        break;
                        case "01":
                            this.CounterMode = VelveNix.Enums.CounterMode.CounterAvailableNotChecking;
                        break;
                        case "10":
                            this.CounterMode = VelveNix.Enums.CounterMode.CounterMustBeHigher;
                        break;
                        case "11":
                            this.CounterMode = VelveNix.Enums.CounterMode.CounterMustBeHigherbyOne;
                        break;
                    }

                    // Status 11 is refused and reset to "00 00" in the same way as integrity 11.
                    // Status is applied before PoR security is checked, so an SPI refused for its
                    // security bits has already set its status, which the reset then overwrites.
                    switch (porStatus)
                    {
                        case "00":
                            this.PORStatus = PORStatus.NoPOR;
                        break;
                        case "01":
                            this.PORStatus = PORStatus.PORRequired;
                        break;
                        case "10":
                            this.PORStatus = PORStatus.PORRequiredIfError;
                            break;
                        case "11":
                            ServiceLocator.ShowError("POR is reserved. Please enter correct SPI");
                            isChanged = true;
                            SPI = "00 00";
                            if (this.SPI != "00 00")
                            {
                                SPI = "00 00";
                            }
                            return;
                    }

                    // Six of the eight three-bit codes are accepted. Codes 011 and 111 fall to the
                    // default branch and reset SPI to "00 00" as above.
                    switch (porSecurity)
                    {
                        case "000":
                            this.PORSecurity = PORSecurity.NoSecurity;
                        break;
                        case "001":
                            this.PORSecurity = PORSecurity.RedundancyCheck;
                        break;
                        case "010":
                            this.PORSecurity = PORSecurity.CryptographicChecksum;
                        break;
                        case "100":
                            this.PORSecurity = PORSecurity.Ciphering;
                        break;
                        case "101":
                            this.PORSecurity = PORSecurity.RedundancyCheckWithCiphering;
                        break;
                        case "110":
                            this.PORSecurity = PORSecurity.CryptographicChecksumWithCiphering;
                            break;
                        default:
                            ServiceLocator.ShowError("SPI value is not correct, please enter correct SPI");
                            isChanged = true;
                            SPI = "00 00";
                            if (this.SPI != "00 00")
                            {
                            SPI = "00 00";
                            }
                            return;
                    }

                    // The response bit is applied through the Deliver/Submit pair. Deliver's
                    // setter sets the enum, and with isChanged off the enum setter syncs the pair
                    // without touching SPI.
                    switch (porResponseMessageType)
                    {
                        case "0":
                            this.PORResponseMessageTypeDeliver = true;
                             this.PORResponseMessageTypeSubmit = false;
                            break;
                        case "1":
                            this.PORResponseMessageTypeDeliver = false;
                            this.PORResponseMessageTypeSubmit = true;
                            break;
                    }

                }
                else
                {
                    ServiceLocator.ShowError("SPI is not correct please enter correct SPI");
                    return;
                }
            }
            // Reached after a full decode, or when SPI was too short to decode. The flag is turned
            // back on so that later edits rebuild derived values again.
            isChanged = true;
        }

        private void SetSPIKIDControls(string _KID)
        {
            // Decodes a two-digit KID into the key index and then, depending on the SPI integrity
            // bits, into either the KID algorithm or the CRC mode. The flag is off throughout so
            // those setters do not rebuild KID. Any other length, including the empty string
            // written on refusal, only resets the flag.
            isChanged = false;
            if (_KID.Length == 2)
            {
                var keyIndex = _KID.Substring(0, 1);
                // The high hex digit becomes four binary digits, and Enum.Parse reads that digit
                // string as a decimal number. So digit 3 gives "0011" and the enum value 11, the
                // same four-digit form SetKID writes back.
                var keyIndexValue = (KIDkeyIndex)Enum.Parse(typeof(KIDkeyIndex), HexStringConverter.HexCharToBinary(keyIndex), true);
                this.KIDAlgokeyIndex = keyIndexValue;
                // The low digit's four bits split into byte1, the first two bits, and byte2, the
                // last two bits. byte1 is the algorithm within a family, or the CRC kind; byte2 is
                // the family. Example: digit 5 = 0101 gives byte1 01 and byte2 01.
                string binaryValue = HexStringConverter.HexCharToBinary(_KID.Substring(1, 1));
                var byte1 = binaryValue.Substring(0, 2);
                string byte2 = binaryValue.Substring(2, 2);

                // The integrity bits, positions 6 and 7, are re-read from the SPI text. The decode
                // therefore follows the SPI currently stored rather than the IntegrityMode
                // property.
                if (!string.IsNullOrEmpty(this.SPI) && this.SPI.Length >= 5)
                {
                    string SPIByte2 = "";
                    SPIByte2 = this.SPI.Replace(" ", "");
                    SPIByte2 = HexStringConverter.HexStringToBinary(SPIByte2).ToString().PadLeft(16, '0');
                    if (SPIByte2.Length >= 8)
                    {
                        SPIByte2 = SPIByte2.Substring(6, 2);
                    }
                    else
                    {
                        ServiceLocator.ShowError("SPI is not correct please enter correct SPI");
                        isChanged = true;
                        SPI = string.Empty;
                        if (!string.IsNullOrEmpty(this.SPI))
                        {
                            SPI = string.Empty;
                        }
                        return;
                    }
                    // Under cryptographic checksum (10), family 01 selects two-key (01) or
                    // three-key (10) TDES from byte1, and family 10 selects an AES CMAC size from
                    // KeyLengthKID. Families 00 and 11 are refused, as are 00 and 11 inside family
                    // 01. A refusal shows an error and clears KID with the flag on, so the emptied
                    // KID re-enters this method only to reset the flag.
                    if (SPIByte2 == "10")
                    {
                        switch (byte2)
                        {
                            case "00":
                                {
                                    ServiceLocator.ShowError("'Algorithm known implicitly by both entities' is not allowed, enter correct value.");
                                    isChanged = true; KID = string.Empty;
                                    if (!string.IsNullOrEmpty(this.KID))
                                    {
                                        KID = string.Empty;
                                    }
                                    return;
                                }
                            case "01":
                                {
                                    switch (byte1)
                                    {
                                        case "00":
                                            {
                                                ServiceLocator.ShowError("Simple DES is not supported. Please enter correct value");
                                                isChanged = true; KID = string.Empty;
                                                if (!string.IsNullOrEmpty(this.KID))
                                                {
                                                    KID = string.Empty;
                                                }
                                                return;
                                            }
                                        case "01":
                                            this.KIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode2keys; break;
                                        case "10":
                                            this.KIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode3keys; break;
                                        case "11":
                                            {
                                                ServiceLocator.ShowError("'Value is Reserved. Please enter correct value of KID. ");
                                                isChanged = true; KID = string.Empty;
                                                if (!string.IsNullOrEmpty(this.KID))
                                                {
                                                    KID = string.Empty;
                                                }
                                                return;
                                            }
                                        default:
                                            {
                                                ServiceLocator.ShowError("KID value is not correct, Please enter correct KID.");
                                                isChanged = true; KID = string.Empty;
                                                if (!string.IsNullOrEmpty(this.KID))
                                                {
                                                    KID = string.Empty;
                                                }
                                                return;
                                            }
                                    }
                                }
                                break;
                            case "10":
                                {
                                    // Family 10 carries no key size, so the AES mode is taken from
                                    // KeyLengthKID. An eight-byte length matches no case and
                                    // leaves the mode unchanged.
                                    switch (KeyLengthKID)
                                    {
                                        case KeyLengthKIDMode.SixteenBytes: this.KIDAlgoMode = KIDAlgoMode.AESInCMACMode128Bit; break;
                                        case KeyLengthKIDMode.TwentyFourBytes: this.KIDAlgoMode = KIDAlgoMode.AESInCMACMode192Bit; break;
                                        case KeyLengthKIDMode.ThirtytwoBytes: this.KIDAlgoMode = KIDAlgoMode.AESInCMACMode256Bit; break;
                                    }
                                    break;
                                }
                            case "11":
                                {
                                    ServiceLocator.ShowError("Proprietary Implementations is not allowed, Please enter correct value of KID.");
                                    isChanged = true; KID = string.Empty;
                                    if (!string.IsNullOrEmpty(this.KID))
                                    {
                                        KID = string.Empty;
                                    }
                                    return;
                                }
                            default:
                                {
                                    ServiceLocator.ShowError("KID value is not correct, Please enter correct value.");
                                    isChanged = true; KID = string.Empty;
                                    if (!string.IsNullOrEmpty(this.KID))
                                    {
                                        KID = string.Empty;
                                    }
                                    return;
                                }
                        }
                    }
                    // Under redundancy check (01), only family 01 is accepted, and byte1 chooses
                    // CRC16 (00) or CRC32 (01). For example, KID "15" gives CRC32 and "11" gives
                    // CRC16. Every other combination is refused and clears KID. With integrity 00,
                    // neither branch runs and only the key index is applied.
                    if (SPIByte2 == "01")
                    {
                        switch (byte2)
                        {
                            case "00":
                                {
                                    ServiceLocator.ShowError("'Algorithm known implicitly by both entities' is not allowed, enter correct value.");
                                    isChanged = true; KID = string.Empty;
                                    if (!string.IsNullOrEmpty(this.KID))
                                    {
                                        KID = string.Empty;
                                    }
                                    return;
                                }
                            case "01":
                                {
                                    switch (byte1)
                                    {
                                        case "00":
                                            this.CRCMode = CRCMode.CRC16;
                                            break;
                                        case "01":
                                            this.CRCMode = CRCMode.CRC32;
                                            break;
                                        case "10":
                                            {
                                                ServiceLocator.ShowError("Value is Reserved. Please enter correct value of KID. ");
                                                isChanged = true; KID = string.Empty;
                                                if (!string.IsNullOrEmpty(this.KID))
                                                {
                                                    KID = string.Empty;
                                                }
                                                return;
                                            }
                                        case "11":
                                            {
                                                ServiceLocator.ShowError("Value is Reserved. Please enter correct value of KID. ");
                                                isChanged = true; KID = string.Empty;
                                                if (!string.IsNullOrEmpty(this.KID))
                                                {
                                                    KID = string.Empty;
                                                }
                                                return;
                                            }
                                        default:
                                            {
                                                ServiceLocator.ShowError("KID value is not correct, Please enter correct KID.");
                                                isChanged = true; KID = string.Empty;
                                                if (!string.IsNullOrEmpty(this.KID))
                                                {
                                                    KID = string.Empty;
                                                }
                                                return;
                                            }
                                    }
                                }
                                break;
                            case "10":
                                {
                                    {
                                        ServiceLocator.ShowError("Value is Reserved. Please enter correct value of KID. ");
                                        isChanged = true; KID = string.Empty;
                                        if (!string.IsNullOrEmpty(this.KID))
                                        {
                                            KID = string.Empty;
                                        }
                                        return;
                                    }
                                }
                            case "11":
                                {
                                    ServiceLocator.ShowError("Proprietary Implementations is not allowed, Please enter correct value of KID.");
                                    isChanged = true; KID = string.Empty;
                                    if (!string.IsNullOrEmpty(this.KID))
                                    {
                                        KID = string.Empty;
                                    }
                                    return;
                                }
                            default:
                                {
                                    ServiceLocator.ShowError("KID value is not correct, Please enter correct value.");
                                    isChanged = true; KID = string.Empty;
                                    if (!string.IsNullOrEmpty(this.KID))
                                    {
                                        KID = string.Empty;
                                    }
                                    return;
                                }
                        }
                    }
                }
            }
            isChanged = true;
        }

        private void SetSPIKICControls(string _KIC)
        {
            // Decodes a two-digit KIC like SetSPIKIDControls does, but without looking at the SPI.
            // Family 01 accepts two-key (01) and three-key (10) TDES and refuses 00 and 11. Family
            // 10 picks the AES CBC size from KeyLengthKIC. Families 00 and 11 are refused.
            // Example: "19" has low bits 1001, so byte1 is 10 and byte2 is 01, giving three-key
            // TDES.
            isChanged = false;
            if (_KIC.Length == 2)
            {
                var keyIndex = _KIC.Substring(0, 1);
                var keyIndexValue = (KICkeyIndex)Enum.Parse(typeof(KICkeyIndex), HexStringConverter.HexCharToBinary(keyIndex), true);
                // With the flag off, the key-index setter stores the index without rebuilding KIC
                // halfway through this decode.
                this.KICAlgoKeyIndex = keyIndexValue;
                string binaryValue = HexStringConverter.HexCharToBinary(_KIC.Substring(1, 1));
                var byte1 = binaryValue.Substring(0, 2);
                string byte2 = binaryValue.Substring(2, 2);
                switch (byte2)
                {
                    case "00":
                        {
                            ServiceLocator.ShowError("'Algorithm known implicitly by both entities' is not allowed, enter correct value.");
                            isChanged = true; KIC = string.Empty;
                            if (!string.IsNullOrEmpty(this.KIC))
                            {
                                KIC = string.Empty;
                            }
                            return;
                        }
                    case "01":
                        {
                            switch (byte1)
                            {
                                case "00":
                                    {
                                        ServiceLocator.ShowError("Simple DES is not supported. Enter enter correct value");
                                        isChanged = true; KIC = string.Empty;
                                        if (!string.IsNullOrEmpty(this.KIC))
                                        {
                                            KIC = string.Empty;
                                        }
                                        return;
                                    }
                                case "01":
                                    this.KICAlgoMode = KICAlgoMode.TDESInOuterCBCMode2keys;
                                    break;
                                case "10":
                                    this.KICAlgoMode = KICAlgoMode.TDESInOuterCBCMode3Keys;
                                    break;
                                case "11":
                                    {
                                        ServiceLocator.ShowError("Simple DES is not supported. Enter enter correct value");
                                        isChanged = true; KIC = string.Empty;
                                        if (!string.IsNullOrEmpty(this.KIC))
                                        {
                                            KIC = string.Empty;
                                        }
                                        return;
                                    }
                            }
                        }
                        break;
                    case "10":
                        {
                            // As for KID, an eight-byte length picks no AES mode and leaves
                            // KICAlgoMode as it was.
                            switch (KeyLengthKIC)
                            {
                                case KeyLengthKICMode.SixteenBytes: this.KICAlgoMode = KICAlgoMode.AESInCBCMode128Bit; break;
                                case KeyLengthKICMode.TwentyFourBytes: this.KICAlgoMode = KICAlgoMode.AESInCBCMode192Bit; break;
                                case KeyLengthKICMode.ThirtytwoBytes: this.KICAlgoMode = KICAlgoMode.AESInCBCMode256Bit; break;
                            }
                            break;
                        }
                    case "11":
                        {
                            ServiceLocator.ShowError("Proprietary Implementations is not allowed, Please enter correct value.");
                            isChanged = true; KIC = string.Empty;
                            if (!string.IsNullOrEmpty(this.KIC))
                            {
                                KIC = string.Empty;
                            }
                            return;
                        }
                    default:
                        {
                            ServiceLocator.ShowError("KIC value is not correct, Please enter correct value.");
                            isChanged = true; KIC = string.Empty;
                            if (!string.IsNullOrEmpty(this.KIC))
                            {
                                KIC = string.Empty;
                            }
                            return;
                        }
                }
            }
            isChanged = true;
        }

        private void SetKIC(KICAlgoMode kICAlgoMode, VelveNix.Enums.KICkeyIndex kICkeyIndex)
        {
            // Builds the KIC byte from the algorithm and key index. The flag is cleared so that
            // the KIC setter skips its key-length step, although it still runs the decode. The
            // caller's flag value is restored at the end.
            var temp = isChanged;
            this.isChanged = false;
            string keyIndex = "";
            string algoIndex = "";
            string algo = "";
            // The key-index enum is written as four binary digits for the high hex digit, matching
            // what SetSPIKICControls parses.
            keyIndex = ((int)kICkeyIndex).ToString().PadLeft(4, '0');
            // The low digit is algo (two bits) followed by family (two bits). AES CBC of any size
            // is family 10 with algo 00, giving 2. TDES is family 01 with algo 01 for two keys
            // (digit 5) or 10 for three keys (digit 9). Example: index 1 with two-key TDES gives
            // 0001 0101, which is KIC "15".
            if (kICAlgoMode == KICAlgoMode.AESInCBCMode128Bit || kICAlgoMode == KICAlgoMode.AESInCBCMode192Bit || kICAlgoMode == KICAlgoMode.AESInCBCMode256Bit)
            {
                algoIndex = "10";
                algo = "00";
            }
            else
            {
                algoIndex = "01";
                switch (kICAlgoMode)
                {
                    case KICAlgoMode.TDESInOuterCBCMode2keys:
                        algo = "01";
                        break;
                    case KICAlgoMode.TDESInOuterCBCMode3Keys:
                        algo = "10";
                        break;
                }
            }
            string part1 = keyIndex.ToString().PadLeft(4, '0');
            string part2 = (algo+algoIndex).PadLeft(4,'0');

            KIC = HexStringConverter.BinaryToHexString(part1 + part2);
            // Restores the flag saved on entry, even though the nested decode turned it on. A call
            // made during a decode therefore leaves it off, and a call from a user edit leaves it
            // on.
            if (!temp)
            {
                this.isChanged = temp;
            }
            else
            {
                this.isChanged = true;
            }
        }

        private void SetKID(KIDAlgoMode kIDAlgoMode, KIDkeyIndex kIDkeyIndex, CRCMode cRCMode)
        {
            // Builds the KID byte like SetKIC, but the low digit depends on the integrity bits
            // read from the SPI text. Bits 10 encode the KID algorithm, bits 01 encode the CRC
            // kind with family 01, and any other value, or an SPI under five characters, falls
            // back to encoding the algorithm.
            var temp = isChanged;
            this.isChanged = false;
            string SPIByte2 = "";
            string algoIndex = "";
            string algo = "";
            if (!string.IsNullOrEmpty(this.SPI) && this.SPI.Length >= 5)
            {
                SPIByte2 = this.SPI.Replace(" ", "");
                SPIByte2 = HexStringConverter.HexStringToBinary(SPIByte2).ToString().PadLeft(16, '0');
                if (SPIByte2.Length >= 8)
                {
                    SPIByte2 = SPIByte2.Substring(6, 2);
                }
                else
                {
                    ServiceLocator.ShowError("SPI is not correct please enter correct SPI");
                    return;
                }

                if (SPIByte2 == "10")
                {
                    if (kIDAlgoMode == KIDAlgoMode.AESInCMACMode128Bit || kIDAlgoMode == KIDAlgoMode.AESInCMACMode192Bit || kIDAlgoMode == KIDAlgoMode.AESInCMACMode256Bit)
                    {
                        algoIndex = "10";
                        algo = "00";
                    }
                    else
                    {
                        algoIndex = "01";
                        switch (kIDAlgoMode)
                        {
                            case KIDAlgoMode.TDESInOuterCBCMode2keys:
                                algo = "01";
                                break;
                            case KIDAlgoMode.TDESInOuterCBCMode3keys:
                                algo = "10";
                                break;
                        }
                    }
                }
                else if (SPIByte2 == "01")
                {
                    algoIndex = "01";
                    if (cRCMode == CRCMode.CRC16)
                    {
                        algo = "00";
                    }
                    else if (cRCMode == CRCMode.CRC32)
                    {
                        algo = "01";
                    }

                }
            }
            // Reached when neither branch above set anything, for example with integrity bits 00.
            // The algorithm is then encoded as under bits 10, so the default selections under no
            // security still give KID "15".
            if (string.IsNullOrEmpty(algo) && string.IsNullOrEmpty(algoIndex))
            {
                if (kIDAlgoMode == KIDAlgoMode.AESInCMACMode128Bit || kIDAlgoMode == KIDAlgoMode.AESInCMACMode192Bit || kIDAlgoMode == KIDAlgoMode.AESInCMACMode256Bit)
                {
                    algoIndex = "10";
                    algo = "00";
                }
                else
                {
                    algoIndex = "01";
                    switch (kIDAlgoMode)
                    {
                        case KIDAlgoMode.TDESInOuterCBCMode2keys:
                            algo = "01"; break;
                        case KIDAlgoMode.TDESInOuterCBCMode3keys:
                            algo = "10"; break;
                    }
                }
            }

            // The key index goes into the high digit in the same four-binary-digit form SetKIC
            // uses.
            string keyIndex = ((int)kIDkeyIndex).ToString().PadLeft(4, '0').ToString().PadLeft(4, '0');
            string part2 = (algo + algoIndex).PadLeft(4, '0');

            KID = HexStringConverter.BinaryToHexString(keyIndex + part2);
            if (!temp)
            {
                this.isChanged = temp;
            }
            else
            {
                this.isChanged = true;
            }
        }

        private void SetSPI(IntegrityMode integrityMode, CipherMode cipherMode, CounterMode counterMode, PORResponseMessageType pORResponseMessageType, PORSecurity pORSecurity, PORStatus pORStatus)
        {
            // Each enum's integer is printed in decimal and left-padded to its field's width. The
            // pieces are joined into 16 characters for BinaryToHexString, so each value has to
            // print as its field's binary digits; for example, a counter printing 10 gives bits
            // 10. part1 becomes three zeros plus counter, cipher and integrity. part2 becomes two
            // zeros plus response type, PoR security and status, the layout SetSPIControls reads.
            string part1 = ((int)counterMode).ToString().PadLeft(2, '0') + ((int)cipherMode).ToString().PadLeft(1, '0') + ((int)integrityMode).ToString().PadLeft(2, '0');
            string part2 = ((int)pORResponseMessageType).ToString().PadLeft(1, '0') + ((int)pORSecurity).ToString().PadLeft(3, '0') + ((int)pORStatus).ToString().PadLeft(2, '0');
            part1 = part1.ToString().PadLeft(8, '0');
            part2 = part2.ToString().PadLeft(8, '0');

            // Assigning the property decodes the new SPI straight back into the mode properties.
            // Among other things, this rebuilds KIC through the CipherMode setter and sets the
            // Deliver/Submit pair.
            SPI = HexStringConverter.BinaryToHexString(part1 + part2);
        }

        private void ExecuteSelectionChangedKIDALGO(object obj)
        {
            // Receives the newly selected algorithm boxed as an object. A failed cast, such as for
            // null, is shown as an error instead of thrown. Two-key TDES and AES-128 map to 16
            // bytes, three-key TDES and AES-192 to 24 bytes, and AES-256 to 32 bytes.
            try
            {
                switch ((KIDAlgoMode)obj)
                {
                    case KIDAlgoMode.TDESInOuterCBCMode2keys:
                        KeyLengthKID = KeyLengthKIDMode.SixteenBytes;
                        break;
                    case KIDAlgoMode.TDESInOuterCBCMode3keys: KeyLengthKID = KeyLengthKIDMode.TwentyFourBytes;
                        break;
                    case KIDAlgoMode.AESInCMACMode128Bit: KeyLengthKID = KeyLengthKIDMode.SixteenBytes;
                        break;
                    case KIDAlgoMode.AESInCMACMode192Bit: KeyLengthKID = KeyLengthKIDMode.TwentyFourBytes;
                        break;
                    case KIDAlgoMode.AESInCMACMode256Bit: KeyLengthKID = KeyLengthKIDMode.ThirtytwoBytes;
                        break;
                }
            }
            catch (Exception)
            {
                ServiceLocator.ShowError("Auto length selection for KID is not working.");
            }

        }

        private void ExecuteSelectionChangedKICALGO(object obj)
        {
            // Same mapping for KIC as the first mode of SetKICKeyLength. Setting KeyLengthKIC also
            // resizes the allowed text and truncates the key.
            try
            {
                switch ((KICAlgoMode)obj)
                {
                    case KICAlgoMode.TDESInOuterCBCMode2keys:
                        KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                        break;
                    case KICAlgoMode.TDESInOuterCBCMode3Keys: KeyLengthKIC = KeyLengthKICMode.TwentyFourBytes;
                        break;
                    case KICAlgoMode.AESInCBCMode128Bit: KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                        break;
                    case KICAlgoMode.AESInCBCMode192Bit: KeyLengthKIC = KeyLengthKICMode.TwentyFourBytes;
                        break;
                    case KICAlgoMode.AESInCBCMode256Bit: KeyLengthKIC = KeyLengthKICMode.ThirtytwoBytes;
                        break;
                }
            }
            catch (Exception)
            {
                ServiceLocator.ShowError("Auto length selection for KIC is not working.");
            }

        }

        private void ExecuteNext()
        {
            // Moves to the second tab and swaps which navigation button is enabled.
            // ExecutePrevious reverses exactly these three assignments.
            IsNextbuttonEnable = false;
            IsPreviousbuttonEnable = true;
            TabSelectedIndex = 1;
        }

        private void ExecutePrevious()
        {
            TabSelectedIndex = 0;
            IsNextbuttonEnable = true;
            IsPreviousbuttonEnable = false;
        }

        /// <summary>
        /// Method called to validate the selected KIC and KID length
        /// </summary>
        /// <param name="property"></param>
        /// <param name="propertyType"></param>
        private void ValidateKeyLengthKICKID(object property, string propertyType)
        {
            // propertyType selects which key text to adjust, and property is cast to that key's
            // length enum. Each length sets the text limit to 3n−1 characters (8→23, 16→47, 24→71,
            // 32→95) and cuts longer key text to that limit. The 32-byte case only sets the limit.
            switch (propertyType)
            {
                case "KeyKIC":
                    switch ((KeyLengthKICMode)property)
                    {
                        case KeyLengthKICMode.EightBytes:
                            TxtKICLength = 23;
                            if (KeyKIC.Length >= 23)
                            {
                                KeyKIC = KeyKIC.Substring(0, 23);
                            }
                            break;
                        case KeyLengthKICMode.SixteenBytes:
                            TxtKICLength = 47;
                            if (KeyKIC.Length >= 47)
                            {
                                KeyKIC = KeyKIC.Substring(0, 47);
                            }
                            break;
                        case KeyLengthKICMode.TwentyFourBytes:
                            TxtKICLength = 71;
                            if (KeyKIC.Length >= 71)
                            {
                                KeyKIC = KeyKIC.Substring(0, 71);
                            }
                            break;
                        case KeyLengthKICMode.ThirtytwoBytes:
                            TxtKICLength = 95;
                            break;
                        default:
                            break;
                    }
                    break;
                case "KeyKID":
                    switch ((KeyLengthKIDMode)property)
                    {
                        case KeyLengthKIDMode.EightBytes:
                            TxtKIDLength = 23;
                            if (KeyKID.Length >= 23)
                            {
                                KeyKID = KeyKID.Substring(0, 23);
                            }
                            break;
                        case KeyLengthKIDMode.SixteenBytes:
                            TxtKIDLength = 47;
                            if (KeyKID.Length >= 47)
                            {
                                KeyKID = KeyKID.Substring(0, 47);
                            }
                            break;
                        case KeyLengthKIDMode.TwentyFourBytes:
                            TxtKIDLength = 71;
                            if (KeyKID.Length >= 71)
                            {
                                KeyKID = KeyKID.Substring(0, 71);
                            }
                            break;
                        case KeyLengthKIDMode.ThirtytwoBytes:
                            TxtKIDLength = 95;
                            break;
                        default:
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Method is called to validate the fields before writting to file.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="errorBuilder"></param>
        public void ValidateFields(ref bool result, ref StringBuilder errorBuilder)
        {
            // Appends one line per failed check and only ever sets result to false. The caller
            // must pass result in as true and may collect further checks into the same builder.
            // The lengths are those of the spaced hex text: SPI 5, KIC and KID 2, and TAR 8.
            if (string.IsNullOrEmpty(mSPI.Trim()) || mSPI.Length != 5)
            {
                errorBuilder.AppendLine("2 byte SPI is required");
                result = false;
            }
            if (string.IsNullOrEmpty(mKIC) || mKIC.Length != 2)
            {
                errorBuilder.AppendLine("1 byte KIC is required");
                result = false;
            }
            if (string.IsNullOrEmpty(mKID) || mKID.Length != 2)
            {
                errorBuilder.AppendLine("1 byte KID is required.");
                result = false;
            }
            if (string.IsNullOrEmpty(mTAR) || mTAR.Length != 8)
            {
                errorBuilder.AppendLine("3 byte TAR is required");
                result = false;
            }

            // Key data is checked only for the parts in use: the KIC key when ciphering is on, and
            // the KID key when integrity is anything but none. Each is checked against 3n−1
            // characters for its selected length. An empty key fails the same way, since its
            // length matches none of these.
            if (CipherMode != CipherMode.NoCiphering)
            {
                if(KeyLengthKIC == KeyLengthKICMode.EightBytes)
                {
                    if(mKeyKIC.Length != 23)
                    {
                        errorBuilder.AppendLine("08 byte key KIC data required");
                        result = false;
                    }
                }
                if (KeyLengthKIC == KeyLengthKICMode.SixteenBytes)
                {
                    if (mKeyKIC.Length != 47)
                    {
                        errorBuilder.AppendLine("16 byte key KIC data required");
                        result = false;
                    }
                }
                if (KeyLengthKIC == KeyLengthKICMode.TwentyFourBytes)
                {
                    if (mKeyKIC.Length != 71)
                    {
                        errorBuilder.AppendLine("24 byte key KIC data required");
                        result = false;
                    }
                }
                if (KeyLengthKIC == KeyLengthKICMode.ThirtytwoBytes)
                {
                    if (mKeyKIC.Length != 95)
                    {
                        errorBuilder.AppendLine("32 byte key KIC data required");
                        result = false;
                    }
                }
            }
            if (IntegrityMode != IntegrityMode.NoSecurity)
            {
                if (KeyLengthKID == KeyLengthKIDMode.EightBytes)
                {
                    if (mKeyKID.Length != 23)
                    {
                        errorBuilder.AppendLine("08 byte key KID data required");
                        result = false;
                    }
                }
                if (KeyLengthKID == KeyLengthKIDMode.SixteenBytes)
                {
                    if (mKeyKID.Length != 47)
                    {
                        errorBuilder.AppendLine("16 byte key KID data required");
                        result = false;
                    }
                }
                if (KeyLengthKID == KeyLengthKIDMode.TwentyFourBytes)
                {
                    if (mKeyKID.Length != 71)
                    {
                        errorBuilder.AppendLine("24 byte key KID data required");
                        result = false;
                    }
                }
                if (KeyLengthKID == KeyLengthKIDMode.ThirtytwoBytes)
                {
                    if (mKeyKID.Length != 95)
                    {
                        errorBuilder.AppendLine("32 byte key KID data required");
                        result = false;
                    }
                }
            }
        }

        /// <summary>
        /// Represents GetValidationError method.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected override string GetValidationError(string propertyName)
        {
            // Returns the message for one named property, or an empty string when the value is
            // valid or the name is not handled. The rules match ValidateFields, except that an
            // empty key gets its own message before any length check.
            string msgValidationError = "";
            switch (propertyName)
            {
                case "SPI":
                    if (string.IsNullOrEmpty(mSPI) || mSPI.Length != 5)
                    {
                        msgValidationError = "2 byte SPI is required";
                    }
                    break;
                case "KIC":
                    if (string.IsNullOrEmpty(mKIC) || mKIC.Length != 2)
                    {
                        msgValidationError = "1 byte KIC is required";
                    }
                    break;
                case "KID":
                    if (string.IsNullOrEmpty(mKID) || mKID.Length != 2)
                    {
                        msgValidationError = "1 byte KID is required";
                    }
                    break;
                case "KeyKIC":
                    // Same condition as in ValidateFields: the KIC key is checked only with
                    // ciphering on. Otherwise the property reports no error, whatever its text.
                    if (CipherMode != CipherMode.NoCiphering)
                    {
                        if (string.IsNullOrEmpty(mKeyKIC))
                        {
                            msgValidationError = "KIC is required";
                        }
                        else
                        {
                            if (KeyLengthKIC == Enums.KeyLengthKICMode.EightBytes)
                            {
                                if (mKeyKIC.Length != 23)
                                {
                                    msgValidationError = "08 byte KIC data required";
                                }
                            }
                            else if (KeyLengthKIC == Enums.KeyLengthKICMode.SixteenBytes)
                            {
                                if (mKeyKIC.Length != 47)
                                {
                                    msgValidationError = "16 byte KIC data required";
                                }
                            }
                            else if (KeyLengthKIC == Enums.KeyLengthKICMode.TwentyFourBytes)
                            {
                                if (mKeyKIC.Length != 71)
                                {
                                    msgValidationError = "24 byte KIC data required";
                                }
                            }
                            else if (KeyLengthKIC == Enums.KeyLengthKICMode.ThirtytwoBytes)
                            {
                                if (mKeyKIC.Length != 95)
                                {
                                    msgValidationError = "32 byte KIC data required";
                                }
                            }
                        }
                    }
                    break;
                case "KeyKID":
                    if (IntegrityMode != IntegrityMode.NoSecurity)
                    {
                        if (string.IsNullOrEmpty(mKeyKID))
                        {
                            msgValidationError = "KID is required";
                        }
                        else
                        {
                            if (KeyLengthKID == Enums.KeyLengthKIDMode.EightBytes)
                            {
                                if (mKeyKID.Length != 23)
                                {
                                    msgValidationError = "08 byte KID data required";
                                }
                            }
                            else if (KeyLengthKID == Enums.KeyLengthKIDMode.SixteenBytes)
                            {
                                if (mKeyKID.Length != 47)
                                {
                                    msgValidationError = "16 byte KID data required";
                                }
                            }
                            else if (KeyLengthKID == Enums.KeyLengthKIDMode.TwentyFourBytes)
                            {
                                if (mKeyKID.Length != 71)
                                {
                                    msgValidationError = "24 byte KID data required";
                                }
                            }
                            else if (KeyLengthKID == Enums.KeyLengthKIDMode.ThirtytwoBytes)
                            {
                                if (mKeyKID.Length != 95)
                                {
                                    msgValidationError = "32 byte KID data required";
                                }
                            }
                        }
                    }
                    break;
                case "TAR":
                    if (string.IsNullOrEmpty(mTAR) || mTAR.Length != 8)
                    {
                        msgValidationError = "3 byte TAR is required";
                    }
                    break;
                case "KeyLengthKIC":
                    if (string.IsNullOrEmpty(KeyLengthKIC.ToString()))
                    {
                        msgValidationError = "Select length for KIC.";
                    }
                    break;
                case "KeyLengthKID":
                    if (string.IsNullOrEmpty(KeyLengthKID.ToString()))
                    {
                        msgValidationError = "Select length for KID.";
                    }
                    break;
                case "KeyLengthKEK":
                    if (string.IsNullOrEmpty(KeyLengthKID.ToString()))
                    {
                        msgValidationError = "Select length for KEK.";
                    }
                    break;
            }
            return msgValidationError;
        }

        /// <summary>
        /// This method is called to set the Key lenggth for KIC
        /// </summary>
        /// <param name="kICAlgoMode"></param>
        /// <param name="kic"></param>
        /// <param name="paraMeterChanged"></param>
        private void SetKICKeyLength(KICAlgoMode kICAlgoMode, string kic, int paraMeterChanged)
        {
            // paraMeterChanged 1 derives the length from the algorithm, using the same mapping as
            // the selection-changed command. Value 2 derives it from the KIC's low hex digit:
            // digits 1 and D give 8 bytes, 5 gives 16 and 9 gives 24. Any other digit, including
            // AES's 2, leaves the length as it is, and a KIC that is not two characters long is
            // ignored.
            switch (paraMeterChanged)
            {
                case 1:
                    {
                        switch (kICAlgoMode)
                        {
                            case KICAlgoMode.TDESInOuterCBCMode2keys:
                                this.KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                                break;
                            case KICAlgoMode.TDESInOuterCBCMode3Keys:
                                this.KeyLengthKIC = KeyLengthKICMode.TwentyFourBytes;
                                break;
                            case KICAlgoMode.AESInCBCMode128Bit:
                                this.KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                                break;
                            case KICAlgoMode.AESInCBCMode192Bit:
                                this.KeyLengthKIC = KeyLengthKICMode.TwentyFourBytes;
                                break;
                            case KICAlgoMode.AESInCBCMode256Bit:
                                this.KeyLengthKIC = KeyLengthKICMode.ThirtytwoBytes;
                                break;
                        }
                    }
                    break;
                case 2:
                    if (kic.Length == 2)
                    {
                    var keyIndex = kic.Substring(1, 1);
                        switch (keyIndex)
                        {
                            case "1":
                                this.KeyLengthKIC = KeyLengthKICMode.EightBytes;
                                break;
                            case "5":
                                this.KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                                break;
                            case "9":
                                this.KeyLengthKIC = KeyLengthKICMode.TwentyFourBytes;
                                break;
                            case "D":
                                this.KeyLengthKIC = KeyLengthKICMode.EightBytes;
                                break;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// This method is called to set the Key lenggth for KID
        /// </summary>
        /// <param name="kIDAlgoMode"></param>
        /// <param name="paraMeterChanged"></param>
        private void SetKIDKeyLength(KIDAlgoMode kIDAlgoMode, string kid, int paraMeterChanged)
        {
            // Same two modes for KID. In mode 2, digits 1 and D give 8 bytes and 9 gives 24. Any
            // other low digit keeps the current length, and a KID that is not two characters long
            // is ignored.
            switch (paraMeterChanged)
            {
                case 1:
                    {
                        switch (kIDAlgoMode)
                        {
                            case KIDAlgoMode.TDESInOuterCBCMode2keys:
                                this.KeyLengthKID = KeyLengthKIDMode.SixteenBytes;
                                break;
                            case KIDAlgoMode.TDESInOuterCBCMode3keys:
                                this.KeyLengthKID = KeyLengthKIDMode.TwentyFourBytes;
                                break;
                            case KIDAlgoMode.AESInCMACMode128Bit:
                                this.KeyLengthKID = KeyLengthKIDMode.SixteenBytes;
                                break;
                            case KIDAlgoMode.AESInCMACMode192Bit:
                                this.KeyLengthKID = KeyLengthKIDMode.TwentyFourBytes;
                                break;
                            case KIDAlgoMode.AESInCMACMode256Bit:
                                this.KeyLengthKID = KeyLengthKIDMode.ThirtytwoBytes;
                                break;
                        }
                    }
                    break;
                case 2:
                    if (kid.Length == 2)
                {
                    var keyIndex = kid.Substring(1, 1);
                    switch (keyIndex)
                        {
                            case "1":
                                this.KeyLengthKID = KeyLengthKIDMode.EightBytes;
                                break;
                            case "9":
                                this.KeyLengthKID = KeyLengthKIDMode.TwentyFourBytes;
                                break;
                            case "D":
                                this.KeyLengthKID = KeyLengthKIDMode.EightBytes;
                                break;
                        }
                    }
                    break;
            }
        }
    }
}
