// The stand-in for Visual Studio: makes the objects it serves for Visual Studio's wide interfaces with
// Castle DynamicProxy. Each member is answered by name from a table (Members); a member the table lacks
// throws NotImplementedException naming it, so a call the stand-in does not serve shows at once.
using System;
using System.Collections;
using System.Collections.Generic;
using Castle.DynamicProxy;

namespace StandIn
{
	/// <summary>
	/// Answers by member name ("get_Name" for a property getter). Each answer gets the call's arguments,
	/// sets out arguments in that array and returns the result; null gives a value type's default, so an
	/// HRESULT answer may return null for S_OK.
	/// </summary>
	public class Members : Dictionary<string, Func<object[], object>>
	{
	}

	public static class Fake
	{
		private static readonly ProxyGenerator generator = new ProxyGenerator();

		public static T Make<T>(Members members, params Type[] more)
		{
			return (T)generator.CreateInterfaceProxyWithoutTarget(typeof(T), more, new Answer(members));
		}

		/// <summary>
		/// An EnvDTE collection over a live list: enumerable.
		/// </summary>
		public static T Collection<T>(Func<IList> list)
		{
			return Make<T>(new Members
			{
				{ "GetEnumerator", a => list().GetEnumerator() }
			});
		}

		private class Answer : IInterceptor
		{
			private readonly Members members;

			public Answer(Members members)
			{
				this.members = members;
			}

			public void Intercept(IInvocation invocation)
			{
				Func<object[], object> member;
				if (!members.TryGetValue(invocation.Method.Name, out member))
				{
					throw new NotImplementedException("The stand-in for Visual Studio does not serve " + invocation.Method.DeclaringType.Name + "." + invocation.Method.Name);
				}
				object result = member(invocation.Arguments);
				Type type = invocation.Method.ReturnType;
				if (result == null && type.IsValueType && type != typeof(void))
				{
					result = Activator.CreateInstance(type);
				}
				invocation.ReturnValue = result;
			}
		}
	}
}
