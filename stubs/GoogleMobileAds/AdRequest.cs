// Stand-in for the Google Mobile Ads plugin's ad request and its builder.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public readonly List<string> Keywords;

		AdRequest(List<string> keywords)
		{
			Keywords = keywords;
		}

		public class Builder
		{
			readonly List<string> keywords = new List<string>();

			public Builder AddKeyword(string keyword)
			{
				keywords.Add(keyword);
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest(new List<string>(keywords));
			}
		}
	}
}
