// Stand-in for the Actipro docking library: split panes, tabbed tool windows that open and close,
// and a tabbed document host. No floating, docking by drag or auto-hide.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking
{
	public class DockSite : ContentControl
	{
		/// <summary>
		/// The elements of a kind inside this dock site.
		/// </summary>
		public IEnumerable<T> Find<T>() where T : DependencyObject
		{
			var pending = new Stack<object>(new object[] {this});
			while (pending.Count > 0)
			{
				var current = pending.Pop() as DependencyObject;
				if (current == null) continue;
				if (current is T) yield return (T) current;
				foreach (var child in LogicalTreeHelper.GetChildren(current)) pending.Push(child);
			}
		}

		public TabbedMdiHost MdiHost { get { return Find<TabbedMdiHost>().First(); } }

		public bool HasDocuments { get { return MdiHost.Items.Count > 0; } }

		public DocumentWindow LastActiveDocument { get { return MdiHost.SelectedItem as DocumentWindow; } }
	}

	/// <summary>
	/// Lays its children out side by side, or one above the other when Vertical.
	/// </summary>
	public class SplitContainer : UniformGrid
	{
		private Orientation _orientation;

		public Orientation Orientation
		{
			get { return _orientation; }
			set
			{
				_orientation = value;
				Rows = value == Orientation.Horizontal ? 1 : 0;
				Columns = value == Orientation.Vertical ? 1 : 0;
			}
		}
	}

	public class ToolWindowContainer : TabControl
	{
	}

	public class Workspace : ContentControl
	{
	}

	public class DockingWindowPropertyChangedRoutedEventArgs : RoutedEventArgs
	{
		public DockingWindowPropertyChangedRoutedEventArgs(DockingWindow window)
		{
			Window = window;
		}

		public DockingWindow Window { get; private set; }
	}

	/// <summary>
	/// Holds the documents as tabs; the selected one is the primary window.
	/// </summary>
	public class TabbedMdiHost : TabControl
	{
		public bool IsCloseButtonOnTab { get; set; }

		public event EventHandler<DockingWindowPropertyChangedRoutedEventArgs> PrimaryWindowChanged;

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			if (e.Source == this && PrimaryWindowChanged != null)
				PrimaryWindowChanged(this, new DockingWindowPropertyChangedRoutedEventArgs(SelectedItem as DockingWindow));
		}

		/// <summary>
		/// Closes every document it holds.
		/// </summary>
		public void Close()
		{
			Items.Clear();
		}
	}

	public abstract class DockingWindow : TabItem
	{
		public string Title
		{
			get { return Header as string; }
			set { Header = value; }
		}

		public bool IsOpen { get { return Visibility == Visibility.Visible; } }

		public virtual void Open()
		{
			Visibility = Visibility.Visible;
			IsSelected = true;
		}

		public virtual void Close()
		{
			Visibility = Visibility.Collapsed;
		}
	}

	public class ToolWindow : DockingWindow
	{
	}

	/// <summary>
	/// A document: opening it adds it to the dock site's document host as the active tab.
	/// </summary>
	public class DocumentWindow : DockingWindow
	{
		private readonly DockSite _dockSite;

		public DocumentWindow(DockSite dockSite)
		{
			_dockSite = dockSite;
		}

		public TabbedMdiHost ParentContainer { get { return Parent as TabbedMdiHost; } }

		public override void Open()
		{
			if (ParentContainer == null) _dockSite.MdiHost.Items.Add(this);
			base.Open();
		}

		public override void Close()
		{
			if (ParentContainer != null) ParentContainer.Items.Remove(this);
		}
	}
}

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
	/// <summary>
	/// A layout is the list of the dock site's tool windows, each open or closed.
	/// </summary>
	public class DockSiteLayoutSerializer
	{
		public string SaveToString(DockSite dockSite)
		{
			return new System.Xml.Linq.XElement("Layout", dockSite.Find<ToolWindow>().Select(w =>
				new System.Xml.Linq.XElement("ToolWindow", new System.Xml.Linq.XAttribute("Name", w.Name), new System.Xml.Linq.XAttribute("IsOpen", w.IsOpen)))).ToString();
		}

		public void LoadFromString(string layout, DockSite dockSite)
		{
			var windows = dockSite.Find<ToolWindow>().ToList();
			foreach (var element in System.Xml.Linq.XElement.Parse(layout).Elements("ToolWindow"))
			{
				var window = windows.FirstOrDefault(w => w.Name == (string) element.Attribute("Name"));
				if (window == null) continue;
				if ((bool) element.Attribute("IsOpen")) window.Open();
				else window.Close();
			}
		}
	}
}
