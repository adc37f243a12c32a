using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BriviNo.Controls
{
    public class RadioButtonEx : RadioButton
    {
        /// <summary>
        ///     Gets or sets a value indicating whether to suppress OnEnter events.
        /// </summary>
        /// <value>
        ///     <c>true</c> if suppress OnEnter events; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue ( true )]
        public bool SuppressOnEnter { get; set; } = true;

        /// <summary>
        /// Suppressing Enter keeps focusing by keyboard from raising Enter, and so from checking
        /// the button.
        /// </summary>
        protected override void OnEnter ( EventArgs e )
        {
            if ( !SuppressOnEnter )
            {
                base.OnEnter ( e );
            }
        }
    }
}
