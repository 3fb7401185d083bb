/*
 * Code-behind for a conversation drag-drop adorner; its constructor only loads the visuals defined
 * in XAML.
 */
using System.Windows.Controls;
using VellaVio.Utilities;

namespace Chat_Mapper.DragDropAdorners
{
	/// <summary>
	/// Interaction logic for ConversationDragDropAdorner.xaml
	/// </summary>
	public partial class ConversationDragDropAdorner : DragDropAdornerBase
	{
		public ConversationDragDropAdorner()
		{
			InitializeComponent();
		}
	}
}
