using Foundation;

namespace Jalmebex.PhonoWriter.Mac.Models
{
	/// <summary>
	/// A remote predictions provider, as the providers table binds it
	/// </summary>
	[Register("ProviderModel")]
	public class ProviderModel : NSObject
	{
		[Export("url")]
		public string Url { get; set; }

		public ProviderModel(string url)
		{
			Url = url;
		}
	}
}
