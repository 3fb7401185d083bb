using System.Windows.Controls;
using VellaVio.Utilities;

namespace Chat_Mapper.DragDropAdorners
{
	/// <summary>
	/// Interaction logic for ItemDragDropAdorner.xaml
	/// </summary>
	public partial class ItemDragDropAdorner : DragDropAdornerBase
	{
		public ItemDragDropAdorner()
		{
			// Loads ItemDragDropAdorner.xaml, whose markup declares no child elements.
			InitializeComponent();
		}
	}
}
