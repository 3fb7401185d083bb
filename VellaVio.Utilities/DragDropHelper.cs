/*
 * Attached properties turn an ItemsControl into a drag source and any UIElement into a drop
 * target. A left press over an item records the press point and the item in static fields that all
 * lists share. Once the mouse moves past the system drag distance with the button still down, Drag
 * runs a blocking DoDragDrop that carries a DragDropEventArgs under a private format. Meanwhile an
 * adorner of the registered type shows a translucent picture of the item's container following the
 * pointer. Drop targets accept only that format, set Target to the nearest FrameworkElement under
 * the drop and raise the static ItemDropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VellaVio.Utilities
{
	/// <summary>
	/// The base of the adorners shown under the mouse while an item is dragged.
	/// </summary>
	public class DragDropAdornerBase : UserControl
	{
	}

	public class DragDropEventArgs : EventArgs
	{
		public ItemsControl Source { get; set; }
		public object Item { get; set; }
		public FrameworkElement Target { get; set; }
	}

	/// <summary>
	/// Setting DragAdorner on a list makes its items draggable, showing that adorner type; setting
	/// IsDropTarget on an element lets them be dropped on it, which raises ItemDropped.
	/// </summary>
	public static class DragDropHelper
	{
		/// <summary>
		/// Drop targets ignore any drag whose data lacks this format, so files or text dragged from
		/// elsewhere pass through them untouched.
		/// </summary>
		private const string Format = "VellaVio.Utilities.DragDropItem";
		/// <summary>
		/// The press point and the pressed item are static, so every list shares them; the
		/// mouse-down handler sets them and starting a drag clears the item.
		/// </summary>
		private static Point _start;
		private static object _pressedItem;

		/// <summary>
		/// The sender is the element that has IsDropTarget set, which may be an ancestor of the
		/// Target the handler receives.
		/// </summary>
		public static event EventHandler<DragDropEventArgs> ItemDropped;

		/// <summary>
		/// The value must be a type derived from DragDropAdornerBase with a public parameterless
		/// constructor, because Drag creates it with Activator and casts it; each change of the
		/// value attaches another pair of mouse handlers.
		/// </summary>
		public static readonly DependencyProperty DragAdornerProperty = DependencyProperty.RegisterAttached("DragAdorner", typeof (Type), typeof (DragDropHelper), new PropertyMetadata(null, OnDragAdornerChanged));
		/// <summary>
		/// The changed handler never reads the new value, so any change, false included, makes the
		/// element a drop target.
		/// </summary>
		public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached("IsDropTarget", typeof (bool), typeof (DragDropHelper), new PropertyMetadata(false, OnIsDropTargetChanged));

		public static Type GetDragAdorner(DependencyObject element) { return (Type) element.GetValue(DragAdornerProperty); }
		public static void SetDragAdorner(DependencyObject element, Type value) { element.SetValue(DragAdornerProperty, value); }
		public static bool GetIsDropTarget(DependencyObject element) { return (bool) element.GetValue(IsDropTargetProperty); }
		public static void SetIsDropTarget(DependencyObject element, bool value) { element.SetValue(IsDropTargetProperty, value); }

		private static void OnDragAdornerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Only an ItemsControl works here; any other element throws at this cast.
			var list = (ItemsControl) d;
			list.PreviewMouseLeftButtonDown += (s, args) =>
			{
				_start = args.GetPosition(list);
				// The clicked element is walked up to this list's item container; a press outside
				// any item gives null, and then no drag can start.
				var container = list.ContainerFromElement((DependencyObject) args.OriginalSource);
				_pressedItem = container == null ? null : list.ItemContainerGenerator.ItemFromContainer(container);
			};
			list.PreviewMouseMove += (s, args) =>
			{
				// A drag starts once either axis reaches its system minimum. For example, with
				// both minimums at 4, a move of (3, -2) waits and a move of (0, 5) starts the
				// drag.
				var moved = args.GetPosition(list) - _start;
				if (args.LeftButton != MouseButtonState.Pressed || _pressedItem == null
				    || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)) return;
				// The item is cleared before Drag so that one press starts at most one drag, even
				// if more move events come before the button is released.
				var item = _pressedItem;
				_pressedItem = null;
				Drag(list, item);
			};
		}

		private static void Drag(ItemsControl list, object item)
		{
			// The list must be inside a Window whose Content is a UIElement; the adorner covers
			// that content.
			var root = Window.GetWindow(list).Content as UIElement;
			var container = (FrameworkElement) list.ItemContainerGenerator.ContainerFromItem(item);
			var adornerControl = (DragDropAdornerBase) Activator.CreateInstance(GetDragAdorner(list));
			adornerControl.DataContext = item;
			// This replaces whatever content the adorner type set itself; a VisualBrush of the
			// container gives a live picture at the container's size, drawn at 0.7 opacity.
			adornerControl.Content = new Rectangle { Width = container.ActualWidth, Height = container.ActualHeight, Fill = new VisualBrush(container), Opacity = 0.7 };
			// Drag events reach only elements that allow drops, so the whole window does while dragging.
			root.AllowDrop = true;
			var adorner = new DragAdorner(root, adornerControl);
			var layer = AdornerLayer.GetAdornerLayer(root);
			layer.Add(adorner);
			DragEventHandler follow = (s, args) => adorner.MoveTo(args.GetPosition(root));
			// Passing true for handledEventsToo keeps the adorner moving even where an earlier
			// handler has marked PreviewDragOver handled.
			root.AddHandler(UIElement.PreviewDragOverEvent, follow, true);
			try
			{
				// The call blocks until the drop or the cancel, and Copy is the only effect it
				// offers, which the targets match.
				DragDrop.DoDragDrop(list, new DataObject(Format, new DragDropEventArgs { Source = list, Item = item }), DragDropEffects.Copy);
			}
			finally
			{
				// The finally block removes the follow handler and the adorner whether the drag
				// dropped, was cancelled or threw.
				root.RemoveHandler(UIElement.PreviewDragOverEvent, follow);
				layer.Remove(adorner);
			}
		}

		private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = (UIElement) d;
			// Without AllowDrop the element receives no drag events at all.
			target.AllowDrop = true;
			target.PreviewDragOver += (s, args) =>
			{
				if (!args.Data.GetDataPresent(Format)) return;
				// Copy matches the only effect the source allows; marking the event handled keeps
				// the framework's default handling from overriding it.
				args.Effects = DragDropEffects.Copy;
				args.Handled = true;
			};
			target.PreviewDrop += (s, args) =>
			{
				if (!args.Data.GetDataPresent(Format)) return;
				args.Handled = true;
				var dropped = (DragDropEventArgs) args.Data.GetData(Format);
				var element = args.OriginalSource as DependencyObject;
				while (element != null && !(element is FrameworkElement)) element = VisualTreeHelper.GetParent(element);
				dropped.Target = (FrameworkElement) element;
				if (ItemDropped != null) ItemDropped(target, dropped);
			};
		}

		/// <summary>
		/// Shows the adorner control at the mouse over the whole window.
		/// </summary>
		private class DragAdorner : Adorner
		{
			private readonly UIElement _child;
			private Point _position;

			public DragAdorner(UIElement adornedElement, UIElement child) : base(adornedElement)
			{
				_child = child;
				// The adorner must not be hit-tested, or it would sit under the pointer and take
				// every DragOver and Drop meant for the elements beneath it.
				IsHitTestVisible = false;
				// Together with the two overrides below, this puts the control into the visual
				// tree so that it renders.
				AddVisualChild(child);
			}

			public void MoveTo(Point position)
			{
				// Position is in the window content's coordinates; the Update call makes the layer
				// query GetDesiredTransform again.
				_position = position;
				((AdornerLayer) Parent).Update(AdornedElement);
			}

			protected override int VisualChildrenCount { get { return 1; } }
			protected override Visual GetVisualChild(int index) { return _child; }

			protected override Size MeasureOverride(Size constraint)
			{
				_child.Measure(constraint);
				return _child.DesiredSize;
			}

			protected override Size ArrangeOverride(Size finalSize)
			{
				// The child sits at the adorner's origin; only the transform moves it.
				_child.Arrange(new Rect(_child.DesiredSize));
				return finalSize;
			}

			public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
			{
				var group = new GeneralTransformGroup();
				group.Children.Add(base.GetDesiredTransform(transform));
				// The translate is applied after the layer's own transform. A pointer at (100, 40)
				// puts the picture's top-left corner at (100, 40), so the picture hangs below and
				// to the right of the pointer.
				group.Children.Add(new TranslateTransform(_position.X, _position.Y));
				return group;
			}
		}
	}
}
