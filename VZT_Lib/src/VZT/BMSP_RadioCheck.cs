/*
 * Keeps a boolean value and a pair of radio buttons in step. Checking either button writes whether
 * the direct button is checked into the value, then runs the optional callback. A change of the
 * value sets the direct button to the value and the negate button to its opposite. The component
 * adds itself to the given container, attaches its handlers when constructed and detaches them
 * when disposed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BriviNo.Extensions;
using CyviMex.Values;

namespace VZT_Lib.VZT
{
    internal sealed class BMSP_RadioCheck : Component
    {
        private BMSP_ValueO_Bool Value;
        private RadioButton RadioButton_Direct;
        private RadioButton RadioButton_Negate;
        private readonly Action PostCheckedChanged;

        public BMSP_RadioCheck(IContainer container,
            BMSP_ValueO_Bool _Value,
            RadioButton _RadioButton_Direct,
            RadioButton _RadioButton_Negate,
            Action _PostCheckedChanged) : base()
        {
            if (container == null) throw new ArgumentNullException(nameof(container));
            container.Add(this);
            Value = _Value ?? throw new ArgumentNullException(nameof(_Value));
            RadioButton_Direct = _RadioButton_Direct ?? throw new ArgumentNullException(nameof(_RadioButton_Direct));
            RadioButton_Negate = _RadioButton_Negate ?? throw new ArgumentNullException(nameof(_RadioButton_Negate));
            PostCheckedChanged = _PostCheckedChanged;
            AttachHandlers();
        }

        public void Radio_CheckedChanged(object sender, EventArgs e) 
        {
            // Reads the direct button whatever the sender, so a change from either button gives
            // the same result; checking the negate button, for example, gives false.
            Value.Value = RadioButton_Direct.Checked;
            PostCheckedChanged?.Invoke();
        }

        public void Value_ValueChanged(object sender, EventArgs e)
        {
            // Captured before the call, so the delegate applies the state read here.
            bool value = Value.Value;
            RadioButton_Direct.SafeBeginInvoke(() =>
            {
                RadioButton_Direct.Checked = value;
                RadioButton_Negate.Checked = !value;
            });


        }
        public void UnselectUnhandled()
        { 

                // Handlers are detached first, or clearing the direct button would write false
                // into the value and run the callback.
                DetachHandlers();
                RadioButton_Direct.Checked= false;
                RadioButton_Negate.Checked = false;
                AttachHandlers();
        }

        protected override void Dispose(bool disposing)
        {
            
            DetachHandlers();
            Value = null; 
            RadioButton_Direct = null;
            RadioButton_Negate = null;
            base.Dispose(disposing);
        }

        private void AttachHandlers()
        {
            RadioButton_Direct.CheckedChanged += Radio_CheckedChanged;
            RadioButton_Negate.CheckedChanged += Radio_CheckedChanged;
            Value.ValueChanged += Value_ValueChanged;
        }

        private void DetachHandlers()
        {
            // The null checks let Dispose run again after the fields have been cleared.
            if (Value != null)
            {
                Value.ValueChanged -= Value_ValueChanged;
            }
            if (RadioButton_Direct != null) 
            {
                RadioButton_Direct.CheckedChanged-= Radio_CheckedChanged;
            }
            if (RadioButton_Negate!= null)
            {
                RadioButton_Negate.CheckedChanged -= Radio_CheckedChanged;
            }
        }
    }
}
