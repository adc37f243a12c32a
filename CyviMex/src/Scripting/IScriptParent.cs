/*
 * Owns the script variable lists and reports whether a script is running.
 */
namespace CyviMex.Scripting
{
  public interface IScriptParent
  {
    bool IsScriptRunning { get; }

    Collection.RVariableList RVariableList { get; }

    Collection.LVariableList LVariableList { get; }
  }
}
