/*
 * A label whose background color shows the state of a bound BMSP_ValueI_Bool. SetValue swaps the
 * bound object and moves the ValueChanged subscription to it. Each change notification, and each
 * change to a color or update property, recomputes BackColor and then raises BMSP_Changed.
 */
using BriviNo.Extensions;
using CyviMex.Values;
using System;
using System.ComponentModel;
using System.Drawing;

namespace CyviMex.Controls
{
  public class BMSP_LabelBinIn : System.Windows.Forms.Label
  {
    /// <summary>
    /// A placeholder value, so Valid, Value and Active can be read before SetValue is called;
    /// nothing subscribes to it until AttachValue or SetValue runs.
    /// </summary>
    private BMSP_ValueI_Bool m_value = new BMSP_ValueI_Bool(new uint?(0U), 0U, null, false, null);
    private Color __ValueColorActive = BriviNo.MAP.MAP_Module.FormBase.color_Active;
    private Color __ValueColorInactive = Color.Transparent;
    private Color __ValueColorInvalid = Color.Transparent;
    private bool __ValueColorUpdate = true;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Valid => this.m_value.Valid;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Value => this.m_value.Value;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Active => this.m_value.Active;

    public Color ValueColorActive
    {
      get => this.__ValueColorActive;
      set
      {
        // Only a real change recolors the label, and that recolor also raises BMSP_Changed.
        if (!(this.__ValueColorActive != value))
          return;
        this.__ValueColorActive = value;
        this.OnValueChanged(this, null);
      }
    }

    public Color ValueColorInactive
    {
      get => this.__ValueColorInactive;
      set
      {
        if (!(this.__ValueColorInactive != value))
          return;
        this.__ValueColorInactive = value;
        this.OnValueChanged(this, null);
      }
    }

    public Color ValueColorInvalid
    {
      get => this.__ValueColorInvalid;
      set
      {
        if (!(this.__ValueColorInvalid != value))
          return;
        this.__ValueColorInvalid = value;
        this.OnValueChanged(this, null);
      }
    }

    [DefaultValue(true)]
    public bool ValueColorUpdate
    {
      get => this.__ValueColorUpdate;
      set
      {
        if (this.__ValueColorUpdate == value)
          return;
        this.__ValueColorUpdate = value;
        this.OnValueChanged(this, null);
      }
    }

    public event EventHandler BMSP_Changed;

    public void SetValue(BMSP_ValueI_Bool _value)
    {
      // The old value is detached before it is replaced, so it stops calling OnValueChanged on
      // this label.
      this.DetachValue();
      this.m_value = _value;
      this.AttachValue();
    }

    public void AttachValue()
    {
      // Detaching first keeps repeated AttachValue calls from stacking a second handler on the
      // same value.
      this.DetachValue();
      if (this.m_value == null)
        return;
      this.m_value.ValueChanged += new EventHandler(this.OnValueChanged);
    }

    public void DetachValue()
    {
      if (this.m_value == null)
        return;
      // A new delegate can remove the earlier one because delegates with the same target and
      // method compare equal.
      this.m_value.ValueChanged -= new EventHandler(this.OnValueChanged);
    }

    protected override void Dispose(bool disposing)
    {
      // Unsubscribing keeps the bound value from reaching the label after it is disposed.
      this.DetachValue();
      base.Dispose(disposing);
    }

    protected void InvokeBMSP_Changed()
    {
      this.BMSP_Changed?.Invoke(this, null);
    }

    protected virtual void OnValueChanged(object _s, EventArgs _e)
    {
      // Invalid, or ValueColorUpdate off, gives ValueColorInvalid; otherwise true gives
      // ValueColorActive and false gives ValueColorInactive. For example, Valid true, update on
      // and Value false give ValueColorInactive, which is Transparent by default. The assignment
      // runs through SafeInvoke.
      this.SafeInvoke<Color>(() => this.BackColor = this.m_value.Valid && this.ValueColorUpdate ? (this.m_value.Value ? this.ValueColorActive : this.ValueColorInactive) : this.ValueColorInvalid);
      this.InvokeBMSP_Changed();
    }
  }
}
