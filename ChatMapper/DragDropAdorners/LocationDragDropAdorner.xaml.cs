using System.Windows.Controls;
using VellaVio.Utilities;

namespace Chat_Mapper.DragDropAdorners
{
	/// <summary>
	/// Interaction logic for LocationDragDropAdorner.xaml
	/// </summary>
	public partial class LocationDragDropAdorner : DragDropAdornerBase
	{
		public LocationDragDropAdorner()
		{
			// Loads LocationDragDropAdorner.xaml, whose markup declares no child elements.
			InitializeComponent();
		}
	}
}
