using System.Collections.Generic;
using VellaVio.ChatMapper;
using VellaVio.ChatMapper.Interfaces;
using VellaVio.ChatMapper.Util;


namespace ChatMapperAPI
{
	/// <summary>
	/// The order of these values matters only to callers that cast integers; every switch below
	/// keys on the names.
	/// </summary>
	public enum AssetTypes {Actor, Location, Item, UserVariable};

	/// <summary>
	/// All members read the project and selection held by ChatMapperProjectHandler at the moment of
	/// the call, so results follow whatever project is open then.
	/// </summary>
	public static class ChatMapperAPI
	{

		/// <summary>
		/// Returns list of Actors, Items, Locations, or UserVariables
		/// </summary>
		public static List<IAsset> GetAssetList (AssetTypes assetType) 
		{
			// Each call builds a new list from the asset collection, so adding to or removing from
			// the result does not change the project's collection.
			switch(assetType)
			{
				// Any value outside the four named members also lands here, so an unknown or cast
				// integer returns the actor list rather than throwing.
				case AssetTypes.Actor: default: return ChatMapperProjectHandler.Project.Assets.Actors.ToList();
				case AssetTypes.Location: return ChatMapperProjectHandler.Project.Assets.Locations.ToList();
				case AssetTypes.Item: return ChatMapperProjectHandler.Project.Assets.Items.ToList();
				case AssetTypes.UserVariable: return ChatMapperProjectHandler.Project.Assets.UserVariables.ToList();
			}
		}
		
		
		/// <summary>
		/// Gets the conversation list.
		/// </summary>
		public static List<IConversation> GetConversationList ()
		{
			return ChatMapperProjectHandler.Project.Assets.Conversations.ToList();
		}
		
		
		/// <summary>
		/// Gets the selected asset IE: the actor, item, location, or uservariable selected in the ChatMapper GUI.
		/// </summary>
		public static IAsset GetSelectedAsset (AssetTypes assetType) 
		{
			switch(assetType)
			{
				// As in GetAssetList, an out-of-range type falls through to the selected actor, so
				// callers cannot tell a bad type from a real actor selection.
				case AssetTypes.Actor: default: return ChatMapperProjectHandler.SelectedActor;
				case AssetTypes.Location: return ChatMapperProjectHandler.SelectedLocation;
				case AssetTypes.Item: return ChatMapperProjectHandler.SelectedItem;
				case AssetTypes.UserVariable: return ChatMapperProjectHandler.SelectedUserVariable;
			}
		}
		
		
		/// <summary>
		/// Gets the selected conversation.
		/// </summary>
		public static IConversation GetSelectedConversation ()
		{
			return ChatMapperProjectHandler.SelectedConversation;
		}
		
		
		/// <summary>
		/// Gets the selected dialog node.
		/// </summary>
		public static IDialogNode GetSelectedDialogNode ()
		{
			return ChatMapperProjectHandler.SelectedDialog;
		}
		
		
		/// <summary>
		/// Gets an asset (Actor, Item, Location, or UserVariable) by ID.
		/// </summary>
		public static IAsset FindAssetByID (AssetTypes assetType, int id) 
		{
			switch(assetType)
			{
				// An unrecognised type searches actors, so an id from another asset kind may match
				// an unrelated actor.
				case AssetTypes.Actor: default: return ChatMapperProjectHandler.Project.Assets.Actors.Find(id);
				case AssetTypes.Location: return ChatMapperProjectHandler.Project.Assets.Locations.Find(id);
				case AssetTypes.Item: return ChatMapperProjectHandler.Project.Assets.Items.Find(id);
				case AssetTypes.UserVariable: return ChatMapperProjectHandler.Project.Assets.UserVariables.Find(id);
			}
		}
		
		
		/// <summary>
		/// Returns a conversation, given a conversation ID.
		/// </summary>
		public static IConversation FindConversationByID (int id)
		{
			return ChatMapperProjectHandler.Project.Assets.Conversations.Find(id);
		}
		
		
		/// <summary>
		/// Returns a dialog node, given a conversation ID and a dialog ID.
		/// </summary>
		public static IDialogNode FindDialogNodeByID (int convoID, int dialogID)
		{
			// A conversation id that is not in the project gives null.
			return ChatMapperProjectHandler.Project.Assets.Conversations.Find(convoID)?.DialogNodes.Find(dialogID);
		}
		
		
		/// <summary>
		/// Gets an asset (Actor, Item, Location, or UserVariable) by name.
		/// </summary>
		public static IAsset FindAssetByName (AssetTypes assetType, string name) 
		{
			switch(assetType)
			{
				// Every type searches its Name field; an unknown type searches actors by name.
				case AssetTypes.Actor: default: return ChatMapperProjectHandler.Project.Assets.Actors.Find((int) ActorFields.Name, name);
				case AssetTypes.Location: return ChatMapperProjectHandler.Project.Assets.Locations.Find((int) LocationFields.Name, name);
				case AssetTypes.Item: return ChatMapperProjectHandler.Project.Assets.Items.Find((int) ItemFields.Name, name);
				case AssetTypes.UserVariable: return ChatMapperProjectHandler.Project.Assets.UserVariables.Find((int) UserVariableFields.Name, name);
			}
		}


