/// <summary>
/// An undoable editor command: Execute does it (again), Revert undoes it.
/// </summary>
public interface ICommand
{
    void Execute();
    void Revert();
}
