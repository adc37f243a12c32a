/*
 * Binds a numeric up-down control to a BMSP_ValueO____I object and keeps the two in step in both
 * directions. SetValue swaps the bound object. AttachValue copies the object's value into the
 * control, marks it valid and subscribes to its change event. Edits in the control flow back
 * through OnValueChanged. With AdjustForCompensation set, the control shows 3/2 of the stored
 * value and writes back 2/3 of what it shows.
 */
using BriviNo.Controls;
using BriviNo.Extensions;
using CyviMex.Values;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VZT_Lib.Controls
{
    internal class NumericUpDownCurrent : NumericUpDownExt
    {
        bool __PROPERTY_AdjustForCompensation;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool AdjustForCompensation
        {
            get { return __PROPERTY_AdjustForCompensation; }
            set
            {
                if (__PROPERTY_AdjustForCompensation != value)
                {
                    __PROPERTY_AdjustForCompensation = value;

                    // The displayed number is written back under the new scaling rather than
                    // recomputed: showing 30 and switching on stores 20.
                    OnValueChanged(EventArgs.Empty);
                }
            }
        }

        BMSP_ValueO____I m_value;

        public NumericUpDownCurrent()
            : base()
        {
            Minimum = BMSP_ValueO____I.Minimum;
            Maximum = BMSP_ValueO____I.Maximum;
            Increment = BMSP_ValueO____I.Increment;
        }

        public void SetValue(BMSP_ValueO____I _value)
        {
            DetachValue();
            m_value = _value;
            AttachValue();
        }
        public void AttachValue()
        {
            // Detaching first keeps repeated calls from subscribing the handler twice.
            DetachValue();

            if (m_value != null)
            {
                // A stored 10 shows as 15 with compensation; if Value changes, OnValueChanged
                // writes back 15 * 2 / 3 = 10.
                Value = AdjustForCompensation ? m_value.Value * 3 / 2 : m_value.Value;
                m_value.Valid = true;
                m_value.ValueChanged += OnBMSPValueChanged;
            }
        }
        public void DetachValue()
        {
            if (m_value != null)
                m_value.ValueChanged -= OnBMSPValueChanged;
        }

        public override void UpButton()
        {
            // The arrow buttons step the bound object, and the display follows through its change
            // event.
            m_value?.IncrementValue();
        }
        public override void DownButton()
        {
            m_value?.DecrementValue();
        }

        protected override void Dispose(bool disposing)
        {
            // Unbinding removes the handler from the bound object before disposal.
            SetValue(null);
            base.Dispose(disposing);
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (m_value != null)
            {
                m_value.Value = AdjustForCompensation ? Value * 2 / 3 : Value;
            }
        }

        private void OnBMSPValueChanged(object _s, EventArgs _e)
        {
            if (m_value != null)
                this.SafeInvokeTimeout(ShowValue, 1000);
            decimal ShowValue() => Value = AdjustForCompensation ? m_value.Value * 3 / 2 : m_value.Value;
        }
    }
}