		/// <summary>
		/// Gets the index of given a DialogMarkupTags enum value and a string containing the markup.
		/// </summary>
		public static int GetTagIndex(DialogMarkupTags tag, string text)
		{
			return DialogMarkup.GetTagIndex(tag, text);
		}


		/// <summary>
		/// Returns a list of DialogSegment objects, parsed from the node dialog text.
		/// </summary>
		public static List<DialogSegment> ParseDialogText(IDialogNode node)
		{
			// The node is looked up again through the open project by its conversation id and its
			// own id, so parsing uses the project's stored copy of that node rather than the
			// object passed in.
			Conversation convo = ChatMapperProjectHandler.Project.Assets.Conversations.Find(node.GetConversation().ID);
			// If either id is not found in the project, the parse receives whatever Find returns
			// for a missing entry.
			return DialogMarkup.ParseDialogText(convo.DialogNodes.Find(node.ID));
		}


		/// <summary>
		/// Project title.
		/// </summary>
		public static string ProjectTitle { get { return ChatMapperProjectHandler.Project.Title; } }

		
		/// <summary>
		/// Project version.
		/// </summary>
		public static string ProjectVersion { get { return ChatMapperProjectHandler.Project.Version; } }

		
		/// <summary>
		/// Project author.
		/// </summary>
		public static string ProjectAuthor { get { return ChatMapperProjectHandler.Project.Author; } }

		
		/// <summary>
		/// Project description.
		/// </summary>
		public static string ProjectDescription { get { return ChatMapperProjectHandler.Project.Description; } }

		
		/// <summary>
		/// Emphasis color 1 hex string.
		/// </summary>
		public static string EmphasisColor1 { get { return ChatMapperProjectHandler.Project.EmphasisColor1; } }


		/// <summary>
		/// Emphasis color 1 label.
		/// </summary>
		public static string EmphasisColor1Label { get { return ChatMapperProjectHandler.Project.EmphasisColor1Label; } }

		
		/// <summary>
		/// Emphasis color 2 hex string.
		/// </summary>
		public static string EmphasisColor2 { get { return ChatMapperProjectHandler.Project.EmphasisColor2; } }


		/// <summary>
		/// Emphasis color 2 label.
		/// </summary>
		public static string EmphasisColor2Label { get { return ChatMapperProjectHandler.Project.EmphasisColor2Label; } }

		
		/// <summary>
		/// Emphasis color 3 hex string.
		/// </summary>
		public static string EmphasisColor3 { get { return ChatMapperProjectHandler.Project.EmphasisColor3; } }


		/// <summary>
		/// Emphasis color 3 label.
		/// </summary>
		public static string EmphasisColor3Label { get { return ChatMapperProjectHandler.Project.EmphasisColor3Label; } }

		
		/// <summary>
		/// Emphasis color 4 hex string.
		/// </summary>
		public static string EmphasisColor4 { get { return ChatMapperProjectHandler.Project.EmphasisColor4; } }


		/// <summary>
		/// Emphasis color 4 label.
		/// </summary>
		public static string EmphasisColor4Label { get { return ChatMapperProjectHandler.Project.EmphasisColor4Label; } }


		/// <summary>
		/// Read straight from the project, so it follows the project's own count rather than
		/// summing the conversations listed here.
		/// </summary>
		public static int TotalDialogCount { get { return ChatMapperProjectHandler.Project.TotalDialogCount; } }
		
	}
	
}
