/*
 * Sends SharpUnit results to the Unity console: a summary, or a warning when there is no result,
 * and each failure as an error. The failure is prefixed with its description only when the
 * exception's exact type is TestException, not a subclass.
 */
using System;
using SharpUnit;
using UnityEngine;

public class Unity3D_TestReporter : TestReporter {

    protected override void LogSummary() {

        if (Result == null) {
            Debug.LogWarning("No test results to report, did you add tests to the test suite?");
            return;
        }

        Debug.Log(Result.GetSummary());
    }

    protected override void LogFailure(Exception error) {

        if (error != null) {
            string inputDesc = "";

            if (typeof(TestException) == error.GetType())
            {
                inputDesc = (error as TestException).Description;
            }

            Debug.LogError(inputDesc + "\n" + error);
        }
    }

}
