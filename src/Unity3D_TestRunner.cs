using System;
using SharpUnit;
using UnityEngine;

public class Unity3D_TestRunner : MonoBehaviour {
    
	// Use this for initialization
	void Start () {

        // Builds one suite from every concrete TestCase subclass in all loaded assemblies, runs it
        // on Start and logs through the reporter.
        var suite = new TestSuite();
        
        // go through all the assemblies and add any tests found in this game's assembly
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            foreach (var type in assembly.GetTypes())
            {
                if (typeof(TestCase).IsAssignableFrom(type) && type != typeof(TestCase) && !type.IsAbstract)
                {
                    // Test classes need a public parameterless constructor, because GetConstructor
                    // returns null otherwise.
                    var ctor = type.GetConstructor(new Type[0]);
                    var test = ctor.Invoke(new object[0]) as TestCase;
                    suite.AddAll(test);
                }
            }
        }

        // run the tests and output them
        var result = suite.Run();
        var report = new Unity3D_TestReporter();
        report.LogResults(result);
    }
}
