// Stand-in for NMock2's Mockery: makes mock objects of interfaces. A mock answers a call that an
// expectation set with Expect allows, with the default value of the return type, and refuses any other.
namespace NMock2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;

    /// <summary>
    /// Makes mock objects.
    /// </summary>
    public class Mockery
    {
        /// <summary>
        /// Makes a mock object that implements the interface.
        /// </summary>
        /// <param name="mockedType">The interface to implement.</param>
        public object NewMock(Type mockedType)
        {
            return new Mock(mockedType).GetTransparentProxy();
        }
    }

    /// <summary>
    /// The proxy behind a mock object, holding the expectations set on it.
    /// </summary>
    internal class Mock : RealProxy
    {
        private readonly Type mockedType;

        public Mock(Type mockedType)
            : base(mockedType)
        {
            this.mockedType = mockedType;
            this.Expectations = new List<Expectation>();
        }

        public List<Expectation> Expectations { get; private set; }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var expectation = this.Expectations.FirstOrDefault(e => e.Matches(call.MethodName, call.Args));
            if (expectation == null)
            {
                return new ReturnMessage(
                    new InvalidOperationException("unexpected invocation of " + this.mockedType.Name + "." + call.MethodName),
                    call);
            }

            var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            var result = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// A call that a mock allows: a method, and its arguments when they were given.
    /// </summary>
    internal class Expectation
    {
        public string MethodName { get; set; }

        public object[] Arguments { get; set; }

        public bool Matches(string methodName, object[] arguments)
        {
            return methodName == this.MethodName
                && (this.Arguments == null || this.Arguments.SequenceEqual(arguments));
        }
    }
}
