/*
 * Event named socialPush that records a social share or prompt by type, with its source and
 * subsource. The type is sent as a short string.
 */
using SoltaVex.Mentor;
using System.Collections;

namespace SoltaVex.Mentor
{
    public class SocialPushEvent : MentorEvent
	{

		public enum SocialPushType
		{
			FacebookFeed,
			FacebookOpenGraph,
			FaceBookViral,
			Twitter,
			Email,
			RateApp
		}

		protected SocialPushType _type;
		protected string _source;
		protected string _subSource;
		

		public SocialPushEvent(SocialPushType type, string source, string subSource) : base("socialPush")
		{
			_type = type;
			_source = source == null ? "" : source;
			_subSource = subSource == null ? "" : subSource;
		}
		
		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			data["type"] = GetSocialPushTypeAsString();
			data["source"] = _source;
			data["subsource"] = _subSource;
		}
		
		/// <summary>
		/// Maps FacebookFeed to feed, FacebookOpenGraph to opengraph, FaceBookViral to fb-viral,
		/// Twitter to twitter, Email to email and RateApp to rate-app. Any unlisted value gives an
		/// empty string.
		/// </summary>
		protected string GetSocialPushTypeAsString()
		{			
			switch (_type)
			{
				case SocialPushType.FacebookFeed:
					return "feed";
				case SocialPushType.FacebookOpenGraph:
					return "opengraph";
				case SocialPushType.FaceBookViral:
					return "fb-viral";
				case SocialPushType.Twitter:
					return "twitter";
				case SocialPushType.Email:
					return "email";
				case SocialPushType.RateApp:
					return "rate-app";
			}
			
			return "";
		}

	}
}
