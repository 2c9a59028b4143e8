/*
 * Edits FilesOptions in a user control: Init copies the options into the controls and Apply copies
 * them back. The age limit is shown as a checkbox plus a day count, where zero days in the options
 * means unchecked. The Measure property maps the combo box index to the measurement, in the order
 * of its three items.
 */
using System;
using System.Windows.Forms;

namespace Sysavik.PelroTec.Plugins.Files
{
  public partial class FilesPluginEditor : UserControl, API.IPluginEditor
  {
    public FilesPluginEditor()
    {
      InitializeComponent();
    }

    public void Init(API.ScannerOptions options)
    {
      FilesOptions opt = (FilesOptions)options;
      Measure = opt.Measure;
      edMask.Text = opt.Mask;
      int days = opt.NotOlderDays;
      cbNotOlder.Checked = days > 0;
      // The spinner's minimum is 1, so a value of 0 is never assigned to it.
      edNotOlder.Value = days> 0? days: 1;
      //Update state of controls
      cbNotOlder.CheckedChanged+=new EventHandler(cbNotOlder_CheckedChanged);
      // The handler added above runs only on later changes, so the initial enabled state is set
      // here.
      UpdateState();
    }
  
    public void Apply(API.ScannerOptions options)
    {
      FilesOptions opt = (FilesOptions)options;
      opt.Measure = Measure;
      opt.Mask = edMask.Text;
      // An unchecked box stores 0, which Save leaves out and the scanner reads as no age limit.
      opt.NotOlderDays = cbNotOlder.Checked? (int)edNotOlder.Value: 0;
    }

    private FilesMeasureType Measure
    {
      get
      {
        // Index -1, with nothing selected, also gives Count.
        switch (edMeasure.SelectedIndex)
        {
          case 1: return FilesMeasureType.TotalSize;
          case 2: return FilesMeasureType.ReadSpeed;
          default: return FilesMeasureType.Count;
        }
      }
      set
      {
        switch (value)
        {
          case FilesMeasureType.TotalSize: edMeasure.SelectedIndex = 1; break;
          case FilesMeasureType.ReadSpeed: edMeasure.SelectedIndex = 2; break;
          default: edMeasure.SelectedIndex = 0; break;
        }
      }
    }

    private void UpdateState()
    {
      //Not older
      edNotOlder.Enabled = cbNotOlder.Checked;
      lbDays.Enabled = cbNotOlder.Checked;
    }

    private void cbNotOlder_CheckedChanged(object sender, EventArgs e)
    {
      UpdateState();
      // Focus moves to the day count only when the box has just been checked.
      if (edNotOlder.Enabled && edNotOlder.CanFocus)
      {
        edNotOlder.Focus();
      }
    }
  }
}
