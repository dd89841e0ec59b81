using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Helper
{
    /// <summary>
    /// Two kinds of helper: ThrowOnError is for environment setup, where a failure should abort,
    /// and the Assert methods are for tests, where a failure should fail the test.
    /// </summary>
    public static class TestHelper
    {
        //
        // Static members
        //
        public static void ThrowOnError(this string errorMessage)
        {
            // Null and empty both mean success; any other text throws with the message added to a
            // fixed prefix.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                throw new InvalidOperationException(String.Format("Error message on preparing the test environment. {0}", errorMessage));
            }
        }

        /// <summary>
        /// Assert not error
        /// </summary>
        /// <param name="errorMessage">The error message if error occured</param>
        public static void AssertNoError(string errorMessage)
        {
            // The error text becomes the assertion message, so a failing test reports what went
            // wrong.
            Assert.IsTrue(String.IsNullOrEmpty(errorMessage), errorMessage);
        }

        /// <summary>
        /// Assert not error
        /// </summary>
        /// <param name="errorMessage">The error message if error occured</param>
        /// <param name="errorDescriptor">The error descriptor</param>
        public static void AssertNoError(string errorMessage, CoreErrorDescriptor errorDescriptor)
        {
            AssertNoError(errorMessage);

            // The error message is checked first, so an error text fails the test before the code
            // is looked at; an error code other than zero fails it too.
            Assert.AreEqual(0, errorDescriptor.ErrorCode);
        }

        /// <summary>
        /// Assert not null or error
        /// </summary>
        /// <param name="result">The result to check on not null</param>
        /// <param name="errorMessage">The error message</param>
        public static void AssertNotNullOrError(object result, string errorMessage)
        {
            // Errors are checked before null, so a failed call reports its message instead of a
            // plain null failure.
            AssertNoError(errorMessage);
            Assert.IsNotNull(result);
        }

        /// <summary>
        /// Assert not null or error
        /// </summary>
        /// <param name="result">The result to check on not null</param>
        /// <param name="errorMessage">The error message</param>
        /// <param name="errorDescriptor">The error descriptor</param>
        public static void AssertNotNullOrError(object result, string errorMessage, CoreErrorDescriptor errorDescriptor)
        {
            AssertNoError(errorMessage, errorDescriptor);
            Assert.IsNotNull(result);
        }

       /// <summary>
       /// Assert directory exist
       /// </summary>
       /// <param name="directory">The directory to check the existence</param>
        public static void AssertDirectoryExists(string directory)
        {
            // A path that is a file, not a directory, also fails this check.
            Assert.IsTrue(System.IO.Directory.Exists(directory));
        }

        /// <summary>
        /// Assert file exist
        /// </summary>
        /// <param name="file">The file to check the existence</param>
        public static void AssertFileExists(string file)
        {
            Assert.IsTrue(System.IO.File.Exists(file));
        }
    }
}
