// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the result interfaces and the one
// result object that answers all of them.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IResult
	{
		bool Cancelled { get; }
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IAppInviteResult : IResult { }
	public interface IAppLinkResult : IResult { }
	public interface IAccessTokenRefreshResult : IResult { }

	/// <summary>
	/// One Result class answers every result interface here, while the SDK has a separate class for
	/// each kind of result.
	/// </summary>
	internal class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppInviteResult, IAppLinkResult, IAccessTokenRefreshResult
	{
		public bool Cancelled { get; private set; }
		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }

		public Result(IDictionary<string, object> pResultDictionary) { ResultDictionary = pResultDictionary; }
		public Result(string pError) { Error = pError; ResultDictionary = new Dictionary<string, object>(); }
		public static Result Cancel() { return new Result(new Dictionary<string, object>()) { Cancelled = true }; }

		public override string ToString()
		{
			return Error ?? (Cancelled ? "cancelled" : string.Join(", ", ResultDictionary));
		}
	}
}
