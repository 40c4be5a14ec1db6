/*
 * Static helpers shared by the view models. They show modal message boxes titled with the entry
 * assembly's product name, close a dialog by its view model, split a hex TLV string into its
 * elements, and check whether a file is read-only. Each message box method uses the owner overload
 * only when an owner window is given, so a null owner gives a box with no owner. TLV_Parser works
 * on hex text, two characters per byte, and returns substrings of that text rather than decoded
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;

namespace VelveNix.Service
{
    public static class ServiceLocator
    {
        /// <summary>
        /// Static and mutable, so one value is shared by every caller in the process; it starts as
        /// false.
        /// </summary>
        public static bool IsSCP81ProtocolSelected = false;

        public static void CloseDialog(object viewModel)
        {
            // Matches windows by reference to this exact DataContext object; Single throws if no
            // open window matches, or if more than one does.
            Window w = System.Windows.Application.Current.Windows.Cast<Window>().Single(p => p.DataContext == viewModel);
            // Setting DialogResult closes a window opened with ShowDialog; on a window that was
            // not shown modally, WPF throws InvalidOperationException instead.
            w.DialogResult = true;
        }

        public static void ShowMessage(string message, Window owner = null)
        {
            if (owner == null)
                System.Windows.MessageBox.Show(message, ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
            else
                System.Windows.MessageBox.Show(owner, message, ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowError(string error, Window owner = null)
        {
            if (owner == null)
                System.Windows.MessageBox.Show(error, ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            else
                System.Windows.MessageBox.Show(owner, error, ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Shows the error with the exception's message under it, when there is one. Generic, so
        /// that ShowError(text, null) still means the owner-window overload.
        /// </summary>
        public static void ShowError<TException>(string error, TException exception) where TException : Exception
        {
            // Puts the exception message on its own line under the text, e.g. "Save failed" then a
            // newline then the exception's message.
            ShowError(exception == null ? error : error + Environment.NewLine + exception.Message, (Window)null);
        }

        public static void ShowWarning(string warning, Window owner = null)
        {
            if (owner == null)
                System.Windows.MessageBox.Show(warning, ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
            else
                System.Windows.MessageBox.Show(owner, warning, ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Converts the WPF Yes/No result into the Windows Forms DialogResult that callers compare
        /// against; any result other than Yes is reported as No.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowQuestion(string question, Window owner = null)
        {
            MessageBoxResult result;
            if (owner == null)
                result = System.Windows.MessageBox.Show(question, ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            else
                result = System.Windows.MessageBox.Show(owner, question, ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
                return System.Windows.Forms.DialogResult.Yes;
            else
                return System.Windows.Forms.DialogResult.No;
        }

        /// <summary>
        /// Skips an outer header and then cuts the remaining hex into elements, each returned with
        /// its own tag and length header still attached. The code treats a byte of 81 in the length
        /// position as a marker that one more length byte follows.
        /// </summary>
        public static List<String> TLV_Parser(string dataToBeParse)
        {
            int nLength = 0;
            int lenOfData = 0;
            List<string> _TLVList = new List<string>();
            dataToBeParse = dataToBeParse.Trim();
            // Checks the third byte of the outer header. For example, "AB1203..." has "03" there,
            // so 6 characters are dropped; "AB128105..." has "81", so 8 are dropped. Input shorter
            // than 6 characters makes Substring throw.
            dataToBeParse = dataToBeParse.Substring(4, 2).Equals("81") ? dataToBeParse.Substring(8) : dataToBeParse.Substring(6);
            while (dataToBeParse.Length >= 4)
            {
                // The inner header is either tag plus length (4 characters) or tag, 81 and length
                // (6 characters). In both cases the length byte is the last two header characters.
                nLength = (dataToBeParse.Substring(2, 2).Equals("81")) ? 6 : 4;
                // Convert.ToInt16 with base 16 throws FormatException on non-hex characters; the
                // value counts bytes, so it is doubled to get characters.
                lenOfData = System.Convert.ToInt16(dataToBeParse.Substring(nLength - 2, 2), 16);
                // Worked case: the remainder "0102AABB0301CC" first gives length 2, and 2*2+4=8
                // fits in 14, so "0102AABB" is taken. Then "0301CC" gives length 1, and 6 fits in
                // 6, so it is taken too, and the loop ends on the empty string.
                if (lenOfData * 2 + nLength <= dataToBeParse.Length)
                {
                    _TLVList.Add(dataToBeParse.Substring(0, lenOfData * 2 + nLength));
                    dataToBeParse = dataToBeParse.Substring(lenOfData * 2 + nLength);
                }
                else
                {
                    // An element longer than the text that is left ends parsing. Elements found so
                    // far are kept and the trailing characters are dropped; a tail shorter than 4
                    // characters is dropped the same way.
                    dataToBeParse = "";
                }
            }
            return _TLVList;
        }


        /// <summary>
        /// Check file read only attribute.
        /// </summary>
        /// <param name="fileName">FileName</param>
        /// <returns></returns>
        public static bool IsFileReadOnly(string fileName)
        {
            // FileInfo does not need the file to exist, so a missing file gives false rather than
            // an exception.
            FileInfo fileInfo = new FileInfo(fileName);
            return fileInfo.Exists && fileInfo.IsReadOnly;
        }

        /// <summary>
        /// Title for every message box; it is read again from the entry assembly's
        /// AssemblyProductAttribute on each access.
        /// </summary>
        static string ProductName
        {
            get
            {
                AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)
                    AssemblyProductAttribute.GetCustomAttribute(
                    Assembly.GetEntryAssembly(), typeof(AssemblyProductAttribute));

                return productAttribute.Product;
            }
        }
    }

}
