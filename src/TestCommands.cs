/*
 * Unit tests for UndoManager, a Unity component that keeps a history of commands for undo and
 * redo. SetUp adds the manager to a new GameObject and TearDown destroys it, so every test starts
 * with an empty history. TestCommand counts its Execute and Revert calls. This lets the tests
 * check that a command runs once per Execute or Redo and reverts once per Undo. It also shows that
 * surplus Undo or Redo calls past either end do nothing. The undoAvailable and redoAvailable flags
 * are read through .Value after each sequence.
 */
using UnityEngine;
using SharpUnit;

public class TestCommands :TestCase
{

    UndoManager manager;

    public override void SetUp()
    {
        var go = new GameObject("CommandManagerTest");
        manager = go.AddComponent<UndoManager>();
    }

    public override void TearDown()
    {
        GameObject.Destroy(manager.gameObject);
    }

    [UnitTest]
    public void TestRedoDoesntExecLastCommand()
    {
        var a = new TestCommand();
        var b = new TestCommand();
        var c = new TestCommand();
        manager.Execute(a);
        manager.Execute(b);
        manager.Execute(c);
        // Nothing has been undone, so both Redo calls must be ignored and c stays at one
        // execution.
        manager.Redo();
        manager.Redo();
        SharpUnit.Assert.Equal(1, c.executeCount);
        SharpUnit.Assert.False(manager.redoAvailable.Value);
    }

    [UnitTest]
    public void TestUndoOnlyTriggersFirstOnce()
    {
        var a = new TestCommand();
        var b = new TestCommand();
        var c = new TestCommand();
        manager.Execute(a);
        manager.Execute(b);
        manager.Execute(c);
        manager.Undo();
        manager.Undo();
        manager.Undo();
        // After three undos the history is empty, so this fourth Undo must not revert a a second
        // time.
        manager.Undo();

        SharpUnit.Assert.Equal(1, a.undoCount);
        SharpUnit.Assert.Equal(1, b.undoCount);
        SharpUnit.Assert.Equal(1, c.undoCount);
        SharpUnit.Assert.False(manager.undoAvailable.Value);
        SharpUnit.Assert.True(manager.redoAvailable.Value);

        manager.Redo();
        manager.Redo();
        manager.Redo();
        manager.Redo();

        // Each count is two: the original Execute plus one Redo, with the fourth Redo finding
        // nothing left.
        SharpUnit.Assert.Equal(2, a.executeCount);
        SharpUnit.Assert.Equal(2, b.executeCount);
        SharpUnit.Assert.Equal(2, c.executeCount);

        SharpUnit.Assert.True(manager.undoAvailable.Value);
        SharpUnit.Assert.False(manager.redoAvailable.Value);
    }

    [UnitTest]
    public void TestExecOverwriteRedoQueue()
    {
        var a = new TestCommand();
        var b = new TestCommand();
        var c = new TestCommand();
        var d = new TestCommand();

        manager.Execute(a);
        manager.Execute(b);
        manager.Execute(c);
        
        manager.Undo();
        manager.Undo();
        // Executing d after two undos discards b and c from the redo side, so the following Redo
        // calls re-run nothing.
        manager.Execute(d);
        manager.Redo();
        manager.Redo();

        SharpUnit.Assert.Equal(1, a.executeCount);
        SharpUnit.Assert.Equal(1, b.executeCount);
        SharpUnit.Assert.Equal(1, c.executeCount);
        SharpUnit.Assert.Equal(1, d.executeCount);
    }

    [UnitTest]
    public void TestClearRemovesAll()
    {
        var a = new TestCommand();
        var b = new TestCommand();
        var c = new TestCommand();

        manager.Execute(a);
        manager.Execute(b);
        manager.Execute(c);
        // Clear empties both sides of the history, so neither flag stays set.
        manager.Clear();

        SharpUnit.Assert.False(manager.undoAvailable.Value);
        SharpUnit.Assert.False(manager.redoAvailable.Value);
    }
}

/// <summary>
/// Test double for ICommand; executeCount and undoCount record how often the manager called Execute
/// and Revert.
/// </summary>
public class TestCommand : ICommand
{


    public int executeCount = 0;
    public int undoCount = 0;

    public void Execute()
    {
        executeCount++;
    }

    public void Revert()
    {
        undoCount++;
    }
}
