// Stand-in for the SharpUnit test framework (in-game unit tests): [UnitTest] methods of TestCase subclasses are run
// one by one with SetUp/TearDown around each, assertion failures and other exceptions are counted as failures, and
// a reporter gets the failures and a summary.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace SharpUnit
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class UnitTestAttribute : Attribute
	{
	}

	/// <summary>An assertion that did not hold; Description says what was expected.</summary>
	public class TestException : Exception
	{
		public string Description { get; private set; }

		public TestException(string description) : base(description)
		{
			Description = description;
		}
	}

	public static class Assert
	{
		/// <summary>Set by ExpectException for the running test; the runner checks and clears it.</summary>
		internal static Exception expected;

		public static void True(bool condition)
		{
			if(!condition) throw new TestException("Expected true, got false");
		}

		public static void False(bool condition)
		{
			if(condition) throw new TestException("Expected false, got true");
		}

		public static void Null(object obj)
		{
			if(obj != null && !obj.Equals(null)) throw new TestException("Expected null, got " + obj);
		}

		public static void NotNull(object obj)
		{
			if(obj == null || obj.Equals(null)) throw new TestException("Expected a value, got null");
		}

		public static void Equal(int wanted, int got)
		{
			if(wanted != got) throw NotEqual(wanted, got);
		}

		public static void Equal(float wanted, float got)
		{
			if(wanted != got) throw NotEqual(wanted, got);
		}

		public static void Equal(string wanted, string got)
		{
			if(wanted != got) throw NotEqual(wanted, got);
		}

		public static void Equal(object wanted, object got)
		{
			if(!object.Equals(wanted, got)) throw NotEqual(wanted, got);
		}

		/// <summary>The running test passes only if it then throws an exception of this type with this message.</summary>
		public static void ExpectException(Exception exception)
		{
			expected = exception;
		}

		static TestException NotEqual(object wanted, object got)
		{
			return new TestException("Expected " + Show(wanted) + ", got " + Show(got));
		}

		static string Show(object o)
		{
			if(o == null) return "null";
			if(o is float f) return f.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
			return o.ToString();
		}
	}

	public class TestCase
	{
		MethodInfo testMethod;

		public virtual void SetUp()
		{
		}

		public virtual void TearDown()
		{
		}

		internal string TestName { get { return GetType().Name + "." + (testMethod != null ? testMethod.Name : "?"); } }

		internal void SetTestMethod(MethodInfo method)
		{
			testMethod = method;
		}

		/// <summary>Runs the one test method this case is bound to, between SetUp and TearDown.</summary>
		public void Run(TestResult result)
		{
			Assert.expected = null;
			Exception error = null;
			bool setUp = false;
			try
			{
				SetUp();
				setUp = true;
				testMethod.Invoke(this, null);
			}
			catch(TargetInvocationException e)
			{
				error = e.InnerException ?? e;
			}
			catch(Exception e)
			{
				error = e;
			}

			// SetUp failures are reported as they are; an expected exception only covers the test body.
			if(setUp && Assert.expected != null)
			{
				var wanted = Assert.expected;
				if(error == null)
					error = new TestException("Expected exception " + wanted.GetType().Name + " (\"" + wanted.Message + "\") was not thrown");
				else if(error.GetType() == wanted.GetType() && error.Message == wanted.Message)
					error = null;
				else if(!(error is TestException))
					error = new TestException("Expected exception " + wanted.GetType().Name + " (\"" + wanted.Message + "\"), got " + error.GetType().Name + " (\"" + error.Message + "\")");
			}
			Assert.expected = null;

			if(setUp)
			{
				try
				{
					TearDown();
				}
				catch(Exception e)
				{
					if(error == null) error = e;
				}
			}

			result.Record(TestName, error);
		}
	}

	public class TestResult
	{
		readonly List<string> failedNames = new List<string>();

		public int RunCount { get; private set; }
		public int FailedCount { get { return Failures.Count; } }
		public int PassedCount { get { return RunCount - FailedCount; } }
		public List<Exception> Failures { get; private set; }

		public TestResult()
		{
			Failures = new List<Exception>();
		}

		internal void Record(string testName, Exception error)
		{
			RunCount++;
			if(error != null)
			{
				Failures.Add(error);
				failedNames.Add(testName);
			}
		}

		public string GetSummary()
		{
			var sb = new StringBuilder();
			sb.Append("Tests run: ").Append(RunCount).Append(", passed: ").Append(PassedCount).Append(", failed: ").Append(FailedCount);
			for(int i = 0; i < failedNames.Count; i++)
				sb.Append("\n  failed: ").Append(failedNames[i]).Append(": ").Append(Failures[i].Message);
			return sb.ToString();
		}
	}

	public class TestSuite
	{
		readonly List<TestCase> tests = new List<TestCase>();

		/// <summary>Adds one run per [UnitTest] method of the case; each run gets its own instance when the type can make one.</summary>
		public void AddAll(TestCase test)
		{
			if(test == null) return;
			var type = test.GetType();
			bool first = true;
			foreach(var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if(!method.IsDefined(typeof(UnitTestAttribute), true) || method.GetParameters().Length != 0) continue;
				TestCase instance = test;
				if(!first)
				{
					var ctor = type.GetConstructor(Type.EmptyTypes);
					if(ctor != null) instance = (TestCase)ctor.Invoke(null);
				}
				first = false;
				instance.SetTestMethod(method);
				tests.Add(instance);
			}
		}

		public TestResult Run(TestResult result = null)
		{
			if(result == null) result = new TestResult();
			foreach(var test in tests)
				test.Run(result);
			return result;
		}
	}

	/// <summary>Hands a result's failures, then its summary, to the subclass's logging.</summary>
	public abstract class TestReporter
	{
		protected TestResult Result { get; private set; }

		public void LogResults(TestResult result)
		{
			Result = result;
			if(result != null)
			{
				foreach(var failure in result.Failures)
					LogFailure(failure);
			}
			LogSummary();
		}

		protected abstract void LogSummary();

		protected abstract void LogFailure(Exception error);
	}
}
