using System.Windows.Controls;

namespace VelveNix.ViewModels
{
	/// <summary>
	/// Interaction logic for ADFView.xaml
	/// </summary>
	public partial class ADFView : UserControl
	{
		/// <summary>
		/// Only loads the XAML layout; this view holds no logic of its own.
		/// </summary>
		public ADFView()
		{
			this.InitializeComponent();
		}
	}
}
