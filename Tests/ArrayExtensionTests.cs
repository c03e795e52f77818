using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Tests
{
    /// <summary>
    /// TestArrayExtension's own checks, run on the ArrayExtension library (they draw from
    /// the engine's Random, hence the engine's collection).
    /// </summary>
    [Collection("Engine")]
    public class ArrayExtensionTests
    {
        /// <summary>
        /// Runs every public parameterless bool method as ICodeTest asks; a throw fails the check.
        /// </summary>
        [Fact]
        public void EveryCheckOfTestArrayExtensionPasses()
        {
            var test = new TestArrayExtension();
            var checks = typeof(TestArrayExtension).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.ReturnType == typeof(bool) && m.GetParameters().Length == 0).ToList();
            var failed = new List<string>();
            foreach (MethodInfo check in checks)
            {
                test.ErrorCode = null;
                bool passed;
                try
                {
                    passed = (bool)check.Invoke(test, null);
                }
                catch (TargetInvocationException e)
                {
                    passed = false;
                    test.ErrorCode = e.InnerException.GetType().Name + ": " + e.InnerException.Message;
                }
                if (!passed)
                    failed.Add(check.Name + ": " + test.ErrorCode);
            }

            Assert.Equal(36, checks.Count);
            Assert.Empty(failed);
        }
    }
}
