using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// The observable list of one kind of asset. The lists show Visible, the items that match the
	/// current filter; the collection itself keeps every item.
	/// </summary>
	public class AssetCollection<T, TInterface> : ObservableCollection<T> where T : Asset, TInterface
	{
		private string _filter = string.Empty;

		public AssetCollection()
		{
			Visible = new ObservableCollection<T>();
		}

		[XmlIgnore]
		public ObservableCollection<T> Visible { get; private set; }

		/// <summary>
		/// A new list each call, so changing it leaves the collection alone.
		/// </summary>
		public List<TInterface> ToList()
		{
			return this.Cast<TInterface>().ToList();
		}

		/// <summary>
		/// The item with this ID, or null.
		/// </summary>
		public T Find(int id)
		{
			return this.FirstOrDefault(a => a.ID == id);
		}

		/// <summary>
		/// The first item whose field at fieldIndex holds value, or null.
		/// </summary>
		public T Find(int fieldIndex, string value)
		{
			return this.FirstOrDefault(a => a.Fields.Count > fieldIndex && a.Fields[fieldIndex].SValue == value);
		}

		/// <summary>
		/// Orders the items by the text of the field with this title; items without it come first.
		/// </summary>
		public void Sort(string fieldTitle)
		{
			Reorder(this.OrderBy(a => a.GetField(fieldTitle) == null ? string.Empty : a.GetField(fieldTitle).SValue, StringComparer.CurrentCultureIgnoreCase).ToList());
		}

		public void SortByID()
		{
			Reorder(this.OrderBy(a => a.ID).ToList());
		}

		private void Reorder(List<T> sorted)
		{
			for (int i = 0; i < sorted.Count; i++) Move(IndexOf(sorted[i]), i);
		}

		/// <summary>
		/// Shows only the items whose first field contains text, ignoring case; empty shows all.
		/// </summary>
		public void Filter(string text)
		{
			_filter = text ?? string.Empty;
			RefreshVisible();
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);
			RefreshVisible();
		}

		private void RefreshVisible()
		{
			Visible.Clear();
			foreach (var item in this.Where(a => a.ToString().IndexOf(_filter, StringComparison.CurrentCultureIgnoreCase) >= 0))
				Visible.Add(item);
		}
	}
}
