/*
 * Code-behind for a WPF user control that adds one bool dependency property, IsModify, which
 * defaults to false. Markup can bind to it or style on it, and the CLR property only forwards to
 * GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CSBA.UserControls
{
    public partial class FeaturesUserControl : UserControl
    {
        /// <summary>
        /// Registered with this control as owner and false as default, so the control reads false
        /// until something sets or binds it.
        /// </summary>
        public static readonly DependencyProperty IsModifyProperty = DependencyProperty.Register("IsModify",
                                                                                                   typeof (bool),
                                                                                                   typeof (
                                                                                                       FeaturesUserControl
                                                                                                       ),
                                                                                                   new PropertyMetadata(
                                                                                                       false));

        public FeaturesUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings and styles call SetValue directly and skip this wrapper, so any logic added
        /// here would not run for them.
        /// </summary>
        public bool IsModify
        {
            get 
            { 
                return (bool)GetValue(IsModifyProperty); 
            }
            set
            {
                SetValue( IsModifyProperty, value);
            }
        }
    }
}
