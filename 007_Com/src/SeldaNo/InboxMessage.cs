/*
 * Wraps a Java-bound inbox message for managed callers. The constructor reads each scalar value of
 * the message once into get-only properties, while per-action data is fetched from the wrapped
 * message by index on every call.
 */
using Com.Telmeria.Xamarin.Campaigns.Models;
using Android.App;
using System;

namespace SeldaNo
{
	public class InboxMessage
	{
		/// <summary>
		/// Kept so the action methods can query the Java object later; the properties are not
		/// reread from it after construction.
		/// </summary>
		ITelmeriaInboxMessage message;

		public string Identifier { get; }
		public string CoverImageFilePath { get; }
		public string IconImageFilePath { get; }
		public string Title { get; }
		public string TitleColor { get; }
		public string Body { get; }
		public string BodyColor { get; }
		public string BackgroundColor { get; }
		public Int64 ExpiryTimeStamp { get; }
		public bool HasExpiryTimeStamp { get; }
		public Int64 CreatedAt { get; }
		public bool ReadStatus { get; }
		public bool SeenStatus { get; }
		public int CountOfActions { get; }

		public InboxMessage(ITelmeriaInboxMessage message)
		{
			this.message = message;

			Identifier = message.Identifier;
			CoverImageFilePath = message.CoverImage;
			IconImageFilePath = message.IconImage;
			Title = message.Title;
			TitleColor = message.TitleColor;
			Body = message.Body;
			BodyColor = message.BodyColor;
			BackgroundColor = message.BackgroundColor;
			ExpiryTimeStamp = message.ExpiryTimeStamp;
			HasExpiryTimeStamp = message.HasExpiryTimeStamp;
			CreatedAt = message.CreatedAt;
			ReadStatus = message.ReadStatus;
			SeenStatus = message.SeenStatus;
			CountOfActions = message.CountOfActions;
		}

		public string GetActionTitle(int index)
		{
			return message.GetActionTitle(index);
		}

		public string GetActionTitleColor(int index)
		{
			return message.GetActionTitleColor(index);
		}

		public bool IsActionGoalCompletion(int index)
		{
			return message.IsActionGoalCompletion(index);
		}

		public InboxMessageActionType GetActionType(int index) 
		{
			// The raw action type is cast straight to InboxMessageActionType with no range check,
			// so a value without a matching member passes through as is.
			return (InboxMessageActionType)message.GetActionType(index);
		}

		public string GetActionData(int index)
		{
			return message.GetActionData(index);
		}

		public void ExecuteAction(int index, object activity)
		{
			// The activity is typed object but cast to Android Activity here; any other type
			// throws InvalidCastException, while null passes through the cast.
			message.ExecuteAction(index, (Activity)activity);
		}
	}
}
