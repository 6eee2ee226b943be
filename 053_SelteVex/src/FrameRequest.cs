/*
 * Plain data holders for a request: a method name, plus parameters giving a channel number, a
 * stream and an id.
 */
namespace SelteVex
{
	public class FrameRequest
	{
		public string method { get; set; }
		public FrameRequestParams @params { get; set; }
	}

	public class FrameRequestParams
	{
		public int channel { get; set; }
		public string stream { get; set; }
		public string id { get; set; }
	}
}
