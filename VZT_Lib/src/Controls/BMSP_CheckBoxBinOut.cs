/*
 * Binds a WinForms checkbox both ways to a BMSP_ValueO_Bool. Ticking the box writes Checked into
 * the bound value. A change of the value raises BMSP_Changed and, when it differs from the box,
 * sets Checked through SafeInvoke. SetValue swaps the bound value, and Dispose unsubscribes from
 * it.
 */
using BriviNo.Extensions;
using CyviMex.Values;
using System;
using System.Windows.Forms;

namespace VZT_Lib.Controls
{
    public class BMSP_CheckBoxBinOut : CheckBox
    {
        public event EventHandler BMSP_Changed;

        BMSP_ValueO_Bool m_value;
        volatile bool CheckedMirror;

        public void SetValue(BMSP_ValueO_Bool _value)
        {
            DetachValue();
            m_value = _value;
            AttachValue();
        }

        public BMSP_CheckBoxBinOut()
        {
            Checked = false;
            CheckedMirror = Checked;
        }

        public void AttachValue()
        {
            // Removing the handler before adding it means repeated AttachValue calls leave exactly
            // one subscription.
            DetachValue();
            if (m_value != null)
            {
                m_value.Valid = true;
                m_value.ValueChanged += OnValueChanged;
            }
        }

        public void DetachValue()
        {
            if (m_value != null)
                m_value.ValueChanged -= OnValueChanged;
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            CheckedMirror = Checked;
            if (m_value != null)
                m_value.Value = Checked;

            base.OnCheckedChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            DetachValue();
            m_value = null;
            base.Dispose(disposing);
        }

        void OnValueChanged(object _s, EventArgs _e)
        {
            BMSP_Changed?.Invoke(this, null);

            // CheckedMirror holds the last Checked state, so the control is only marshalled to
            // when the box and the value disagree.
            if (CheckedMirror != m_value.Value)
                this.SafeInvoke(() => Checked = m_value.Value, false);
        }
    }
}
