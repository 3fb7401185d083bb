using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// An actor, item, location, user variable, conversation or dialog node: an ID and its fields,
	/// in the order of the matching field enum.
	/// </summary>
	public class Asset : IAsset, INotifyPropertyChanged
	{
		public Asset()
		{
			Fields = new List<AssetField>();
		}

		public int ID { get; set; }
		public List<AssetField> Fields { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		public List<IAssetField> GetAssetFieldList()
		{
			return Fields.Cast<IAssetField>().ToList();
		}

		public IAssetField GetAssetField(int index)
		{
			return Fields[index];
		}

		/// <summary>
		/// The field with this title, or null.
		/// </summary>
		public AssetField GetField(string title)
		{
			return Fields.FirstOrDefault(f => f.Title == title);
		}

		/// <summary>
		/// The actor whose ID an Actor-type field holds, looked up in the given project.
		/// </summary>
		protected IAsset FindActor(Project project, string fieldTitle)
		{
			var field = GetField(fieldTitle);
			int id;
			if (project == null || field == null || !int.TryParse(field.SValue, out id)) return null;
			return project.Assets.Actors.Find(id);
		}

		/// <summary>
		/// Lists show an asset by its first field.
		/// </summary>
		public override string ToString()
		{
			return Fields.Count > 0 ? Fields[0].SValue : string.Empty;
		}
	}

	public class AssetField : IAssetField, INotifyPropertyChanged
	{
		/// <summary>
		/// Separates the paths of a Files field in SValue; no Windows path holds it.
		/// </summary>
		public const char FileSeparator = '|';

		public AssetField()
		{
		}

		public AssetField(string title, AssetFieldTypes type, string value)
		{
			Title = title;
			Type = type;
			SValue = value;
		}

		public string Title { get; set; }
		public AssetFieldTypes Type { get; set; }

		private string _sValue = string.Empty;

		/// <summary>
		/// The stored text of the field.
		/// </summary>
		public string SValue
		{
			get { return _sValue; }
			set
			{
				_sValue = value ?? string.Empty;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("SValue"));
					PropertyChanged(this, new PropertyChangedEventArgs("Value"));
				}
			}
		}

		/// <summary>
		/// What the editor binds: the text, or for a Files field the list of paths.
		/// </summary>
		[XmlIgnore]
		public object Value
		{
			get { return Type == AssetFieldTypes.Files ? (object) Files : SValue; }
			set { SValue = Type == AssetFieldTypes.Files ? string.Join(FileSeparator.ToString(), (IEnumerable<string>) value) : (string) value; }
		}

		[XmlIgnore]
		public List<string> Files
		{
			get { return SValue.Split(new[] {FileSeparator}, System.StringSplitOptions.RemoveEmptyEntries).ToList(); }
			set { Value = value; }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The value typed by the field's type: a number, a bool, the list of paths, an asset ID
		/// for Actor, Item and Location fields, else the text.
		/// </summary>
		public object GetValue()
		{
			switch (Type)
			{
				case AssetFieldTypes.Number:
					double number;
					return double.TryParse(SValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number) ? number : 0d;
				case AssetFieldTypes.Boolean:
					return SValue.ToLowerInvariant() == "true";
				case AssetFieldTypes.Files:
					return Files;
				case AssetFieldTypes.Actor:
				case AssetFieldTypes.Item:
				case AssetFieldTypes.Location:
					int id;
					return int.TryParse(SValue, out id) ? id : -1;
				default:
					return SValue;
			}
		}
	}
}
