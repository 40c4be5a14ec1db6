using System;
using System.Diagnostics;

namespace CoreBaseUtility.MessageBoxEx
{
	/// <summary>
	///  Options for dialog boxes.
	/// </summary>
	/// <remarks>
	/// <para><see cref="DialogOption"/>s are the options from which users can choose in dialog boxes. 
	/// Option objects have a <see cref="Text"/> property that describes the option, and an <see cref="ID"/> 
	/// that specifies which option was chosen. The default dialog options are pre-defined as static 
	/// objects and can be referenced by expressions like <see cref="DialogOption.ResultOK"/>. You can 
	/// create custom dialog options by supplying a text and an unique ID of your own creation. </para>
	/// </remarks>
	[Serializable]
	public class DialogOption
	{
		/// <summary>
		/// A deserialized option is a new instance, so match options by ID rather than by
		/// reference.
		/// </summary>
		string text;
		int id;
		bool predefined;
		bool enabled;
		bool selected;

		/// <summary>
		/// Standard message result option "OK".
		/// </summary>
		public static readonly DialogOption ResultOK = new DialogOption ("OK", -1, true);
		/// <summary>
		/// A separate instance with the same text and ID as ResultOK. Its Enabled and Checked
		/// states are independent of ResultOK's, but both report ID -1.
		/// </summary>
		internal static readonly DialogOption ResultAccept = new DialogOption ("OK", -1, true);
		/// <summary>
		/// Standard message result option "Cancel".
		/// </summary>
		public static readonly DialogOption ResultCancel = new DialogOption ("Cancel", -2, true);
		/// <summary>
		/// Standard message result option "Yes".
		/// </summary>
		public static readonly DialogOption ResultYes = new DialogOption ("Yes", -3, true);
		/// <summary>
		/// Standard message result option "No".
		/// </summary>
		public static readonly DialogOption ResultNo = new DialogOption ("No", -4, true);
		/// <summary>
		/// Standard message result option "Abort".
		/// </summary>
		public static readonly DialogOption ResultAbort = new DialogOption ("Abort", -5, true);
		/// <summary>
		/// Standard message result option "Retry".
		/// </summary>
		public static readonly DialogOption ResultRetry = new DialogOption ("Retry", -6, true);
		/// <summary>
		/// Standard message result option "Ignore".
		/// </summary>
		public static readonly DialogOption ResultIgnore = new DialogOption ("Ignore", -7, true);
		/// <summary>
		/// Standard message result option "Back".
		/// </summary>
		public static readonly DialogOption ResultBack = new DialogOption ("Back", -8, true);
		/// <summary>
		/// Standard message result option "Submit".
		/// </summary>
		public static readonly DialogOption ResultSubmit = new DialogOption ("Submit", -9, true);

		//
		// Pre-defined options
		//

		/// <summary>
		/// Pre-defined option set consisting of the <see cref="ResultOK"/> option.
		/// </summary>
		public static readonly DialogOption[] OK = new DialogOption[] { ResultOK };
		/// <summary>
		/// Holds ResultAccept, not ResultOK, so changing ResultOK's state leaves this set
		/// unchanged.
		/// </summary>
		public static readonly DialogOption[] Accept = new DialogOption[] { ResultAccept };
		/// <summary>
		/// Pre-defined option set consisting of the <see cref="ResultOK"/> and <see cref="ResultCancel"/> options.
		/// </summary>
		public static readonly DialogOption[] OKCancel = new DialogOption[] { ResultOK, ResultCancel };
		/// <summary>
		/// Pre-defined option set consisting of the <see cref="ResultYes"/> and <see cref="ResultNo"/> options.
		/// </summary>
		public static readonly DialogOption[] YesNo = new DialogOption[] { ResultYes, ResultNo };
		/// <summary>
		/// Pre-defined option set consisting of the <see cref="ResultYes"/>, <see cref="ResultNo"/>, and <see cref="ResultCancel"/> options.
		/// </summary>
		public static readonly DialogOption[] YesNoCancel = new DialogOption[] { ResultYes, ResultNo, ResultCancel };
		/// <summary>
		/// Pre-defined option set consisting of the <see cref="ResultAbort"/>, <see cref="ResultRetry"/>, and <see cref="ResultIgnore"/> options.
		/// </summary>
		public static readonly DialogOption[] AbortRetryIgnore = new DialogOption[] { ResultAbort, ResultRetry, ResultIgnore };
		/// <summary>
		/// Pre-defined option set consisting of the <see cref="ResultBack"/> and <see cref="ResultSubmit"/> options.
		/// </summary>
		public static readonly DialogOption[] BackSubmit = new DialogOption[] { ResultBack, ResultSubmit };

		/// <summary>
		/// Creates a new user-defined option.
		/// </summary>
		/// <param name="text">A text describing the option.</param>
		/// <param name="ID">An ID that is returned when the user selects this option.</param>
		public DialogOption(string text, int ID)
		{
			// IDs -1 to -9 belong to the predefined options, so custom IDs start at 0.
			Trace.Assert(ID >= 0, "Do not use IDs < 0 for custom dialog options, because they are reserved for predefined options.");
			
			this.text = text;
			id = ID;
			predefined = false;
			enabled = true;
			selected = false;
		}

		/// <summary>
		/// Chains to the public constructor with ID 0 so its check against negative IDs passes,
		/// then overwrites the ID. For example, ResultCancel passes 0 to the check and ends with ID
		/// -2.
		/// </summary>
		internal DialogOption(string text, int ID, bool predefined) : this(text, 0)
		{
			id = ID;
			this.predefined = predefined;
			enabled = true;
			selected = false;
		}

		/// <summary>
		/// A text describing the options.
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
		}
		
		/// <summary>
		/// Gets an ID. If the user selects this option, the dialog box returns this ID.
		/// </summary>
		public int ID
		{
			get
			{
				return id;
			}
		}
		
		/// <summary>
		/// Returns whether this is a pre-defined option.
		/// </summary>
		public bool Predefined
		{
			get
			{
				return predefined;
			}
		}

		/// <summary>
		/// Predefined options are shared static instances, so setting this on one changes it in
		/// every dialog that uses that instance.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		/// <summary>
		/// Shared like Enabled on predefined options.
		/// </summary>
		public bool Checked
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
			}
		}

		public override string ToString()
		{
			// For example, ResultCancel gives "predefined: ID:-2 Text:Cancel".
			return string.Format("{0}: ID:{1} Text:{2}", Predefined ? "predefined" : "custom", ID, Text);
		}
	}
}
