/*
 * Code-behind for a user-variable drag-drop adorner; its constructor only loads the visuals
 * defined in XAML.
 */
using System.Windows.Controls;
using VellaVio.Utilities;

namespace Chat_Mapper.DragDropAdorners
{
	/// <summary>
	/// Interaction logic for UserVariableDragDropAdorner.xaml
	/// </summary>
	public partial class UserVariableDragDropAdorner : DragDropAdornerBase
	{
		public UserVariableDragDropAdorner()
		{
			InitializeComponent();
		}
	}
}
