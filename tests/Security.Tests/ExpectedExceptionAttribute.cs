// Stand-in for NUnit 2's [ExpectedException], which NUnit 3 dropped and the first commit's tests use:
// the test passes when it throws an exception of exactly that type, and fails otherwise.
namespace NUnit.Framework
{
    using System;
    using NUnit.Framework.Interfaces;
    using NUnit.Framework.Internal;
    using NUnit.Framework.Internal.Commands;

    /// <summary>
    /// Only for methods, and at most one per method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ExpectedExceptionAttribute : NUnitAttribute, IWrapTestMethod
    {
        private readonly Type expectedType;

        public ExpectedExceptionAttribute(Type exceptionType)
        {
            this.expectedType = exceptionType;
        }

        /// <summary>
        /// NUnit calls Wrap while building the test's command chain. The returned command runs the
        /// original one inside it.
        /// </summary>
        public TestCommand Wrap(TestCommand command)
        {
            return new ExpectedExceptionCommand(command, this.expectedType);
        }

        private sealed class ExpectedExceptionCommand : DelegatingTestCommand
        {
            private readonly Type expectedType;

            public ExpectedExceptionCommand(TestCommand innerCommand, Type expectedType)
                : base(innerCommand)
            {
                this.expectedType = expectedType;
            }

            public override TestResult Execute(TestExecutionContext context)
            {
                Type caughtType = null;
                try
                {
                    this.innerCommand.Execute(context);
                }
                catch (Exception ex)
                {
                    // A test method invoked by reflection can surface as an NUnitException holding
                    // the real exception. In that case the inner exception's type is the one
                    // compared.
                    caughtType = (ex is NUnitException && ex.InnerException != null ? ex.InnerException : ex).GetType();
                }

                // The types must match exactly, so a subclass of the expected type fails. With a
                // null type, a test that throws nothing passes.
                if (caughtType == this.expectedType)
                {
                    context.CurrentResult.SetResult(ResultState.Success);
                }
                else if (caughtType != null)
                {
                    context.CurrentResult.SetResult(ResultState.Failure, "Expected " + this.expectedType.Name + " but got " + caughtType.Name);
                }
                else if (context.CurrentResult.ResultState.Status == TestStatus.Passed)
                {
                    context.CurrentResult.SetResult(ResultState.Failure, "Expected " + this.expectedType.Name + " but no exception was thrown");
                }

                // The same result object the context holds, now updated.
                return context.CurrentResult;
            }
        }
    }
}
