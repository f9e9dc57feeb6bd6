/*
 * Pairs an HsOperator with an array of tags, both stored as given and returned by reference, for
 * use as the tag filter in SeldaNoConfig.
 */
namespace SeldaNo
{
	public class TelmeriaFAQFilter
	{
		HsOperator hsOperator;
		string[] tags;

		public TelmeriaFAQFilter (HsOperator hsOperator, string[] tags)
		{
			this.hsOperator = hsOperator;
			this.tags = tags;
		}

		public HsOperator GetOperator() {
			return hsOperator;
		}

		public string[] GetTags() {
			return tags;
		}
	}
}
