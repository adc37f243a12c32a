/*
 * Keeps a committed item apart from the live selection. An item counts as committed only when
 * SelectionChangeCommitted runs, and closing the drop-down or leaving the control puts the
 * committed item back as the selection. The SetCommited methods select an item or value in code,
 * then raise the commit, so code and user choices take one path.
 */
using System;
using System.Windows.Forms;

namespace BriviNo.Controls
{
    public class ComboBoxExt : ComboBox
    {
        public object CommitedItem { get; private set; }

        public void SetCommitedItem ()
        {
            SetCommitedItem ( SelectedItem );
        }

        public void SetCommitedItem ( object _CommitedItem )
        {
            SelectedItem = _CommitedItem;
            OnSelectionChangeCommitted ( EventArgs.Empty );
        }

        public void SetCommitedValue ( object _CommitedValue )
        {
            SelectedValue = _CommitedValue;
            SetCommitedItem ();
        }

        protected override void OnSelectionChangeCommitted ( EventArgs e )
        {
            // Recorded before the base call so that commit event handlers already read the new
            // CommitedItem.
            CommitedItem = SelectedItem;
            base.OnSelectionChangeCommitted ( e );
        }

        protected override void OnDropDownClosed ( EventArgs e )
        {
            SelectedItem = CommitedItem;
            base.OnDropDownClosed ( e );
        }

        protected override void OnLeave ( EventArgs e )
        {
            SelectedItem = CommitedItem;
            base.OnLeave ( e );
        }

        protected override void OnDataSourceChanged ( EventArgs e )
        {
            base.OnDataSourceChanged ( e );
            // A new data source starts with nothing committed.
            CommitedItem = null;
        }
    }
}
