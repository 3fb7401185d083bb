using System.Windows.Controls;
using VellaVio.Utilities;

namespace Chat_Mapper.DragDropAdorners
{
	/// <summary>
	/// Interaction logic for VideoDragDropAdorner.xaml
	/// </summary>
	public partial class VideoDragDropAdorner : DragDropAdornerBase
	{
		public VideoDragDropAdorner()
		{
			// Loads VideoDragDropAdorner.xaml, whose markup declares no child elements.
			InitializeComponent();
		}
	}
}
