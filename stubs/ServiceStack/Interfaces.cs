// Stand-in for ServiceStack.Interfaces, which NuGet does not serve here: the request markers, the
// route attribute and the status type that the SDK's wire types use.
using System;

namespace ServiceStack
{
	public interface IReturn { }

	public interface IReturn<T> : IReturn { }

	/// <summary>
	/// The path that the client sends a request type to, joined to its base URL.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RouteAttribute : Attribute
	{
		public RouteAttribute(string path)
		{
			Path = path;
		}

		public string Path { get; set; }
	}

	/// <summary>
	/// Declared by the responses; the SDK reads none of its members.
	/// </summary>
	public class ResponseStatus { }
}
