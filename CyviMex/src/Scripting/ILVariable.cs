/*
 * A writable script variable with default reset, script start/end hooks and GUI enabling.
 */
namespace CyviMex.Scripting
{
  public interface ILVariable : IRVariable
  {
    void SetValue(int _val);

    void SetDefaultValue();

    void ScriptStart();

    void ScriptEnd();

    void EnableGUI(bool _enable);
  }
}
