using System.Windows.Controls;
using VellaVio.Utilities;

namespace Chat_Mapper.DragDropAdorners
{
	/// <summary>
	/// Interaction logic for ActorDragDropAdorner.xaml
	/// </summary>
	public partial class ActorDragDropAdorner : DragDropAdornerBase
	{
		public ActorDragDropAdorner()
		{
			// Loads ActorDragDropAdorner.xaml, whose markup declares no child elements.
			InitializeComponent();
		}
	}
}
