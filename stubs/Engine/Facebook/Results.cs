// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the result interfaces, delegates and HttpMethod.
namespace Facebook.Unity {
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult {
		string Error { get; }
		string RawResult { get; }
	}

	public interface IGraphResult : IResult { }

	public interface ILoginResult : IResult {
		AccessToken AccessToken { get; }
	}

	public interface IAppRequestResult : IResult { }

	// One answer of the stand-in service; Error is null on success.
	internal class FBResult : IGraphResult, ILoginResult, IAppRequestResult {
		public string Error { get; set; }
		public string RawResult { get; set; }
		public AccessToken AccessToken { get; set; }
	}
}
