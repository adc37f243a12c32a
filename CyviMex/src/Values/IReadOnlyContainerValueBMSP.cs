/*
 * A read-only collection of IValue_BMSP items that can be processed in one call given a parent
 * control and a power-on flag.
 */
using static ATM_Lib.ATM;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

#nullable enable
namespace CyviMex.Values
{
  public interface IReadOnlyContainerValueBMSP : IReadOnlyCollection<IValue_BMSP>, IEnumerable<IValue_BMSP>, IEnumerable
  {
    void ProcessValues(Control _Parent, bool _IsPoweOn);
  }
}
