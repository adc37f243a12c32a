/*
 * Groups BMSP values so one cycle can update them together. First every value exchanges data with
 * the session. Then all values commit in a loop run through the parent control's SafeInvoke, so
 * every read happens before any commit.
 */
using System.Collections.Generic;
using CyviMex.Values;
using BriviNo.Extensions;
using System.Windows.Forms;

namespace CyviMex.Values {
    public class ContainerValueBMSP : List<IValue_BMSP>, IReadOnlyContainerValueBMSP {
        public void ProcessValues(Control _Parent, bool _IsPoweOn) {
            foreach(IValue_BMSP value in this) {
                value.ProcessBMSP(_IsPoweOn);
            }
            _Parent.SafeInvoke(() => {
                foreach(IValue_BMSP value in this) {
                    value.CommitValue();
                }
            }, true, true);
        }
        /// <summary>
        /// Outputs fall back to their SafeValue, while inputs have no safe state and stay as they
        /// are.
        /// </summary>
        public void SetSafeState() {
            foreach(IValue_BMSP value in this) {
                value.SetSafeState();
            }
        }
    }
}
