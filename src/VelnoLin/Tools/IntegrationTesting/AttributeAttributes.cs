/*
 * Declares metadata for integration tests: a class marker with a description, a method marker for
 * fixture setup listing the scopes it applies to, attributes for bug tracking and test cases, and
 * a static slot for the current TestScope.
 */
using System;

namespace VelnoLin.Tools.IntegrationTesting
{
    public enum TestScope
    {
        Client,
        Server
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TestFixtureAttribute : Attribute
    {
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class TestFixtureSetupAttribute : Attribute
    {
        /// <summary>
        /// Because of params, scopes can be listed inline or left out; leaving them out gives an
        /// empty array, not null.
        /// </summary>
        public TestFixtureSetupAttribute(params TestScope[] scopes)
        {
            Scopes = scopes;
        }

        public TestScope[] Scopes { get; set; }
    }

    /// <summary>
    /// This attribute and TestCaseAttribute declare no AttributeUsage, so they get the default: any
    /// target, used once per target.
    /// </summary>
    public class BugTrackedAttribute : Attribute
    {
        public BugTrackedAttribute(string bugId, string comment)
        {
            BugId = bugId;
            Comment = comment;
        }

        public string BugId { get; set; }
        public string Comment { get; set; }
    }

    public class TestCaseAttribute : Attribute
    {
        public TestCaseAttribute(TestScope scope, string[] responsible)
        {
            Scope = scope;
            Responsible = responsible;
        }

        public Type ExpectedException { get; set; }
        public TestScope Scope { get; set; }
        public string[] Responsible { get; set; }
        public string[] PreExecutions { get; set; }
    }

    public static class TestEnvironmentInfo
    {
        #region Properties

        /// <summary>
        /// Starts as null until a caller assigns a scope.
        /// </summary>
        public static TestScope? Scope { get; set; } = null;

        #endregion
    }
}
