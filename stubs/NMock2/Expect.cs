// Stand-in for NMock2's Expect syntax: Expect.AtLeastOnce.On(mock).Method(name).With(arguments) lets the
// mock take calls of that method (with those arguments, when given).
namespace NMock2
{
    using System;
    using System.Runtime.Remoting;

    /// <summary>
    /// Starts an expectation.
    /// </summary>
    public static class Expect
    {
        /// <summary>
        /// Gets the start of an expectation that allows one call or more.
        /// </summary>
        public static ExpectationBuilder AtLeastOnce
        {
            get { return new ExpectationBuilder(); }
        }
    }

    /// <summary>
    /// Builds one expectation on one mock.
    /// </summary>
    public class ExpectationBuilder
    {
        private readonly Expectation expectation = new Expectation();

        private Mock mock;

        /// <summary>
        /// Names the mock that takes the call.
        /// </summary>
        public ExpectationBuilder On(object mockObject)
        {
            this.mock = RemotingServices.IsTransparentProxy(mockObject) ? RemotingServices.GetRealProxy(mockObject) as Mock : null;
            if (this.mock == null)
            {
                throw new ArgumentException("not a mock object", "mockObject");
            }

            return this;
        }

        /// <summary>
        /// Names the method and adds the expectation to the mock.
        /// </summary>
        public ExpectationBuilder Method(string methodName)
        {
            this.expectation.MethodName = methodName;
            this.mock.Expectations.Add(this.expectation);
            return this;
        }

        /// <summary>
        /// Limits the expectation to calls with these arguments.
        /// </summary>
        public ExpectationBuilder With(params object[] arguments)
        {
            this.expectation.Arguments = arguments;
            return this;
        }
    }
}
