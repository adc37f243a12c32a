/*
 * A drop-down list of serial numbers taken from a Comm_BMSP. Setting Comm_BMSP moves the
 * ProcessConnect subscription to the new object. Opening the list refills it with the serials of
 * free devices, and committing a choice writes that text to DeviceFilterSN. On the first
 * visibility change with AutoConnect set, one device is picked automatically. ProcessConnect
 * callbacks copy the connected serial into the committed item on the UI side.
 */
using static ATM_Lib.ATM;
using ATM_Lib.BMSP;
using BriviNo.Extensions;
using CyviMex.Extensions;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace CyviMex.Controls
{
  public class ComboBoxATM : BriviNo.Controls.ComboBoxExt
  {
    private Comm_BMSP __PROPERTY_Comm_BMSP;
    /// <summary>
    /// Set at the end of every OnVisibleChanged, so the automatic pick is tried only at the first
    /// visibility change, and never if the control is hidden then.
    /// </summary>
    private bool AutoConnectProcessed;
    /// <summary>
    /// Set on the event's thread and cleared inside the queued UI callback; while it is set,
    /// further ProcessConnect events are dropped.
    /// </summary>
    private volatile bool processing_Comm_BMSP_ProcessConnect;

    [DefaultValue(false)]
    public bool AutoConnect { get; set; }

    [Browsable(false)]
    public Comm_BMSP Comm_BMSP
    {
      get => this.__PROPERTY_Comm_BMSP;
      set
      {
        // Assigning the same object again leaves its subscription untouched.
        if (this.__PROPERTY_Comm_BMSP == value)
          return;
        this.UnRegisterEvents_Comm_BMSP();
        this.__PROPERTY_Comm_BMSP = value;
        this.RegisterEvents_Comm_BMSP();
      }
    }

    [Browsable(false)]
    public new ComboBoxStyle DropDownStyle
    {
      get => base.DropDownStyle;
      set => base.DropDownStyle = value;
    }

    [Browsable(false)]
    public new System.Windows.Forms.ComboBox.ObjectCollection Items => base.Items;

    /// <summary>
    /// DropDownList keeps the text limited to items in the list.
    /// </summary>
    public ComboBoxATM() => this.DropDownStyle = ComboBoxStyle.DropDownList;

    protected override void Dispose(bool disposing)
    {
      this.UnRegisterEvents_Comm_BMSP();
      base.Dispose(disposing);
    }

    protected override void OnDropDown(EventArgs e)
    {
      base.OnDropDown(e);
      if (this.Comm_BMSP == null)
        return;
      // Items.Clear drops the selection, so it is saved first and assigned again once the new
      // serials are in place.
      object selectedItem = this.SelectedItem;
      this.Items.Clear();
      _InfoList infoList = this.Comm_BMSP.GetAvailableATM(true, false).FilterFree();
      if (infoList.Any<_Info>())
      {
        foreach (_Info info in infoList)
          this.Items.Add(info.SN);
      }
      this.SelectedItem = selectedItem;
    }

    protected override void OnSelectionChangeCommitted(EventArgs e)
    {
      // The committed text becomes the device filter before base handlers see the commit.
      if (this.Comm_BMSP != null)
        this.Comm_BMSP.DeviceFilterSN = this.Text;
      base.OnSelectionChangeCommitted(e);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (this.Visible && !this.AutoConnectProcessed && this.AutoConnect && this.Comm_BMSP != null)
      {
        // Free devices are preferred, and the full list is the fallback. For example, with A busy
        // and B free, B is added and committed; with only A busy, A is used.
        _InfoList availableAtm = this.Comm_BMSP.GetAvailableATM(true, false);
        _InfoList infoList = availableAtm.FilterFree();
        if (infoList.Any<_Info>())
          availableAtm = infoList;
        if (availableAtm.Any<_Info>())
        {
          // Only this one serial is added here; the others appear when the list is first opened.
          this.Items.Add(availableAtm[0].SN);
          this.SetCommitedItem(availableAtm[0].SN);
        }
      }
      this.AutoConnectProcessed = true;
    }

    private void RegisterEvents_Comm_BMSP()
    {
      if (this.Comm_BMSP == null)
        return;
      this.Comm_BMSP.ProcessConnect += new Comm_BMSP.EventHandlerProcessConnect(this.Comm_BMSP_ProcessConnect);
    }

    private void UnRegisterEvents_Comm_BMSP()
    {
      if (this.Comm_BMSP == null)
        return;
      this.Comm_BMSP.ProcessConnect -= new Comm_BMSP.EventHandlerProcessConnect(this.Comm_BMSP_ProcessConnect);
    }

    private void Comm_BMSP_ProcessConnect(int _Port, string _SN)
    {
      Trace.WriteLine($"===== ComboBoxATM.Comm_BMSP_ProcessConnect {_Port}:({_SN})");
      // A negative port ends handling here, so nothing is changed.
      if (_Port < 0)
        return;
      // A trailing 'B' is cut, so "123B" becomes "123" and matches the serials listed elsewhere.
      if (_SN.EndsWith('B'.ToString()))
        _SN = _SN.Remove(_SN.Length - 1);
      if (this.processing_Comm_BMSP_ProcessConnect || object.Equals(_SN, this.CommitedItem))
        return;
      this.processing_Comm_BMSP_ProcessConnect = true;
      // An empty serial commits null and so clears the choice; a new serial is added before it is
      // committed.
      this.SafeBeginInvoke(() =>
      {
        if (!string.IsNullOrEmpty(_SN) && !this.Items.Contains(_SN))
          this.Items.Add(_SN);
        this.SetCommitedItem(string.IsNullOrEmpty(_SN) ? null : _SN);
        this.processing_Comm_BMSP_ProcessConnect = false;
      });
    }
  }
}
