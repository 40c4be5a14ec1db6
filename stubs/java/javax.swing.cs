// Stand-in for the javax.swing / java.awt types that the IKVM-converted 003_TLS calls: JOptionPane's message
// dialog, shown with the Windows Forms message box.
using System.Windows.Forms;

namespace javax.swing
{
    using java.awt;

    public static class JOptionPane
    {
        public const int INFORMATION_MESSAGE = 1;

        /// <summary>
        /// Shows the message in a modal dialog with the title; parentComponent is not used.
        /// </summary>
        public static void showMessageDialog(Component parentComponent, object message, string title, int messageType)
        {
            MessageBox.Show(java.lang.String.valueOf(message), title, MessageBoxButtons.OK,
                messageType == INFORMATION_MESSAGE ? MessageBoxIcon.Information : MessageBoxIcon.None);
        }
    }
}

namespace java.awt
{
    /// <summary>
    /// A window component; 003 passes none (null) as a dialog's parent.
    /// </summary>
    public abstract class Component
    {
    }
}
