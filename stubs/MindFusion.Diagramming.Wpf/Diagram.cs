// Stand-in for the MindFusion diagram control: nodes drawn as plain labelled boxes, links as
// straight lines, click to select; the overview shows the diagram scaled down.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MindFusion.Diagramming.Wpf
{
	public class Diagram : Canvas
	{
		public Diagram()
		{
			Nodes = new List<DiagramNode>();
			Links = new List<DiagramLink>();
			Selection = new Selection(this);
			Background = Brushes.White;
			Focusable = true;
		}

		public List<DiagramNode> Nodes { get; private set; }
		public List<DiagramLink> Links { get; private set; }
		public Selection Selection { get; private set; }

		public event EventHandler SelectionChanged;

		internal void OnSelectionChanged()
		{
			Refresh();
			if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Draws the nodes and links again, after they moved or changed.
		/// </summary>
		public void Refresh()
		{
			Children.Clear();
			foreach (var link in Links)
			{
				var from = link.Origin.Bounds;
				var to = link.Destination.Bounds;
				Children.Add(new Line { X1 = from.X + from.Width / 2, Y1 = from.Y + from.Height / 2, X2 = to.X + to.Width / 2, Y2 = to.Y + to.Height / 2, Stroke = Brushes.Gray });
			}
			foreach (var node in Nodes)
			{
				var box = new Border
				{
					Width = node.Bounds.Width, Height = node.Bounds.Height, Background = node.Brush,
					BorderBrush = Brushes.Black, BorderThickness = new Thickness(Selection.Nodes.Contains(node) ? 3 : 1),
					Child = new TextBlock { Text = node.Text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(3) }
				};
				SetLeft(box, node.Bounds.X);
				SetTop(box, node.Bounds.Y);
				Children.Add(box);
			}
			Width = Nodes.Count == 0 ? 0 : Nodes.Max(n => n.Bounds.Right) + 20;
			Height = Nodes.Count == 0 ? 0 : Nodes.Max(n => n.Bounds.Bottom) + 20;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			Focus();
			var point = e.GetPosition(this);
			var node = Nodes.LastOrDefault(n => n.Bounds.Contains(point));
			Selection.Nodes.Clear();
			if (node != null) Selection.Nodes.Add(node);
			OnSelectionChanged();
		}
	}

	public class DiagramNode
	{
		public DiagramNode()
		{
			Bounds = new Rect(0, 0, 120, 50);
			Brush = Brushes.White;
		}

		public object Tag { get; set; }
		public string Text { get; set; }
		public Rect Bounds { get; set; }
		public Brush Brush { get; set; }
	}

	public class DiagramLink
	{
		public DiagramNode Origin { get; set; }
		public DiagramNode Destination { get; set; }
	}

	public class Selection
	{
		private readonly Diagram _diagram;

		internal Selection(Diagram diagram)
		{
			_diagram = diagram;
			Nodes = new List<DiagramNode>();
		}

		public List<DiagramNode> Nodes { get; private set; }

		public void Clear()
		{
			Nodes.Clear();
			_diagram.OnSelectionChanged();
		}
	}

	/// <summary>
	/// Shows its document scaled to fit.
	/// </summary>
	public class Overview : Border
	{
		private Diagram _document;

		public Diagram Document
		{
			get { return _document; }
			set
			{
				_document = value;
				Background = value == null ? null : new VisualBrush(value) { Stretch = Stretch.Uniform };
			}
		}
	}
}

namespace MindFusion.Diagramming.Wpf.Layout
{
	public enum Anchoring { Keep }
	public enum TreeLayoutDirections { TopToBottom, LeftToRight }
	public enum TreeLayoutType { Complex }
	public enum TreeLayoutLinkType { Bended }

	/// <summary>
	/// Places the nodes as a tree: each level one step further from the root, siblings side by
	/// side. Nodes no link reaches from the root go on a last level. Drawing stays straight lines.
	/// </summary>
	public class TreeLayout
	{
		public TreeLayout()
		{
			NodeDistance = 20;
			LevelDistance = 40;
		}

		public Anchoring Anchoring { get; set; }
		public TreeLayoutDirections Direction { get; set; }
		/// <summary>
		/// Arrange never reads Type or LinkStyle in this stub, so links stay straight lines; the
		/// library's TreeLayout uses them to shape the tree and route its links.
		/// </summary>
		public TreeLayoutType Type { get; set; }
		public TreeLayoutLinkType LinkStyle { get; set; }
		public double NodeDistance { get; set; }
		public double LevelDistance { get; set; }

		public void Arrange(Diagram diagram)
		{
			if (diagram.Nodes.Count == 0) return;
			var root = diagram.Nodes.FirstOrDefault(n => diagram.Links.All(l => l.Destination != n)) ?? diagram.Nodes[0];
			var anchor = root.Bounds.TopLeft;
			var level = new Dictionary<DiagramNode, int> { { root, 0 } };
			var queue = new Queue<DiagramNode>(new[] { root });
			while (queue.Count > 0)
			{
				var node = queue.Dequeue();
				foreach (var child in diagram.Links.Where(l => l.Origin == node && !level.ContainsKey(l.Destination)).Select(l => l.Destination))
				{
					level[child] = level[node] + 1;
					queue.Enqueue(child);
				}
			}
			int last = level.Values.Max() + 1;
			foreach (var node in diagram.Nodes.Where(n => !level.ContainsKey(n))) level[node] = last;

			var placed = new Dictionary<int, int>();
			foreach (var node in diagram.Nodes.OrderBy(n => level[n]))
			{
				int depth = level[node], index;
				placed.TryGetValue(depth, out index);
				placed[depth] = index + 1;
				var size = node.Bounds.Size;
				double across = index * ((Direction == TreeLayoutDirections.TopToBottom ? size.Width : size.Height) + NodeDistance);
				double along = depth * ((Direction == TreeLayoutDirections.TopToBottom ? size.Height : size.Width) + LevelDistance);
				node.Bounds = Direction == TreeLayoutDirections.TopToBottom ? new Rect(new Point(across, along), size) : new Rect(new Point(along, across), size);
			}
			if (Anchoring == Anchoring.Keep)
			{
				var shift = anchor - root.Bounds.TopLeft;
				foreach (var node in diagram.Nodes) node.Bounds = new Rect(node.Bounds.TopLeft + shift, node.Bounds.Size);
			}
			diagram.Refresh();
		}
	}
}
