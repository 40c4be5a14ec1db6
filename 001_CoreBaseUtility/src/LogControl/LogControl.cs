namespace CoreBaseUtility.LogControl
{
    #region

    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Windows.Controls;

    using CoreBaseUtility.ServiceTagControl.Classes;

    #endregion

    /// <summary>
    /// Shows a screen's log lines, one item a line; the screen binds its log list to ItemsSource.
    /// </summary>
    public class LogControl : ListBox
    {
        #region Public Methods

        /// <summary>
        /// Writes every log line to a file.
        /// </summary>
        /// <param name="path">
        /// The file path.
        /// </param>
        /// <param name="append">
        /// True adds the lines to the end of an existing file; false replaces it.
        /// </param>
        public void Save(string path, bool append)
        {
            using (StreamWriter writer = new StreamWriter(path, append))
            {
                writer.Write(this.GetText());
            }
        }

        /// <summary>
        /// Copies every log line to the clipboard.
        /// </summary>
        public void Copy()
        {
            ClipboardNative.CopyTextToClipboard(this.GetText());
        }

        /// <summary>
        /// Removes every log line, from the bound log list when there is one.
        /// </summary>
        public void Clear()
        {
            IList source = this.ItemsSource as IList;
            if (source != null)
            {
                source.Clear();
            }
            else
            {
                this.Items.Clear();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The log lines as text, each ended by a line break.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetText()
        {
            StringBuilder text = new StringBuilder();
            foreach (object item in this.Items)
            {
                text.AppendLine(item == null ? string.Empty : item.ToString());
            }

            return text.ToString();
        }

        #endregion
    }
}
