using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test its own data folder and the console's output as Log.
/// </summary>
public abstract class SceneTest
{
    private readonly StringWriter mConsole = new StringWriter();

    protected SceneTest()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "scripts-tests", Guid.NewGuid().ToString());
        Console.SetOut(mConsole);
    }

    protected string Log => mConsole.ToString();
}
